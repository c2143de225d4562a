using UnityEngine;

public class MoveForDesktop : MonoBehaviour
{
    [SerializeField] private Transform moveDestination;
    void Awake()
    {
#if !UNITY_ANDROID && !UNITY_STANDALONE_WIN
        transform.position = moveDestination.position;
        transform.rotation = moveDestination.rotation;
#endif
    }
}
