/*
 * Keeps a table of downloadable content bundles, each mapped to a file in the dlc folder under the
 * persistent data path, and loads a scene out of one of them. CopyParams sets the URL, project and
 * mode, and must run before Init. Init then builds the table from the dlcConfig resource.
 * LoadSceneFromDLC loads the bundle file asynchronously when needed, then calls itself again to
 * load the chosen scene. Meanwhile Update merges the two async operations into one progress value.
 * The callback and progress fields are shared, so only one load should run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using OffroadSurvival;

namespace DLCSystem {
    public class DLCManager : Singleton<DLCManager> {
        /// <summary>
        /// dlcUrl and projectName build release URLs in GetDLCUrl; isDebug switches those URLs to
        /// local editor bundles instead.
        /// </summary>
        private string dlcUrl;
        private string projectName;
        private string dlcDir;
        private AsyncOperation asyncLoader;
        private AssetBundleCreateRequest asyncFileLoadBundle;
        private System.Action<float> progressAction;
        private System.Action onLoadedAction;
        /// <summary>
        /// True when the scene load follows a bundle load in the same request, so Update maps scene
        /// progress to the upper half of the range.
        /// </summary>
        private bool bundleFileBeenLoaded;
        private int startCounter;
        private bool isDebug = true;
        private InitMode initMode = InitMode.On_Start;
        /// <summary>
        /// Keyed by bundle name as listed in dlcConfig; it stays empty until Init finds the config.
        /// </summary>
        private Dictionary<string, DLCContent> dlcContent = new Dictionary<string, DLCContent>();

        public string DLCDir { get { return dlcDir; } }

        /// <summary>
        /// Must run before Init (before OnEnable for ON_Enable, or before Start for On_Start), or
        /// the pack list and URLs use these defaults.
        /// </summary>
        public void CopyParams(string dlcUrl, string projectName, InitMode initMode, bool isDebug) {
            this.dlcUrl = dlcUrl;
            this.projectName = projectName;
            this.initMode = initMode;
            this.isDebug = isDebug;
        }

        private void Awake() {
            Debug.Log("DLCManager start");
            DontDestroyOnLoad(gameObject);
        }

        private void Start() {
            if (initMode == InitMode.On_Start)
                Init();
        }

        private void OnEnable() {
            if (initMode == InitMode.ON_Enable)
                Init();
        }

        public void Init() {
            Debug.Log("DLCManager start");
            this.dlcDir = System.IO.Path.Combine(Application.persistentDataPath, "dlc");

            DLCConfig dlcConfig = Resources.Load<DLCConfig>("dlcConfig");
            // With no config the table is left as it was; a later Init that finds a config clears
            // and rebuilds it.
            if (dlcConfig != null) {
                dlcContent.Clear();
                foreach (DLCData dlcData in dlcConfig.dlcList) {
                    string destFilePath = System.IO.Path.Combine(dlcDir, dlcData.name);
                    var dlcContent = new DLCContent(dlcData.name, destFilePath);
                    // Add throws if dlcList names the same bundle twice.
                    this.dlcContent.Add(dlcData.name, dlcContent);
                }
            }
        }

        private void Update() {
            // While the bundle file loads, its progress is halved into the range 0 to 0.5; for
            // example, file progress 0.6 reports 0.3.
            if (this.asyncFileLoadBundle != null && progressAction != null) {
                float value = asyncFileLoadBundle.progress * 0.5f;
                progressAction(value);
            }
            else if (this.asyncLoader != null && progressAction != null) {
                float value = 0;
                // After a bundle load in this request, the scene fills 0.5 to 1 (scene progress
                // 0.4 gives 0.7); if the bundle was already loaded, the scene alone spans 0 to 1.
                if (bundleFileBeenLoaded) {
                    value = 0.5f + asyncLoader.progress * 0.5f;
                }
                else {
                    value = asyncLoader.progress;
                }
                progressAction(value);
            }
        }

        /// <summary>
        /// Returns null for a name not in the table; IsDLCDownloaded, IsDLCLoaded and GetDLCPath
        /// turn that into false or an empty string.
        /// </summary>
        public DLCContent FoundDLC(string bundleName) {
            DLCContent dlcContent = null;
            if (this.dlcContent.TryGetValue(bundleName, out dlcContent))
                return dlcContent;
            else
                return null;
        }

        public bool IsDLCDownloaded(string bundleName) {
            DLCContent dlcContent = this.FoundDLC(bundleName);
            if (dlcContent == null)
                return false;
            else
                return dlcContent.IsDownloaded;
        }

        public bool IsDLCLoaded(string bundleName) {
            DLCContent dlcContent = this.FoundDLC(bundleName);
            if (dlcContent == null)
                return false;
            else
                return dlcContent.IsLoaded;
        }

        public string GetDLCUrl(string bundleName) {
            string platform = "Android";
            // Debug URLs point to a file under AssetBundles_Editor, resolved against the current
            // working directory. Release URLs are dlcUrl/projectName/bundleName_Android, so bundle
            // "desert" ends in /desert_Android.
            if (isDebug == true) {
                string targetPath = System.IO.Path.GetFullPath(System.IO.Path.Combine("AssetBundles_Editor", bundleName));
                return "file://" + targetPath;
            }
            else {
                string url = dlcUrl + "/" + projectName + "/" + bundleName + "_" + platform;
                return url;
            }
        }

        public string GetDLCPath(string bundleName) {
            DLCContent foundDlc = this.FoundDLC(bundleName);
            if (foundDlc == null)
                return string.Empty;
            else
                return foundDlc.Path;

        }

        /// <summary>
        /// dlcName - имя ресурса (имя asset bundle)
        /// sceneName - имя сцены (или часть пути к ней) внутри бандла; если сцена не найдена, загружается первая сцена бандла
        /// </summary>
        public bool LoadSceneFromDLC(string dlcName, string sceneName, System.Action onLoaded = null, System.Action<float> progressAction = null) {
            return this.LoadScene(dlcName, sceneName, onLoaded, progressAction, false);
        }

        /// <summary>
        /// Returns false for an unknown or undownloaded bundle, or for a loaded bundle with no
        /// scenes; otherwise returns true once a coroutine starts. The callbacks go into shared
        /// fields, so a later call made before this one finishes replaces them.
        /// </summary>
        private bool LoadScene(string dlcName, string sceneName, System.Action onLoaded, System.Action<float> progressAction, bool bundlIsLoaded) {
            DLCContent foundDlc = this.FoundDLC(dlcName);
            if (foundDlc == null)
                return false;
            if (!foundDlc.IsDownloaded)
                return false;
            this.progressAction = progressAction;
            this.onLoadedAction = onLoaded;
            this.bundleFileBeenLoaded = bundlIsLoaded;

            if (foundDlc.IsLoaded == true) {
                string[] pathes = foundDlc.AssetBundle.GetAllScenePaths();

                // Matches by substring in GetAllScenePaths order, so "Desert" picks the first path
                // that contains it. With no match, the bundle's first scene is used.
                int findPath = Array.FindIndex(pathes, str => (((str.IndexOf(sceneName)) != -1)));
                if (findPath != -1) {
                    StartCoroutine(this.asyncLoadDLCScene(pathes[findPath], foundDlc));
                    return true;
                }
                else if (pathes.Length > 0) {
                    StartCoroutine(this.asyncLoadDLCScene(pathes[0], foundDlc));
                    return true;
                }
            }
            else {
                // Once the bundle loads, the method re-enters with bundlIsLoaded true and takes
                // the loaded branch. If loading fails, nothing further runs and onLoaded is never
                // called.
                StartCoroutine(this.asyncLoadDLCBundle(foundDlc, (b) => {
                    if (b)
                        this.LoadScene(dlcName, sceneName, onLoaded, progressAction, true);
                }));
                return true;
            }

            return false;
        }

        IEnumerator asyncLoadDLCScene(string scenePath, DLCContent foundDlc) {
            this.asyncLoader = SceneManager.LoadSceneAsync(scenePath);
            yield return this.asyncLoader;
            // Cleared so that Update stops reporting scene progress.
            this.asyncLoader = null;
            // Unload(false) frees the bundle's data but keeps objects already loaded from it, such
            // as the opened scene.
            foundDlc.AssetBundle.Unload(false);
            // One frame passes before onLoaded runs.
            yield return null;
            if (this.onLoadedAction != null)
                this.onLoadedAction();
        }

        IEnumerator asyncLoadDLCBundle(DLCContent foundDlc, System.Action<bool> onFinish) {
            // While this field is set, Update reports file progress; it is cleared below once
            // loading ends.
            this.asyncFileLoadBundle = AssetBundle.LoadFromFileAsync(foundDlc.Path);
            yield return this.asyncFileLoadBundle;

            foundDlc.AssetBundle = this.asyncFileLoadBundle.assetBundle;
            this.asyncFileLoadBundle = null;

            if (foundDlc.AssetBundle != null)
                onFinish(true);
            else
                onFinish(false);
        }
    }
}
