// The Level1 scene as the level's scene would hold it, composed from the project's prefabs: the camera
// and managers' creators, the level's GUI, the "Level" object and the world around it (the terrain, base,
// garage, trader, mission givers and helpers, an enemy patrol zone, loot, zones, map points).
using System.Collections.Generic;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    public static class LevelScene
    {
        /// <summary>
        /// Register adds Level1 to the SceneManager under the name "Level1" with Build as the code
        /// that fills it, so that name must be registered before anything loads it. The menu tests
        /// pass false for inBuildSettings to reach the level as a file served from the data folder
        /// instead of from the build.
        /// </summary>
        public static void Register(bool inBuildSettings = true)
        {
            SceneManager.RegisterScene("Level1", Build, inBuildSettings);
        }

        /// <summary>
        /// Reaches Level1 as the game does from the menu: the managers are up and the loading screen
        /// shows, then LevelManager.LoadLevel loads the scene and initialises the Level found in it.
        /// </summary>
        public static Level Load()
        {
            // The order matters: the scene must be registered before LevelManager asks for it, and
            // the managers and the loading-screen prefab must exist before the screen is pushed.
            Register();
            Boot.BuildCommon();
            Boot.Gui("GUI/LoadingScreen");
            // One frame lets the freshly built GUI start before a screen is pushed onto it.
            EngineLoop.Frame();
            GUIController.Instance.PushScreen<LoadingScreen>(true);
            LevelManager.Instance.LoadLevel(LevelIds.Level1);
            // LoadLevel does not finish at once, so the loop polls for up to 100 frames until a
            // Level is current. If none appears in that time, Load returns null and the callers'
            // own asserts fail.
            for (int i = 0; i < 100 && Level == null; i++) EngineLoop.Frame();
            // Two more frames let the found Level spawn the player and car before tests read them.
            EngineLoop.RunFrames(2);
            return Level;
        }

        /// <summary>
        /// Read live from LevelManager, so this is null before a load finishes and points to the
        /// new Level after a reload.
        /// </summary>
        public static Level Level { get { return LevelManager.Instance.CurrentLevel; } }
        public static PlayerControl Player { get { return Level.Player; } }
        public static PlayerCarControl Car { get { return Level.Garage.CurrentCar; } }
        public static T Screen<T>() where T : GUIScreen { return GUIController.Instance.FoundScreen<T>(); }
        /// <summary>
        /// GameObject.Find returns null when no active object has that name, so a missing or
        /// inactive object ends in a NullReferenceException here.
        /// </summary>
        public static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

        /// <summary>
        /// Build is the content the SceneManager runs when Level1 loads. It places every object
        /// first and creates the Level last, so every reference handed to the Level already exists.
        /// </summary>
        static void Build()
        {
            Boot.BuildCommon();
            GUIController gui = Boot.Gui("GUI/TopInGameScreen", "GUI/PlayerScreen", "GUI/OverlayScreen", "GUI/OverlayTopScreen",
                "GUI/PlayerCarScreen", "GUI/PlayerInventoryScreen", "GUI/ItemsScreen", "GUI/TradeScreen", "GUI/GarageScreen",
                "GUI/QuestGiverScreen", "GUI/MissionScreen", "GUI/PauseScreen", "GUI/DeathScreen", "GUI/BuyRespawnScreen",
                "GUI/YouHaveRespawnScreen", "GUI/ShopScreen", "GUI/LocalMapScreen", "GUI/GlobalMapScreen",
                "GUI/LocationTripPopup", "GUI/CheatScreen", "GUI/LoadingScreen");
            Boot.Set(gui, "pauseCancelKeyCode", KeyCode.Escape);
            Boot.Set(gui, "pauseScreenPrefab", Resources.Load<GameObject>("GUI/PauseScreen"));
            Boot.Set(gui, "inventoryKeyCode", KeyCode.I);
            Boot.Set(gui, "inventoryScreenPrefab", Resources.Load<GameObject>("GUI/PlayerInventoryScreen"));
            Boot.Set(gui, "questsKeyCode", KeyCode.J);
            Boot.Set(gui, "questsScreenPrefab", Resources.Load<GameObject>("GUI/MissionScreen"));
            // Orthographic with size 100, at height 200 and looking straight down, the camera sees
            // a 200 m square centred on the world origin. MapTests' world-to-map formula assumes
            // exactly this square.
            Camera minimap = Boot.Add<Camera>("MinimapCamera", null, ("m_Orthographic", true), ("m_OrthographicSize", 100f));
            minimap.transform.position = new Vector3(0, 200, 0);
            minimap.transform.rotation = Quaternion.Euler(90, 0, 0);
            Boot.Set(gui, "minimapCamera", minimap);

            // SpawnZoneFirst at (5, 0, -15) is where a game with no profile puts the player, and
            // the tests assert that spot. SpawnZone at (0, 0, 2) matches where the map test finds
            // the player after teleporting to base.
            SpawnZone spawn = Boot.Add<SpawnZone>("SpawnZone", null), spawnFirst = Boot.Add<SpawnZone>("SpawnZoneFirst", null);
            spawn.transform.position = new Vector3(0, 0, 2);
            spawnFirst.transform.position = new Vector3(5, 0, -15);
            Put("Prefabs/Terrain", 0, 0);
            Put("Prefabs/HomeZone", 0, 0);
            ItemContainer stash = Put<ItemContainer>("Prefabs/BaseStash", -3, 3);
            Garage garage = Put<Garage>("Prefabs/Garage", 12, 0);
            Put("Prefabs/LootBox", 15, 15);
            Put("Prefabs/MoonshineBox", -35, 25);
            Put("Prefabs/Trader", -25, 5);
            Put("Prefabs/HeatZone", -22, 2);
            Put("Prefabs/RaiseEventZone", -25, 5);
            // The enemy is a child of its patrol zone at local (0, 0), so it stands at world (30,
            // 0, 0), which is also where the BanditsCamp map point is placed.
            Put("Prefabs/Enemy", 0, 0, Put("Prefabs/EnemyPatrolZone", 30, 0).transform);
            MissionGiver giver = Put<MissionGiver>("Prefabs/MissionGiver", -10, -10);
            // A second giver from the same prefab is renamed, so that Find("MissionGiver") keeps
            // reaching the giver at (-10, -10).
            MissionGiver cheatGiver = Put<MissionGiver>("Prefabs/MissionGiver", -28, 8);
            cheatGiver.name = "CheatTraderQuestGiver";
            cheatGiver.gameObject.SetActive(false); // shown only while CheatScreen's mission cheat is on

            GameObject missions = Put("Prefabs/Missions", 0, 0);
            // Story missions 4 and 7 each get their own enemy as a child, at the mission object's
            // local origin. Putting that enemy into the mission's list gives the kill and the
            // kill-and-rob missions a target.
            Transform kill = missions.transform.Find("StoryMissions/storyMission4"), rob = missions.transform.Find("StoryMissions/storyMission7");
            Boot.Set(kill.GetComponent<MissionKillEnemies>(), "enemiesToKill", new[] { Put<EnemyControl>("Prefabs/Enemy", 0, 0, kill) });
            Boot.Set(rob.GetComponent<MissionKillAndRob>(), "enemiesToRob", new[] { Put<EnemyControl>("Prefabs/Enemy", 0, 0, rob) });
            // sideMission1 is handed in at the giver at (-10, -10), which is why that giver's
            // AcceptZone is where the bring test delivers the water.
            Boot.Set(missions.transform.Find("OtherMissions/sideMission1").GetComponent<MissionBring>(), "questNPC", giver);

            // Map points are bare transforms under one parent. Their positions repeat the base,
            // trader and bandit spots placed above.
            var mapPoints = new GameObject("MapPoints");
            Point(mapPoints, "PlayerBase", 0, 0);
            Point(mapPoints, "TradersCamp", -25, 5);
            Point(mapPoints, "BanditsCamp", 30, 0);

            // missionGivers also lists the cheat giver, even though it starts inactive.
            Boot.Add<Level>("Level", typeof(BattleManager), ("levelId", LevelIds.Level1), ("spawnZone", spawn), ("spawnZoneFirst", spawnFirst),
                ("baseContainer", stash), ("playerPrefab", Resources.Load<GameObject>("Prefabs/Player")), ("garage", garage),
                ("missionsContainer", missions), ("mapPoints", mapPoints), ("missionGivers", new List<MissionGiver> { giver, cheatGiver }));
        }

        /// <summary>
        /// Put loads the prefab from Resources and instantiates it under parent, or at the scene
        /// root when parent is null. It names the copy after the last path segment, so
        /// "Prefabs/BaseStash" becomes "BaseStash" and GameObject.Find can reach it by that name.
        /// The position is set as a local position with y = 0, so a parented copy sits relative to
        /// its parent.
        /// </summary>
        static GameObject Put(string prefab, float x, float z, Transform parent = null)
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefab), parent);
            go.name = prefab.Substring(prefab.LastIndexOf('/') + 1);
            go.transform.localPosition = new Vector3(x, 0, z);
            return go;
        }

        /// <summary>
        /// GetComponent yields null when the prefab lacks T, and the caller sees that null.
        /// </summary>
        static T Put<T>(string prefab, float x, float z, Transform parent = null) where T : Component
        {
            return Put(prefab, x, z, parent).GetComponent<T>();
        }

        static void Point(GameObject points, string name, float x, float z)
        {
            Transform point = new GameObject(name).transform;
            // Passing false for worldPositionStays makes the local position set next the point's
            // offset inside the MapPoints object.
            point.SetParent(points.transform, false);
            point.localPosition = new Vector3(x, 0, z);
        }
    }
}
