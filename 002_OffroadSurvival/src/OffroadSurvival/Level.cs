/*
 * Sets up one playable level and links it to the global managers. Start gathers the mission
 * helpers under the missions container and hides them. Init, called by the level manager, places
 * or reuses the player. It then initialises the garage, restores the base stash from saved data,
 * passes the missions to the mission manager and starts the background music. The class also
 * listens to the base stash and saves it after each interaction. It exposes the transforms other
 * code follows, which is the car when the player drives one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival {
    public class Level : MonoBehaviour, IContainerListener {
        [SerializeField] private LevelIds levelId;
        [SerializeField] private SpawnZone spawnZone = null;
        [SerializeField] private SpawnZone spawnZoneFirst = null;
        [SerializeField] private ItemContainer baseContainer = null;
        [SerializeField] private GameObject playerPrefab = null;
        [SerializeField] private Garage garage = null;
        [SerializeField] private GameObject missionsContainer = null;
        [SerializeField] private GameObject mapPoints = null;

        [SerializeField] private List<MissionGiver> missionGivers = null;

        /// <summary>
        /// Filled only in Start; stays null until then.
        /// </summary>
        private MissionHelper[] levelMissions = null;

        private PlayerControl player;


        [Header("Back Music")]
        [SerializeField]
        private AudioClip backMusic = null;

        [SerializeField]
        private float backMusicVolume = 1.0f;

        [SerializeField]
        private float backMusicHomeVolume = 0.5f;

        [SerializeField]
        private AudioSource blizzardSound = null;

        /// <summary>
        /// -1 until StartBackMusic stores the ID the sound manager returns.
        /// </summary>
        private int backMusicID = -1;

        private OffroadSurvival.Config.LevelConfig currentConfig;

        private BattleManager battleManager;

        public PlayerControl Player
        {
            get
            {
                return player;
            }
        }

        public Garage Garage
        {
            get
            {
                return garage;
            }
        }

        public ItemContainer BaseStash
        {
            get
            {
                return baseContainer;
            }
        }

        public LevelIds LevelId
        {
            get
            {
                return levelId;
            }
        }

        public OffroadSurvival.Config.LevelConfig Config
        {
            get
            {
                return currentConfig;
            }
        }

        public SpawnZone MainBaseSpawn
        {
            get
            {
                return spawnZone;
            }
        }

        public BattleManager BattleManager
        {
            get
            {
                return battleManager;
            }
        }

        public List<MissionGiver> MissionGivers
        {
            get
            {
                return missionGivers;
            }
        }

        public MissionHelper[] LevelMissions
        {
            get
            {
                return levelMissions;
            }
        }

        /// <summary>
        /// Follows the car while the player is in one, otherwise the player body; null before Init
        /// has set a player.
        /// </summary>
        public Transform PlayerTransform
        {
            get
            {
                if (player == null)
                {
                    return null;
                }
                if (player.Car != null)
                {
                    return player.Car.transform;
                }
                return player.transform;
            }
        }

        /// <summary>
        /// Same as PlayerTransform on foot, except it points at the head transform, so remarks
        /// appear at the player's head.
        /// </summary>
        public Transform RemarksPlayerTransform
        {
            get
            {
                if (player == null)
                {
                    return null;
                }
                if (player.Car != null)
                {
                    return player.Car.transform;
                }
                return player.HeadTransform;
            }
        }

        private void Awake()
        {
            battleManager = GetComponent<BattleManager>();
        }

        private void Start()
        {
            levelMissions = missionsContainer.GetComponentsInChildren<MissionHelper>();
            foreach (MissionHelper missionHelper in levelMissions)
            {
                // Mission helpers start hidden.
                missionHelper.gameObject.SetActive(false);
            }
            Debug.Log("Level start");
        }

        public void Init(OffroadSurvival.Config.LevelConfig config)
        {
            currentConfig = config;
            // A "Player" object already in the scene is reused as is and not moved; only a newly
            // created player is placed below.
            GameObject playerObj = GameObject.Find("Player");
            if (playerObj == null)
            {
                playerObj = GameObject.Instantiate(playerPrefab);

                MissionData storyMission7 = DataManager.Instance.FoundMissionData("storyMission7");
                GameData gameData = DataManager.Instance.GetCurrentData;
                // A saved position counts only when it is not exactly the origin. It takes the
                // first spawn's rotation, because no rotation is saved here.
                if (gameData.playerData.position != Vector3.zero)
                {
                    playerObj.transform.position = gameData.playerData.position;
                    playerObj.transform.rotation = spawnZoneFirst.transform.rotation;
                }
                else if (MissionManager.Instance.IsStoryActivated &&
                         storyMission7 != null && storyMission7.state != MissionState.Finished)
                {
                    playerObj.transform.position = spawnZoneFirst.transform.position;
                    playerObj.transform.rotation = spawnZoneFirst.transform.rotation;
                }
                else
                {
                    playerObj.transform.position = spawnZone.transform.position;
                    playerObj.transform.rotation = spawnZone.transform.rotation;
                }
            }

            player = playerObj.GetComponent<PlayerControl>();

            // The garage is initialised only after the player exists.
            garage.Init();

            LevelData levelData = DataManager.Instance.FoundLevelData(levelId);
            // With no saved data for this level the stash is neither loaded nor listened to.
            if (levelData != null)
            {
                Load(levelData);
            }

            // Hands over whatever Start has collected by now.
            MissionManager.Instance.OnLevelLoaded(levelMissions);
            Debug.Log("Level " + levelId + " inited!");

            StartBackMusic();
        }

        private void Load(LevelData data)
        {
            // A level may have no base stash; then nothing is saved or restored.
            if (baseContainer != null)
            {
                baseContainer.AddContainerListener(this);
                // On the first visit there is no saved storage, so the stash's current contents
                // are written to the save instead of being overwritten.
                if (data.baseStorage == null)
                {
                    DataManager.Instance.UpdateBaseInventory(baseContainer, levelId);
                }
                else
                {
                    baseContainer.Load(data.baseStorage);
                }
            }
        }

        public void UnloadLevel()
        {
            MissionManager.Instance.OnLevelUnloaded();
            // Looks up the music by the stored ID; if nothing is found, no music is stopped.
            Audio audio = SoundManager.GetMusicAudio(backMusicID);
            if (audio != null)
            {
                audio.Stop();
            }
        }

        public void TeleportToBase()
        {
            player.transform.position = spawnZone.transform.position;
            player.transform.rotation = spawnZone.transform.rotation;

            // The player is moved first, and then the car is respawned through the garage.
            garage.RespawnCar();
        }

        public Vector3 GetMapPointLocation(string pointName)
        {
            // Finds only a direct child of the map points object with that exact name. A missing
            // point returns Vector3.zero, the same as a point placed at the origin.
            Transform point = mapPoints.transform.Find(pointName);
            if (point != null)
            {
                return point.position;
            }
            return Vector3.zero;
        }

        public void OnItemRemove(Item item)
        {
        }

        public void OnItemAdded(Item item, int count)
        {
        }

        public void OnFinishInteraction()
        {
            // Saves the whole base stash after every finished interaction with it.
            DataManager.Instance.UpdateBaseInventory(baseContainer, levelId);
        }

        public void StartBackMusic()
        {
            // Stores the ID so UnloadLevel can stop this track later.
            backMusicID = SoundManager.PlayMusic(backMusic, backMusicVolume, true, false, 5.0f, 1.0f);
        }

        public void SetBackMusicInHome(bool inHome)
        {
            // Sets the blizzard sound, not the music, to half of the chosen volume. With the
            // defaults that is 0.25 at home and 0.5 outside.
            blizzardSound.volume = inHome ? backMusicHomeVolume / 2 : backMusicVolume / 2;
        }
    }
}
