/*
 * Exposes a public method that has the DLCManager singleton load a named scene from a named DLC
 * bundle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DLCSystem
{
public class SampleLoadScene : MonoBehaviour
{
    [SerializeField] private string bundleName;
    [SerializeField] private string sceneName;

    //==================================================
    public void StartLoadScene()
    {
        // Both names are passed exactly as set in the inspector.
        DLCManager.Instance.LoadSceneFromDLC(bundleName, sceneName);
    }
}
}
