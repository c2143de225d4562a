using UnityEngine;

/// <summary>
/// The project's manager singleton: VALRABEX's MonoSingleton finds or creates the instance;
/// Activate creates it up front.
/// </summary>
public class Singleton<T> : VALRABEX.Localization.MonoSingleton<T> where T : MonoBehaviour
{
    public static T Activate(Transform parent = null)
    {
        T instance = Instance;
        if (parent != null)
        {
            instance.transform.SetParent(parent, false);
        }
        return instance;
    }
}
