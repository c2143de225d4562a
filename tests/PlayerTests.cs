/*
 * Drives Level1 through a test harness (LevelScene, EngineLoop, Input, Commands) to check the
 * player's start, movement, melee, death and respawn, base teleport and evacuation. The static
 * Play helpers, imported with using static, load and run the level, tap the attack button, and
 * read HUD text by transform path and private state by reflection. They all look things up in the
 * scene that is currently loaded, so every test calls Begin before using them, and a test that
 * writes a profile must do so before Begin. Most tests end by requiring EngineLoop.Errors to be
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>Steps and looks shared by the player's tests in Level1.</summary>
    static class Play
    {
        // Level1 as LevelScene composes it, the first mission's screen closed, run for a while.
        public static PlayerControl Begin(float seconds)
        {
            // Static fields outlive a single test, so these two private fields of MIBEVO_Show are
            // set back to null before the level loads.
            typeof(MIBEVO_Show).GetField("IncentivizedComplited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(MIBEVO_Show).GetField("IncentivizedIncomplited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            // Running for the given time lets the level's start-up work finish before the caller
            // looks at positions, screens or saved data.
            EngineLoop.RunSeconds(seconds);
            return LevelScene.Player;
        }

        public static void RunUntil(Func<bool> done, float seconds)
        {
            // Checks done before each frame and adds FrameTime after it, so it stops on the first
            // frame where done holds or once the time budget is used up. If done is already true,
            // no frame runs. It never fails on timeout; the caller asserts afterwards.
            for (float t = 0f; t < seconds && !done(); t += EngineLoop.FrameTime) EngineLoop.Frame();
        }
        // The first story mission's remark comes back every 5 s; a step that waits for it to show (and
        // hide) leaves the remarks' global gap clear for a while.
        public const string StoryRemark = "I should get to the old hut.";
        public static void AfterStoryRemark(bool hidden = true)
        {
            // An 11 s wait covers more than two of the 5 s repeats, so the remark is seen even if
            // one has only just passed.
            RunUntil(() => Remark() == StoryRemark, 11f);
            // Remark returns null once the panel is inactive, which is what this wait detects.
            if (hidden) RunUntil(() => Remark() == null, 3f);
        }

        /// <summary>A tap of the attack button: down for a frame, then up.</summary>
        public static void Tap()
        {
            // The first GUIButtonPointer found under the PlayerScreen is taken to be the attack
            // button.
            var button = LevelScene.Screen<PlayerScreen>().GetComponentInChildren<GUIButtonPointer>();
            button.OnPointerDown(new PointerEventData(null));
            // A frame between down and up lets the press be seen by at least one update.
            EngineLoop.Frame();
            button.OnPointerUp(new PointerEventData(null));
        }

        /// <summary>A tap and the swing that it starts played out.</summary>
        public static void Swing()
        {
            Tap();
            // The tests expect a hit to land between 0.3 s and 0.5 s after the tap. 0.85 s lets
            // the whole swing and its hit or miss sound finish.
            EngineLoop.RunSeconds(0.85f);
        }

        /// <summary>
        /// The player is looked up on each call, so after a new game Param reads the new player's
        /// parameters.
        /// </summary>
        public static Parameter Param(ParameterType type) { return LevelScene.Player.GetComponent<ParametersSystem>().FindParam(type); }
        public static Collider Body { get { return LevelScene.Player.GetComponent<CapsuleCollider>(); } }
        public static Collider Detector { get { return LevelScene.Player.transform.Find("ZoneDetector").GetComponent<Collider>(); } }
        public static T Get<T>(object target, string field)
        {
            // Only instance fields that are not public and are found on the object's runtime type
            // are read. The cast throws if the field's type differs from T.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
        /// <summary>
        /// The path is relative to the screen's transform. A wrong path makes Find return null, and
        /// the GetComponent call then throws.
        /// </summary>
        public static string Text<T>(string path) where T : GUIScreen { return LevelScene.Screen<T>().transform.Find(path).GetComponent<Text>().text; }
        public static RectTransform RemarkPanel { get { return (RectTransform)LevelScene.Screen<OverlayScreen>().transform.Find("RemarksPanel"); } }
        public static string Remark() { return RemarkPanel.gameObject.activeSelf ? RemarkPanel.Find("Remark").GetComponent<Text>().text : null; }
        // The sound manager keeps the sounds it was asked to play (a clip of no length until the next sound).
        public static bool Played(string clip)
        {
            // The match is on clip name alone, so left and right step variants must be checked
            // separately.
            var sounds = (Dictionary<int, Audio>)typeof(SoundManager).GetField("sounds", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return sounds.Values.Any(a => a.clip.name == clip);
        }
        /// <summary>
        /// The profile file is overwritten as a whole. Saved reads that same file, so it shows what
        /// the game has written to disk, not its in-memory data.
        /// </summary>
        public static void Save(GameData data) { File.WriteAllText(Path.Combine(Application.persistentDataPath, "MainProfile.json"), JsonUtility.ToJson(data)); }
        public static GameData Saved() { return JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "MainProfile.json"))); }
    }

    /// <summary>The player in Level1: start, walking and looking, melee, death and respawn, teleport and evacuation.</summary>
    public class PlayerTests : GameTest
    {
        [Fact]
        public void LevelStartRestoresTheSavedPlayerCarAndStashAndTheHudShowsTheParameters()
        {
            var data = new GameData();
            data.playerData.position = new Vector3(7, 0, 9);
            // Zip pairs types and values by position: health 70, hunger 40, thirst 100, stamina
            // 100, temperature 30.
            data.playerData.parameters = new[] { ParameterType.HealthLevel, ParameterType.HungryLevel, ParameterType.ThirstLevel, ParameterType.Stamina, ParameterType.Temperature }
                .Zip(new[] { 70f, 40f, 100f, 100f, 30f }, (t, v) => new ParameterData { type = t, current = v }).ToArray();
            data.playerCarData.position = new Vector3(20, 0, 20);
            // The stash data is keyed by LevelIds.Level1, with one socket holding 3 canned tuna.
            data.levelsData = new[] { new LevelData { id = LevelIds.Level1, baseStorage = new InventoryItemsData { sockets = new[] {
                new ContainerSocketData { count = 3, item = new ItemData { itemType = "Consumed.CannedTuna" } } } } } };
            Save(data);

            PlayerControl player = Begin(0.5f);

            Assert.Equal(new Vector3(7, 0, 9), player.transform.position);
            Assert.Equal(new Vector3(20, 0, 20), LevelScene.Car.transform.position);
            InventorySocket stash = LevelScene.Level.BaseStash.GetSockets()[0];
            Assert.Equal(("Consumed.CannedTuna", 3), (stash.CurrentItem.Name, stash.Count));
            // Only the first story mission is expected to be active at the start.
            Assert.Equal(new[] { "storyMission1" }, LevelScene.Level.LevelMissions.Where(m => m.gameObject.activeSelf).Select(m => m.name));
            Assert.Equal("backMusic", SoundManager.GetMusicAudio(Get<int>(LevelScene.Level, "backMusicID")).clip.name);
            Assert.True(LevelScene.Screen<TopInGameScreen>().IsShowed);
            // Bars show current/100, and the hunger slider's value equals the raw hunger of 40.
            Assert.Equal("70/100", Text<PlayerScreen>("Bars/HealthBar/Health"));
            Assert.Equal("40/100", Text<PlayerScreen>("Bars/HungerBar/Hunger"));
            Assert.Equal("100/100", Text<PlayerScreen>("Bars/ThirstBar/Thirst"));
            Assert.Equal(40f, LevelScene.Screen<PlayerScreen>().transform.Find("Bars/HungerBar").GetComponent<Slider>().value);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void ASavedPositionAtTheOriginCountsAsNoneAndAfterTheStoryThePlayerStartsAtTheBase()
        {
            var data = new GameData();
            // The player's position is left at its default, and the only saved mission is
            // storyMission7, marked Finished.
            data.missionData.missions = new[] { new MissionData { tag = "storyMission7", state = MissionState.Finished } };
            Save(data);

            PlayerControl player = Begin(0.5f);

            // With no saved position and that mission finished, the player is expected at the main
            // base spawn.
            Assert.Equal(LevelScene.Level.MainBaseSpawn.transform.position, player.transform.position);
        }

        [Fact]
        public void JoystickTurnsAndMovesThePlayerThePositionIsSavedLaterAndDraggingTurnsTheCamera()
        {
            PlayerControl player = Begin(1f);
            Vector3 start = player.transform.position;

            Input.SetAxis("Horizontal", 0.2f);
            EngineLoop.RunSeconds(0.5f);
            // The test expects a horizontal axis of 0.2 to leave the yaw unchanged over 0.5 s, to
            // two decimals.
            Assert.Equal(0f, player.transform.eulerAngles.y, 2);
            Input.SetAxis("Horizontal", 1f);
            EngineLoop.RunSeconds(0.5f);
            // A full horizontal axis for 0.5 s is expected to turn the player between 50 and 65
            // degrees.
            Assert.InRange(player.transform.eulerAngles.y, 50f, 65f);
            Input.SetAxis("Horizontal", 0f);
            Input.SetAxis("Vertical", 1f);
            EngineLoop.RunSeconds(2f);
            // The steps sound of the ground that the walk finds under the player: the terrain's snow.
            Assert.True(Played("sfx_step_snow_l") || Played("sfx_step_snow_r"));
            Input.SetAxis("Vertical", 0f);
            // The pause after releasing the axis lets the player come to rest before the distance
            // is measured.
            EngineLoop.RunSeconds(1f);

            Vector3 walked = player.transform.position - start;
            Assert.InRange(walked.magnitude, 8f, 18f);
            // The walk is expected along the player's facing, with the angle rounded to whole
            // degrees.
            Assert.Equal(0f, Vector3.Angle(walked, player.transform.forward), 0);
            // The in-memory data follows the position at once, but the file still holds the old
            // value right after the walk. After 30 more seconds it matches.
            Assert.Equal(player.transform.position, DataManager.Instance.GetCurrentData.playerData.position);
            Assert.NotEqual(player.transform.position, Saved().playerData.position);
            EngineLoop.RunSeconds(30f);
            Assert.Equal(player.transform.position, Saved().playerData.position);

            Transform head = player.HeadTransform, camera = Camera.main.transform;
            // Yaw in degrees from atan2(x, z): +z gives 0 and +x gives 90.
            Func<Vector3, float> yaw = v => (float)Math.Atan2(v.x, v.z) * Mathf.Rad2Deg;
            // Signed difference, wrapped by DeltaAngle into -180..180, between the direction
            // behind the player and the head-to-camera direction. A value of 0 means the camera
            // sits straight behind.
            Func<float> cameraAngle = () => Mathf.DeltaAngle(yaw(-player.transform.forward), yaw(camera.position - head.position));
            Assert.Equal(0f, cameraAngle(), 0);
            var panel = LevelScene.Screen<PlayerScreen>().GetComponentInChildren<GUIPanelCameraTouch>();
            // A drag a quarter of the screen width to the right is expected to swing the camera 90
            // degrees within 3 s.
            panel.OnDrag(new PointerEventData(null) { pressPosition = new Vector2(300, 300), position = new Vector2(300 + Screen.width / 4f, 300) });
            EngineLoop.RunSeconds(3f);
            Assert.Equal(90f, cameraAngle(), 0);
            panel.OnEndDrag(new PointerEventData(null));
            // After the drag ends, the camera is expected to settle back behind the player.
            EngineLoop.RunSeconds(3f);
            Assert.Equal(0f, cameraAngle(), 0);
            Assert.Empty(EngineLoop.Errors);
        }
    

        [Fact]
        public void AttackButtonSwingsAndTheHitDamagesTheEnemyInReachWithinTheDamageRange()
        {
            PlayerControl player = Begin(1f);
            var enemy = LevelScene.Find<EnemyControl>("Enemy");
            Parameter enemyHealth = enemy.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            Collider weapon = player.transform.Find("Weapon").GetComponent<Collider>();
            Input.SetAxis("Vertical", 1f);
            // The weapon touches the enemy before the tap, so the hit depends only on the swing's
            // timing.
            EngineLoop.BeginTrigger(weapon, enemy.GetComponent<CapsuleCollider>());
            Tap();
            EngineLoop.RunSeconds(0.3f);
            Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Attack"));
            // Even with forward input held, the player stands still while attacking.
            Assert.Equal(0f, player.GetComponent<PlayerMoveControl>().CurrentSpeed);
            // At 0.3 s no damage has landed yet. By 0.5 s the enemy has lost 5 to 10 health.
            Assert.Equal(100f, enemyHealth.Current);
            EngineLoop.RunSeconds(0.2f);
            Assert.InRange(100f - enemyHealth.Current, 5f, 10f);
            Assert.True(Played("sfx_fist"));

            float health = enemyHealth.Current;
            EngineLoop.RunSeconds(1f);
            // A second of further contact brings no second hit from the same swing.
            Assert.Equal(health, enemyHealth.Current);
            // Movement resumes under the held forward input once the attack is over.
            Assert.True(player.GetComponent<PlayerMoveControl>().CurrentSpeed > 1f);

            // Without contact the same swing counts as a miss.
            EngineLoop.EndTrigger(weapon, enemy.GetComponent<CapsuleCollider>());
            Swing();
            Assert.True(Played("sfx_miss"));
            Assert.Equal(health, enemyHealth.Current);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void TheWeaponHitsNeitherThePlayerNorHisCarNorADeadEnemy()
        {
            PlayerControl player = Begin(1f);
            Collider weapon = player.transform.Find("Weapon").GetComponent<Collider>();
            var enemy = LevelScene.Find<EnemyControl>("Enemy");
            Parameter health = Param(ParameterType.HealthLevel), carHealth = LevelScene.Car.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);

            // The weapon touches the player's own body and the car at once. Both must be ignored.
            EngineLoop.BeginTrigger(weapon, Body);
            EngineLoop.BeginTrigger(weapon, LevelScene.Car.GetComponent<BoxCollider>());
            Swing();
            Assert.True(Played("sfx_miss"));
            Assert.Equal((100f, 100f), (health.Current, carHealth.Current));

            EngineLoop.BeginTrigger(weapon, enemy.GetComponent<CapsuleCollider>());
            // An enemy at zero health counts as dead, so contact with it is still a miss.
            enemy.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel).Current = 0f;
            Swing();
            Assert.True(Played("sfx_miss"));
        }

        [Fact]
        public void EnemyHitsLessenedByDefenseKillThePlayerAndATabletRespawnsHim()
        {
            PlayerControl player = Begin(1f);
            DataManager.Instance.IsFirstClear = "true";
            var enemy = LevelScene.Find<EnemyControl>("Enemy");
            // With defense at 50, a single enemy hit is expected to take 2.5 to 5 health.
            Param(ParameterType.Defense).Current = 50f;
            // Both the sight zone and the attack zone touch the player, so the enemy sees him and
            // attacks.
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), Body);
            EngineLoop.BeginTrigger(enemy.transform.Find("AttackZone").GetComponent<Collider>(), Body);

            RunUntil(() => Param(ParameterType.HealthLevel).Current < 100f, 3f);
            Assert.InRange(100f - Param(ParameterType.HealthLevel).Current, 2.5f, 5f);
            // The HUD rounds health to a whole number, matching the "0" format.
            Assert.Equal(Param(ParameterType.HealthLevel).Current.ToString("0") + "/100", Text<PlayerScreen>("Bars/HealthBar/Health"));
            // At 8 health, the next hits kill within the 8 s wait.
            Param(ParameterType.HealthLevel).Current = 8f;
            RunUntil(() => !player.IsActived, 8f);

            Assert.False(player.IsActived);
            // The death is written to the profile file right away.
            Assert.True(Saved().isDead);
            Assert.False(LevelScene.Screen<DeathScreen>().IsShowed);
            // The death screen is expected only after a delay of about 5 s.
            EngineLoop.RunSeconds(5.1f);
            Assert.True(LevelScene.Screen<DeathScreen>().IsShowed);
            Assert.Equal("You were killed.", Text<DeathScreen>("Reason"));
            // The respawn screen appears together with the death screen. Back closes only the
            // respawn screen.
            Assert.True(LevelScene.Screen<YouHaveRespawnScreen>().IsShowed);
            Commands.Run("click YouHaveRespawnScreen.BackClick");
            Assert.False(LevelScene.Screen<YouHaveRespawnScreen>().IsShowed);
            Assert.True(LevelScene.Screen<DeathScreen>().IsShowed);

            Commands.Run("click DeathScreen.RespawnClick");
            Assert.True(player.IsActived);
            Assert.False(LevelScene.Screen<DeathScreen>().IsShowed);
            Assert.Equal("100/100", Text<PlayerScreen>("Bars/HealthBar/Health"));
            // Respawning uses up the profile's one starting tablet, leaving 0, and clears isDead.
            Assert.Equal((false, 0), (Saved().isDead, Saved().respawnTabletCount));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void WithoutATabletRespawnLeadsToTheShopAndNewGameStartsOver()
        {
            // Scenes are registered so that the later new game can load a level.
            Boot.RegisterScenes();
            PlayerControl player = Begin(1f);
            // Removes the starting tablet, so respawn has nothing to spend.
            DataManager.Instance.RemoveRespawnTablet();
            Param(ParameterType.HealthLevel).Current = 0f;
            EngineLoop.RunSeconds(5.1f);

            Commands.Run("click DeathScreen.RespawnClick");
            // With no tablet, respawn leaves the player dead and offers the buy-respawn screen
            // instead.
            Assert.False(player.IsActived);
            Assert.True(LevelScene.Screen<BuyRespawnScreen>().IsShowed);
            Commands.Run("click BuyRespawnScreen.ShopClick");
            // The shop opens one frame after the click.
            EngineLoop.Frame();
            Assert.False(LevelScene.Screen<BuyRespawnScreen>().IsShowed);
            Assert.True(LevelScene.Screen<ShopScreen>().IsShowed);
            Assert.Contains("Respawn tablets", LevelScene.Screen<ShopScreen>().GetComponentsInChildren<Text>().Select(t => t.text));

            // Returns to the death screen so that its new-game button can be clicked.
            GUIController.Instance.ShowLastScreen();
            Commands.Run("click DeathScreen.NewGameClick");
            // Steps up to 300 frames until a level exists with a player that is neither null nor
            // the old one. This covers the frames where the old scene is still up or the new one
            // is half built.
            for (int i = 0; i < 300 && (LevelScene.Level == null || LevelScene.Player == player || LevelScene.Player == null); i++) EngineLoop.Frame();
            // Five more frames let the new player's start-up run before the checks.
            EngineLoop.RunFrames(5);
            Assert.NotSame(player, LevelScene.Player);
            Assert.True(LevelScene.Player.IsActived);
            Assert.Equal(new Vector3(5, 0, -15), LevelScene.Player.transform.position);
            Assert.Equal("100/100", Text<PlayerScreen>("Bars/HealthBar/Health"));
            // A new game starts over with one tablet again and without the dead flag.
            Assert.Equal((false, 1), (Saved().isDead, Saved().respawnTabletCount));
            Assert.Empty(EngineLoop.Errors);
        }
    

        [Fact]
        public void TheBaseTeleportButtonBringsThePlayerAndTheCarBack()
        {
            PlayerControl player = Begin(1f);
            Vector3 garage = LevelScene.Find<Transform>("Garage").Find("CarSpawn").position;
            // Moving the car away first means the teleport has to return it, not just leave it in
            // place.
            LevelScene.Car.transform.position = new Vector3(40, 0, 40);

            Commands.Run("click TopInGameScreen.RespawnButtonClick");

            Assert.Equal((LevelScene.Level.MainBaseSpawn.transform.position, garage), (player.transform.position, LevelScene.Car.transform.position));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void EvacuateBesideTheAwayCarShowsARewardedAdThenBringsThePlayerAndTheCarToBase()
        {
            PlayerControl player = Begin(1f);
            LevelScene.Car.transform.position = new Vector3(40, 0, 40);
            player.transform.position = new Vector3(42, 0, 40);
            // The car's collider touching the player's body is what offers the car interactions.
            EngineLoop.BeginTrigger(LevelScene.Car.GetComponent<BoxCollider>(), Body);
            EngineLoop.Frame();
            Assert.Equal(("Get in", "Evacuate"), (Text<PlayerScreen>("Interactions/InteractionButton1/Interaction"), Text<PlayerScreen>("Interactions/InteractionButton2/Interaction")));

            // The output of the press command must report the rewarded ad as shown and watched
            // before the evacuation takes effect.
            Assert.Contains("rewarded ad shown and watched", Run("press InteractionButton2"));
            Assert.Equal(LevelScene.Level.MainBaseSpawn.transform.position, player.transform.position);
            Assert.Equal(LevelScene.Find<Transform>("Garage").Find("CarSpawn").position, LevelScene.Car.transform.position);
            // The player is left on foot, not assigned to the car.
            Assert.Null(player.Car);
            Assert.Empty(EngineLoop.Errors);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void EvacuateIsNotOfferedWhileTheCarIsInTheGarageOrABattleIsOn(bool carInGarage, bool battle)
        {
            PlayerControl player = Begin(1f);
            // The garage's collider touching the car marks the car as in the garage.
            if (carInGarage) EngineLoop.BeginTrigger(LevelScene.Find<BoxCollider>("Garage"), LevelScene.Car.GetComponent<BoxCollider>());
            // Adding the enemy to the battle manager puts a battle on.
            if (battle) LevelScene.Level.BattleManager.AddEnemyToBattle(LevelScene.Find<EnemyControl>("Enemy"));
            // A frame runs before the car contact, so the garage or battle state is already in
            // place when the interactions are chosen.
            EngineLoop.Frame();
            EngineLoop.BeginTrigger(LevelScene.Car.GetComponent<BoxCollider>(), Body);
            EngineLoop.Frame();

            Assert.Equal("Get in", Text<PlayerScreen>("Interactions/InteractionButton1/Interaction"));
            // Only "Get in" is offered, and the second interaction button stays inactive.
            Assert.False(LevelScene.Screen<PlayerScreen>().transform.Find("Interactions/InteractionButton2").gameObject.activeSelf);
        }
    }
}
