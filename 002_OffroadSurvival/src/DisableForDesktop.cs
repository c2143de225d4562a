using UnityEngine;

public class DisableForDesktop : MonoBehaviour
{
    void Awake()
    {
#if !UNITY_EDITOR && !UNITY_ANDROID && !UNITY_STANDALONE_WIN
        gameObject.SetActive(false);
#endif
    }
}
