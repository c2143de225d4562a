using System;
using UnityEngine;

[Serializable]
public partial class randomRotate : MonoBehaviour {
    public float rotateEverySecond;
    public Quaternion rotTarget;
    public randomRotate() => rotateEverySecond = 1;
    public virtual void Start() {
        randomRot();
        // Interval is read only here; zero delay also fires immediately.
        InvokeRepeating("randomRot", 0f, rotateEverySecond);
    }
    /// <summary>
    /// Blend factor grows with play time; Lerp clamps it at 1.
    /// </summary>
    public virtual void Update() => this.transform.rotation = Quaternion.Lerp(this.transform.rotation, rotTarget, Time.time * Time.deltaTime);
    public virtual void randomRot() => rotTarget = UnityEngine.Random.rotation;
    public virtual void Main() {
    }
}
