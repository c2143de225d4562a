/*
 * Starts downloading a DLC bundle when the bundle is not marked as loaded and the scenes in the
 * build do not cover it. Init runs on Start after a 0.1 s delay or on OnEnable, depending on
 * initMode. It checks DLCManager and a PlayerPrefs flag, and when a download is needed it wipes
 * the DLC directory and calls the downloader. OnBundleLoaded sets that flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DLCSystem
{
    public class CheckForDownloadDlc : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key that holds 1 once a bundle load has succeeded; while it reads 0, a file
        /// already on disk is treated as not downloaded.
        /// </summary>
        public static string SUCCESS_DLC_DOWNLOADED  = "SuccessDLCDownloaded";
        [SerializeField] private GameObject downloadButton;
        [SerializeField] private DLCDownloader dlcDownloader;
        [SerializeField] private string bundleName = "testgamescene";
        [SerializeField] private string sceneName = "game";
        [SerializeField] private InitMode initMode = InitMode.On_Start;

        public string BundleName
        {
            get { return bundleName;} 
            set { bundleName = value; }
        }

        private void Start()
        {
            if (initMode == InitMode.On_Start)
                Invoke(nameof(Init), 0.1f);
        }

        private void OnEnable()
        {
            if (initMode == InitMode.ON_Enable)
                Init();
        }

        public void Init()
        {
            Init(null);
        }
        
        /// <summary>
        /// A non-empty argument replaces the stored bundle name before the check; null or empty
        /// keeps the current one.
        /// </summary>
        public void Init(string bundleName = null)
        {
            if (!string.IsNullOrEmpty(bundleName))
                this.bundleName = bundleName;
            
            // More than two scenes in build settings counts as the game scene being present: 3
            // scenes skip the download, 2 do not.
            bool gameSceneInBuild = SceneManager.sceneCountInBuildSettings > 2;
            bool isDlcDownloaded = DLCManager.Instance.IsDLCDownloaded(this.bundleName);
            
            if(PlayerPrefs.GetInt(SUCCESS_DLC_DOWNLOADED, 0) == 0)
                isDlcDownloaded = false;

            // Only in this case is the DLC directory removed recursively and a fresh download
            // started; otherwise Init does nothing.
            if (!isDlcDownloaded && !gameSceneInBuild)
            {
                //if we have old broken file, delete it before start
                if (System.IO.Directory.Exists(DLCManager.Instance.DLCDir))
                    System.IO.Directory.Delete(DLCManager.Instance.DLCDir, true);
                dlcDownloader.DownloadFile();
            }
        }

        public void OnBundleLoaded()
        {
            PlayerPrefs.SetInt(SUCCESS_DLC_DOWNLOADED, 1);
        }

        private enum InitMode
        {
            ON_Enable, On_Start, Other
        }
    }
}
