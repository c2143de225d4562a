/*
 * Bootstraps the game-wide managers from inspector settings placed in a scene. On Awake, and only
 * when the game manager has not woken yet, it initialises the managers in order. The data manager
 * comes first, because the others read the loaded profile. Then come the game manager,
 * localisation, the level manager, the mission manager and the shop. The two public methods load
 * scenes by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VALRABEX.Localization;

namespace OffroadSurvival {
    public class ManagersCreator : MonoBehaviour {

        [Header("Data managers settings")]
        [SerializeField]
        private Config.AllItemsConfig itemsConfig = null;

        /// <summary>
        /// Passed to the data manager together with the profile name.
        /// </summary>
        [SerializeField]
        private bool clearProfile = false;


        [Header("Level manager settings")]
        [SerializeField]
        private Config.GlobalMapConfig levelsConfig = null;

        /// <summary>
        /// When true, the level manager looks for a level already in the scene instead of waiting
        /// for a scene load.
        /// </summary>
        [SerializeField]
        private bool initCurrentLevel = false;


        [Header("Mission manager settings")]
        [SerializeField]
        private Config.AllMissionsConfig missionsConfig = null;

        [SerializeField]
        private bool startStoryMission = false;

        [SerializeField]
        private AudioClip missionCompleteSound = null;
        [SerializeField]
        private float missionCompleteSoundVolume = 1.0f;


        [Header("Shop manager settings")]
        [SerializeField]
        private Config.PurchaseConfig purchaseConfig = null;


        [Header("Game managers settings")]
        [SerializeField]
        private bool isDebug = true;

        [SerializeField]
        private bool isFakeShop = true;

        [SerializeField]
        private bool isAdsDisabled = true;

        [SerializeField]
        private string profileName = "MainProfile";

        private void Awake()
        {
            Debug.Log("ManagersCreator awake");
            // Guards against setting up the managers again when a scene with this component is
            // loaded a second time.
            if (!GameManager.IsAwake)
            {
                DataManager.Instance.Init(profileName, itemsConfig, clearProfile);

                GameManager.Instance.Init(isDebug, isFakeShop, isAdsDisabled);
                LocalizationService.Activate();
                LevelManager.Instance.Init(levelsConfig, initCurrentLevel);
                MissionManager.Instance.Init(missionsConfig, startStoryMission, missionCompleteSound, missionCompleteSoundVolume);
                ShopManager.Instance.Init(purchaseConfig);
            }
        }

        public void LoadScene0()
        {
            // Loads by build index, so this depends on the order of scenes in the build settings.
            SceneManager.LoadScene(0);
        }

        public void LoadScene1()
        {
            SceneManager.LoadScene(1);
        }

    }
}
