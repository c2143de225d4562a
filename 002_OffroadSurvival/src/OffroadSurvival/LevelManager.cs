/*
 * Loads levels and keeps a reference to the level that is running. Init stores the map config and
 * may init a level already in the scene. LoadDLCLevel first shows the loading scene. It then loads
 * the level scene either from the build, with progress reported from Update, or through the DLC
 * manager. Both paths end in FoundAndInitLevel. That method finds the object named "Level",
 * records it as the last level and calls its Init with the matching config.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OffroadSurvival {

    public class LevelManager : Singleton<LevelManager> {
        private OffroadSurvival.Config.GlobalMapConfig levelsConfig;
        private AsyncOperation asyncLoadInfo;
        private Level currentLevel;
        private OffroadSurvival.Config.LevelConfig currentLevelConfig;

        public Level CurrentLevel
        {
            get
            {
                return currentLevel;
            }
        }

        /// <summary>
        /// Reads through CurrentLevel, so it needs a level found by FoundAndInitLevel first.
        /// </summary>
        public PlayerControl CurrentPlayer
        {
            get
            {
                return CurrentLevel.Player;
            }
        }

        private void Awake()
        {
            Debug.Log("LevelManager awake");
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            Reload();
        }

        public void Reload()
        {
            // Level data is created from the map config only when no save exists. Start calls
            // this, so Init must already have stored levelsConfig.
            if (DataManager.Instance.GetCurrentData.levelsData == null)
            {
                DataManager.Instance.UpdateAllLevels(levelsConfig);
            }
        }

        public void Init(OffroadSurvival.Config.GlobalMapConfig levelsConfig, bool initCurrentLevel = false)
        {
            this.levelsConfig = levelsConfig;
            if (initCurrentLevel)
            {
                // Waits one frame before looking for the level object.
                StartCoroutine(CurrentLevelInit());
            }
        }

        public void LoadLastLevel()
        {
            LevelIds lastLevel = DataManager.Instance.GetCurrentData.lastLevel;
            LoadDLCLevel(lastLevel);
        }

        public void LoadDLCLevel(LevelIds level)
        {
            GameManager.Instance.StartLoadingScene();
            // If the build holds more than two scenes, the level is loaded from the build.
            // Otherwise it comes from the DLC manager, which calls back FoundAndInitLevel and
            // reports progress to the loading screen.
            if (SceneManager.sceneCountInBuildSettings > 2)
            {
                LoadLevel(level);
            }
            else
            {
                StartCoroutine(DefferLoadLevel(level));
            }
        }

        private IEnumerator DefferLoadLevel(LevelIds level)
        {
            // The one-frame wait gives the loading scene, just requested without waiting, time to
            // replace the current scene before the level load begins.
            yield return null;
            
            OffroadSurvival.Config.LevelConfig foundLevel = FindLevel(level);
            // Uses the result of FindLevel directly, so the level id must exist in the map config.
            DLCSystem.DLCManager.Instance.LoadSceneFromDLC(foundLevel.dlcName, foundLevel.sceneName, FoundAndInitLevel, LoadingScreen.Instance.UpdateProgress);
        }

        public void LoadLevel(LevelIds level)
        {
            // Looks up the first config with this level id; an unknown id only logs a warning.
            var index = Array.FindIndex(levelsConfig.levels, config => config.levelId == level);
            if (index != -1)
            {
                StartCoroutine(LoadScene(levelsConfig.levels[index].sceneName));
            }
            else
            {
                Debug.LogWarning("Level " + level + " didn't found!");
            }
        }

        public OffroadSurvival.Config.LevelConfig FindLevel(LevelIds levelId)
        {
            var index = Array.FindIndex(levelsConfig.levels, config => config.levelId == levelId);
            if (index != -1)
            {
                return levelsConfig.levels[index];
            }

            // Null when the id is not in the config.
            return null;
        }

        private IEnumerator LoadScene(string sceneName)
        {
            yield return null;

            Debug.Log("Start loading scene " + sceneName);
            var sceneCount = SceneManager.sceneCount;
            Debug.Log("Scenes count: " + sceneCount);
            for(int i = 0; i < sceneCount; ++i)
            {
                Debug.Log("Scene " + i + ": " + SceneManager.GetSceneAt(i).name);
            }

            LoadingScreen.Instance.UpdateProgress(0f);
            yield return null;

            // Kept in a field so Update can push its progress to the loading screen until the load
            // completes.
            asyncLoadInfo = SceneManager.LoadSceneAsync(sceneName);
            
            yield return asyncLoadInfo;
            asyncLoadInfo = null;

            Debug.Log("Scene " + sceneName + " is loaded!");
            yield return null;

            // Runs only after the async load has finished, plus one more frame.
            FoundAndInitLevel();
        }

        private void Update()
        {
            // Non-null only while a scene loads through LoadScene.
            if (asyncLoadInfo != null)
            {
                LoadingScreen.Instance.UpdateProgress(asyncLoadInfo.progress);
            }
        }

        private IEnumerator CurrentLevelInit()
        {
            yield return null;

            FoundAndInitLevel();
        }

        public void FoundAndInitLevel()
        {
            // Frees assets left over from the previous scene before the new level initialises.
            Resources.UnloadUnusedAssets();

            GameObject levelObj = GameObject.Find("Level");
            // If no object is named "Level" or it has no Level component, no level is initialised
            // and currentLevel keeps its previous value.
            if (levelObj != null)
            {
                currentLevel = levelObj.GetComponent<Level>();
                if (currentLevel != null)
                {
                    DataManager.Instance.UpdateLastLevel(currentLevel.LevelId);
                    // This may be null if the level id is missing from the map config; it is
                    // passed to Init either way.
                    var foundLevel = FindLevel(currentLevel.LevelId);
                    currentLevel.Init(foundLevel);
                }
            }
        }
    }
}
