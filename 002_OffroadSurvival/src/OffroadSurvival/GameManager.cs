/*
 * Holds the game-wide switches (debug, fake shop, ads disabled, first menu launch) in an object
 * that survives scene changes, and loads the menu and loading scenes. Init must run before the
 * flags mean anything. Init also registers the manager as the quality listener. LoadMenu shows the
 * loading screen and then runs the LoadScene coroutine. ReloadAllManagers asks the level manager
 * and the mission manager, in that order, to rebuild their data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OffroadSurvival {

    public class GameManager : Singleton<GameManager>, IQualityChange {
        private const string MENU_SCENE_NAME = "menu";
        private const string LOADING_SCENE_NAME = "loadingScene";

        private bool isDebug;
        private bool isFakeShop;
        private bool adsDisabled = false;

        private LoadingScreen loadingScreen;

        /// <summary>
        /// Starts true and changes only through SetMenuLaunchedState.
        /// </summary>
        private bool firstMenuLaunch = true;

        public bool IsDebug
        {
            get
            {
                return isDebug;
            }
        }

        public bool IsFakeShop
        {
            get
            {
                return isFakeShop;
            }
        }

        public bool IsAdsDisabled
        {
            get
            {
                return adsDisabled;
            }
        }

        public bool IsFirstMenuLaunch
        {
            get
            {
                return firstMenuLaunch;
            }
        }

        private void Awake()
        {
            Debug.Log("GameManager awake");
            // Keeps the manager and its flags alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            Debug.Log("Game manager start!");
        }

        public void Init(bool isDebug, bool isFakeShop, bool isAdsDisabled)
        {
            this.isDebug = isDebug;
            this.isFakeShop = isFakeShop;
            this.adsDisabled = isAdsDisabled;

            // Outside a debug build all three flags are forced off, whatever the caller passed:
            // debug off, real shop, ads enabled.
            if (!Debug.isDebugBuild)
            {
                this.isDebug = false;
                this.isFakeShop = false;
                this.adsDisabled = false;
            }

            // Makes this manager the receiver of the quality manager's level-setup and scene-load
            // callbacks; both handlers below are empty.
            QualityManager.Instance.SetQualityListener(this);
            
            // The screen stays on while playing.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public void LoadMenu()
        {
            // The loading screen is looked up only once and cached; LoadScene uses the cached
            // reference, so it has to be found before the coroutine starts.
            if (!loadingScreen)
            {
                loadingScreen = GUIController.Instance.FoundScreen<LoadingScreen>();
            }
            GUIController.Instance.PushScreen<LoadingScreen>(true);
            StartCoroutine(LoadScene(MENU_SCENE_NAME));
        }

        public void StartLoadingScene()
        {
            // Plain synchronous load by scene name, with no progress reporting.
            SceneManager.LoadScene(LOADING_SCENE_NAME);
        }

        private IEnumerator LoadScene(string sceneName)
        {
            Debug.Log("Start loading scene " + sceneName);
            var sceneCount = SceneManager.sceneCount;
            Debug.Log("Scenes count: " + sceneCount);
            for (int i = 0; i < sceneCount; ++i)
            {
                Debug.Log("Scene " + i + ": " + SceneManager.GetSceneAt(i).name);
            }

            // LoadScene here is synchronous, so progress jumps straight from 0 to 1 around the
            // call.
            loadingScreen.UpdateProgress(0f);
            SceneManager.LoadScene(sceneName);
            loadingScreen.UpdateProgress(1f);
            yield return null;
            Debug.Log("Scene " + sceneName + " is loaded!");
        }

        public void ReloadAllManagers()
        {
            // Each manager rebuilds its data only where its own code decides to;
            // LevelManager.Reload does so only when no level data is saved.
            LevelManager.Instance.Reload();
            MissionManager.Instance.Reload();               
        }

        public void AdsDisable()
        {
            // This only turns ads off; nothing in this class turns them back on except Init.
            adsDisabled = true;
        }

        public void SetMenuLaunchedState(bool state)
        {
            firstMenuLaunch = state;
        }

        public void SetupQualityLevel(DevicePowerLevel powerLevel)
        {
        }

        public void OnLoadScene(DevicePowerLevel currentPowerLevel)
        {
        }
    }
}
