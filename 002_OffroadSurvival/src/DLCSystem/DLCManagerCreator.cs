/*
 * Scene component that holds DLC settings in the inspector. On Awake it creates the DLCManager
 * singleton and passes the settings on, but only when DLCManager.IsAwake is false.
 */
using UnityEngine;

namespace DLCSystem {
    public class DLCManagerCreator : MonoBehaviour {

        [SerializeField]
        private string dlcUrl;

        [SerializeField]
        private string projectName;

        [SerializeField]
        private bool isDebug = true;

        [SerializeField]
        private InitMode initMode = InitMode.On_Start;

        private void Awake() {
            if (!DLCManager.IsAwake) {
                DLCManager.Activate(null);
                DLCManager.Instance.CopyParams(dlcUrl, projectName, initMode, isDebug);
            }
        }
    }
}
