/*
 * These tests start the game from the "menu" scene, as the host does, optionally with a profile
 * written first to MainProfile.json in the data folder. They drive the menu through Run commands
 * and read the "look" output, which lists the current screen and lines such as "  buttons: …".
 * They check which managers exist at start, when Continue is offered or disabled, the New Game
 * slides and the profile reset, Continue keeping the profile, the debug-build tools, and leaving a
 * level for the menu with the managers kept.
 */
using System;
using System.IO;
using System.Reflection;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        string ProfilePath { get { return Path.Combine(DataPath, "MainProfile.json"); } }

        /// <summary>
        /// Saved reads the file afresh on every use, so it always shows the latest save.
        /// </summary>
        GameData Saved { get { return JsonUtility.FromJson<GameData>(File.ReadAllText(ProfilePath)); } }

        void WriteProfile(bool dead, int tablets, params MissionData[] missions)
        {
            var data = new GameData { gameStarted = true, isDead = dead, respawnTabletCount = tablets };
            // Missions are replaced only when some are given; otherwise GameData's default mission
            // data is written.
            if (missions.Length > 0) data.missionData.missions = missions;
            File.WriteAllText(ProfilePath, JsonUtility.ToJson(data));
        }

        /// <summary>The start as the host does it: the boot scenes and Level1 registered, "menu" loaded.</summary>
        internal static string StartMenu(bool levelInBuild = true)
        {
            Boot.RegisterScenes();
            LevelScene.Register(levelInBuild);
            SceneManager.LoadScene("menu");
            // Five frames let the menu scene start and build its screens before "look" is read.
            EngineLoop.RunFrames(5);
            return Run("look");
        }

        static MissionState Story1
        {
            // First throws when no mission is tagged storyMission1.
            get { return System.Linq.Enumerable.First(MissionManager.Instance.AllMissions, m => m.Info.tag == "storyMission1").CurrentState; }
        }

        [Fact]
        public void StartUpWakesTheManagersTellsGameManagerTheTierAndCreatesTheProfile()
        {
            string look = StartMenu();

            foreach (Type manager in new[] { typeof(DataManager), typeof(GameManager), typeof(VALRABEX.Localization.LocalizationService), typeof(LevelManager), typeof(MissionManager), typeof(ShopManager) })
                Assert.NotNull(UnityEngine.Object.FindObjectOfType(manager));
            Assert.Equal(DevicePowerLevel.High, QualityManager.Instance.DeviceLevel);
            // The private qualityListener field is read by reflection to show that GameManager
            // registered itself with the QualityManager.
            Assert.Same(GameManager.Instance, typeof(QualityManager).GetField("qualityListener", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(QualityManager.Instance));
            // No profile was written, so the profile created at start has gameStarted false.
            Assert.False(Saved.gameStarted);
            Assert.Contains("[StartMenuScreen]", look);
            // The whole line must match, so with no started game Continue is not listed at all.
            Assert.Contains("  buttons: NewGameButton", look.Split(Environment.NewLine));
        }

        [Theory]
        [InlineData(false, 1, "NewGameButton, ContinueButton", false)]
        [InlineData(true, 1, "NewGameButton, ContinueButton", true)]
        [InlineData(true, 0, "NewGameButton, ContinueButton (disabled)", true)]
        public void MenuOffersContinueForAStartedGameUnlessDeadWithoutTablets(bool dead, int tablets, string buttons, bool respawnShown)
        {
            WriteProfile(dead, tablets);
            string look = StartMenu();
            Assert.Contains("  buttons: " + buttons, look.Split(Environment.NewLine));
            Assert.Equal(respawnShown, look.Contains("RespawnNeeded: Respawn tablet needed"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NewGameShowsTheSlidesThenClearsTheProfileAndLoadsLevel1(bool levelInBuild)
        {
            // The bundle server serves the data folder while the test runs. When Level1 is outside
            // the build settings, it reaches the game as the file dlc/level1, and that file exists
            // only in that case.
            using (BundleServer.Files(DataPath))
            {
                WriteProfile(dead: true, tablets: 0);
                StartMenu(levelInBuild);

                // The first slide shows after the click, the second comes by itself after 3.1 s,
                // the third comes on NextSlide, and the last NextSlide starts loading the level.
                Assert.Contains("The roads are gone", Run("click StartMenuScreen.NewGameButtonClick", "look"));
                Assert.Contains("Find food, fuel and parts", Run("wait 3.1", "look"));
                Assert.Contains("Survive the wasteland", Run("click SlideShowScreen.NextSlide", "look"));
                Run("click SlideShowScreen.NextSlide");
                BundleServer.WaitFor(() => LevelManager.Instance.CurrentLevel != null, "the level");

                Assert.Equal(LevelIds.Level1, LevelManager.Instance.CurrentLevel.LevelId);
                Assert.Equal(levelInBuild, !File.Exists(Path.Combine(DataPath, "dlc", "level1")));
                // New Game resets the written dead profile with 0 tablets to a live one with 1
                // tablet and Level1 as the last level.
                GameData saved = Saved;
                Assert.True(saved.gameStarted);
                Assert.False(saved.isDead);
                Assert.Equal(1, saved.respawnTabletCount);
                Assert.Equal(LevelIds.Level1, saved.lastLevel);
                Assert.Empty(EngineLoop.Errors);
            }
        }

        [Fact]
        public void ContinueLoadsTheSavedLastLevelWithTheProfileKept()
        {
            WriteProfile(dead: false, tablets: 3);
            StartMenu();

            // Continue loads the saved level and leaves the tablet count of 3 as it was.
            Run("click StartMenuScreen.ContinueGameButtonClick", "wait 0.5");

            Assert.Equal(LevelIds.Level1, LevelManager.Instance.CurrentLevel.LevelId);
            Assert.Equal(3, Saved.respawnTabletCount);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void DevelopmentBuildToolsClearTheProfileDropMissionsAndLoadTheMap()
        {
            // With the debug flag set, the menu shows the profile and missions tools.
            Debug.isDebugBuild = true;
            WriteProfile(true, 0, new MissionData { tag = "storyMission1", state = MissionState.Finished, progress = 1f });
            string look = StartMenu();
            Assert.Contains("ClearProfileButton, DropMissionsButton", look);
            Assert.Equal(MissionState.Finished, Story1);

            Run("click StartMenuScreen.DropMissions");
            Assert.Equal(MissionState.Disabled, Story1);

            Run("click StartMenuScreen.ClearProfile");
            Assert.False(Saved.gameStarted);
            Assert.Equal(1, Saved.respawnTabletCount);
            Assert.Equal("null", DataManager.Instance.IsFirstClear);

            // Loading progress reads 0.3 at 0.02 s, and after a further 0.1 s Level1 is the active
            // scene.
            Assert.Contains("LoadingProgress: 0.3", Run("click StartMenuScreen.TestLoadMap", "wait 0.02", "look"));
            Run("wait 0.1");
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Level"));
        }

        [Theory]
        [InlineData("key Escape", "PauseScreen.LeftGameClick")]
        [InlineData("key I", "PlayerInventoryScreen.LeftGameClick")]
        [InlineData("die", "DeathScreen.LeftGameClick")]
        [InlineData("look", "TopInGameScreen.MenuButtonClick")]
        public void LeavingTheGameLoadsTheMenuWithTheManagersKept(string open, string leave)
        {
            Boot.RegisterScenes();
            LevelScene.Load();
            GameManager game = GameManager.Instance;
            DataManager data = DataManager.Instance;
            // "key J" closes the missions screen that a fresh game opens with, so each row starts
            // from the HUD.
            Run("key J");
            if (open == "die")
            {
                LevelScene.Player.ReceiveDamage(1000f);
                // The death screen is awaited for 5.1 s after the lethal damage.
                Run("wait 5.1");
            }
            else Run(open);

            Commands.Click(leave, null);
            // The loading screen shows as soon as the leave button is clicked, before the menu
            // loads.
            Assert.True(LevelScene.Screen<LoadingScreen>().IsShowed);
            string look = Run("wait 0.1", "look");

            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Contains("[StartMenuScreen]", look);
            Assert.Contains("buttons: NewGameButton, ContinueButton", look);
            // The same GameManager and DataManager instances survive the trip back to the menu.
            Assert.Same(game, GameManager.Instance);
            Assert.Same(data, DataManager.Instance);
            Level left = LevelScene.Level;
            Run("click StartMenuScreen.ContinueGameButtonClick", "wait 0.5");
            // Continuing after leaving builds a new Level instead of reusing the one left.
            Assert.NotSame(left, LevelScene.Level);
            Assert.NotNull(LevelScene.Level);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
