/*
 * Every rotateEverySecond seconds, picks a random rotation target that the object eases toward
 * each frame.
 */
using UnityEngine;

public class randomRotate : MonoBehaviour {
    public float rotateEverySecond = 1;
    public Quaternion rotTarget;
    public virtual void Start() {
        randomRot();
        InvokeRepeating("randomRot", 0f, rotateEverySecond);
    }
    /// <summary>
    /// Blend factor grows with Time.time, so the easing speeds up over time; Lerp clamps it at one.
    /// </summary>
    public virtual void Update() => transform.rotation = Quaternion.Lerp(transform.rotation, rotTarget, Time.time * Time.deltaTime);
    public virtual void randomRot() => rotTarget = Random.rotation;
}
