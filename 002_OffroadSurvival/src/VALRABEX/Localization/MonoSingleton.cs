/*
 * Generic singleton base for components: Instance returns the cached T, else finds one in the
 * loaded scenes, else creates a GameObject named after T, keeps it across scene loads and adds T
 * to it. IsAwake checks the cache without triggering that lookup or creation.
 */
using UnityEngine;
namespace VALRABEX.Localization
{
        public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
        {
            private static T s_Instance;

            public static bool IsAwake
            {
                get { return s_Instance != null; }
            }
            public static T Instance
            {  
                get 
                {
                    if (s_Instance == null)
                    {
                        s_Instance = FindObjectOfType(typeof(T)) as T;
                        if (s_Instance == null)
                        {
                            GameObject obj = new GameObject(typeof(T).Name);
                            DontDestroyOnLoad(obj);
                            s_Instance = obj.AddComponent(typeof(T)) as T;
                        }
                    }
                    return s_Instance;
                }
            }

            protected virtual void OnDestroy()
            {
            }

        }
}
