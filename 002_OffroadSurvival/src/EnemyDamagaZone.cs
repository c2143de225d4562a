using UnityEngine;

/// <summary>
/// Has no behaviour; the empty Unity callbacks do nothing.
/// </summary>
public class EnemyDamagaZone : MonoBehaviour
{
    #region UnityMethods
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    #endregion
}
