/*
 * LevelTest loads Level1 from a profile it writes, in which the first N story missions are
 * finished and the named side missions are running, and then closes the missions screen. Its
 * helpers read mission states both live and saved, count items in the bag and run commands that
 * fail on printed errors. AssertFinished checks a finished mission's save, sound, reward and
 * follow-up. MissionTests then plays each mission type through the player's own acts: givers and
 * their offers, reaching, searching, sleeping, killing, finding, equipping the car, killing and
 * robbing, and bringing. It also checks the story's start and reminders and the missions screen's
 * tabs.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using OffroadSurvival;
using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Level1 played from a given profile, with the user's acts checked.</summary>
    public abstract class LevelTest : GameTest
    {
        /// <summary>Loads Level1 from a profile whose first storyDone story missions are finished and the given side missions taken.</summary>
        protected Level Play(int storyDone = 0, params string[] takenSide)
        {
            // With the defaults no profile is written, so the game starts fresh with storyMission1
            // running.
            if (storyDone > 0 || takenSide.Length > 0)
            {
                var config = Resources.Load<AllMissionsConfig>("Configs/AllMissionsConfig");
                var data = new GameData();
                // With storyDone = 2, story missions 0 and 1 are saved Finished and the rest
                // Disabled, and side missions are Actived only when named in takenSide. The game
                // then activates the first unfinished story mission, as
                // SleepFinishesOnceThePlayerHasSlept shows with Play(2) making storyMission3
                // Actived.
                data.missionData.missions = config.storyMissions.Select((m, i) => Data(m.tag, i < storyDone ? MissionState.Finished : MissionState.Disabled))
                    .Concat(config.otherMissions.Select(m => Data(m.tag, takenSide.Contains(m.tag) ? MissionState.Actived : MissionState.Disabled))).ToArray();
                File.WriteAllText(Profile, JsonUtility.ToJson(data));
            }
            Level level = LevelScene.Load();
            // The private completion clip is read by reflection so SoundPlayed can recognise it,
            // and its length is set to 1 s.
            doneSound = (AudioClip)typeof(MissionManager).GetField("missionCompleteSound", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MissionManager.Instance);
            doneSound.length = 1f;
            EngineLoop.Frame();
            // A fresh start shows the missions screen, and it is closed so that later acts reach
            // the HUD.
            if (LevelScene.Screen<MissionScreen>().IsShowed) Do("click MissionScreen.BackButtonClick");
            return level;
        }

        static MissionData Data(string tag, MissionState state) { return new MissionData { tag = tag, state = state }; }
        string Profile { get { return Path.Combine(DataPath, "MainProfile.json"); } }
        /// <summary>
        /// First throws when the saved profile holds no mission with that tag.
        /// </summary>
        protected MissionData Saved(string tag) { return JsonUtility.FromJson<GameData>(File.ReadAllText(Profile)).missionData.missions.First(m => m.tag == tag); }
        protected static MissionState State(string tag) { return MissionManager.Instance.AllMissions.First(m => m.Info.tag == tag).CurrentState; }
        protected static Collider Body { get { return LevelScene.Player.GetComponent<CapsuleCollider>(); } }
        protected static Transform Helper(string path) { return GameObject.Find("Missions").transform.Find(path); }
        protected static string Text(Component screen, string path) { return screen.transform.Find(path).GetComponent<Text>().text; }
        /// <summary>
        /// The item prefab is loaded from "Items/&lt;name&gt;", and the bag counts that Item.
        /// </summary>
        protected static int InBag(string item) { return LevelScene.Player.Inventory.Bag.GetItemsCount(Resources.Load<GameObject>("Items/" + item).GetComponent<Item>()); }

        /// <summary>Runs a user's act and fails on what the command layer only prints (an exception, nothing to act on).</summary>
        protected static void Do(string line)
        {
            // The check is multiline: any output line beginning with "Error: ", "No active" or "No
            // handler" fails the act.
            Assert.DoesNotMatch(@"(?m)^(Error: |No active|No handler)", Run(line));
        }

        /// <summary>The player walks into a trigger and presses the first interaction button it offers.</summary>
        protected static void Interact(Component trigger)
        {
            EngineLoop.BeginTrigger(trigger.GetComponent<Collider>(), Body);
            // One frame after entering the trigger lets the HUD offer its interaction button
            // before it is pressed.
            EngineLoop.Frame();
            Do("press InteractionButton1");
        }

        AudioClip doneSound;

        bool SoundPlayed()
        {
            // SoundManager's private static "sounds" dictionary is read, and the sound counts as
            // played when any Audio holds the completion clip and is playing.
            var sounds = (IDictionary)typeof(SoundManager).GetField("sounds", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return sounds.Values.Cast<Audio>().Any(a => a.clip == doneSound && a.playing);
        }

        /// <summary>The mission is finished and saved, its sound played, its rewards are in the bag and the next mission runs.</summary>
        protected void AssertFinished(string tag, string next, string reward, int inBag)
        {
            // Three frames let the finish run through before the checks. The game must not be left
            // paused by a screen the finish opened.
            EngineLoop.RunFrames(3);
            Assert.False(GUIController.Instance.IsGamePaused);
            Assert.Equal(MissionState.Finished, State(tag));
            Assert.Equal(MissionState.Finished, Saved(tag).state);
            Assert.True(SoundPlayed());
            Assert.Equal(inBag, InBag(reward));
            // next is null for a mission with no follow-up.
            if (next != null) Assert.Equal(MissionState.Actived, State(next));
            Assert.Empty(EngineLoop.Errors);
        }
    }

    /// <summary>Missions in Level1: givers, each mission type's goal, the story line and the missions screen.</summary>
    public class MissionTests : LevelTest
    {
        [Fact]
        public void GiverOffersItsMissionAndTakingItStartsAndSavesIt()
        {
            // The giver at (-10, -10) offers sideMission1 or sideMission3. While the giver holds
            // an offer, AssignMission returns false for that mission.
            Play();
            MissionGiver giver = LevelScene.Find<MissionGiver>("MissionGiver");
            MissionGiverZone zone = giver.transform.Find("GiverZone").GetComponent<MissionGiverZone>();
            MissionInfo offered = zone.CurrentMissionInfo;
            Assert.Contains(offered.tag, new[] { "sideMission1", "sideMission3" });
            Assert.False(MissionManager.Instance.AssignMission(offered.tag));

            EngineLoop.BeginTrigger(zone.GetComponent<Collider>(), Body);
            EngineLoop.Frame();
            Assert.Equal("Talk", Text(LevelScene.Screen<PlayerScreen>(), "Interactions/InteractionButton1/Interaction"));
            Do("press InteractionButton1");
            QuestGiverScreen screen = LevelScene.Screen<QuestGiverScreen>();
            Assert.True(screen.IsShowed);
            EngineLoop.Frame();
            Assert.Equal(offered.tag == "sideMission1" ? "Water for the camp" : "Abandoned car", Text(screen, "MissionName"));
            Assert.StartsWith(offered.tag == "sideMission1" ? "Bring two bottles" : "Search the boot", Text(screen, "MissionDescription"));
            // Reward icons appear in the config's order, each labelled "x" plus its count.
            Assert.Equal(offered.rewardItems.Select(r => "x" + r.count), screen.transform.Find("Rewards").GetComponentsInChildren<GUIRewardIcon>().Select(i => Text(i, "Count")));

            Do("click QuestGiverScreen.ActivateMission");
            Assert.False(screen.IsShowed);
            Assert.Equal(MissionState.Actived, State(offered.tag));
            Assert.Equal(MissionState.Actived, Saved(offered.tag).state);
            // Once the mission is taken, the giver's offer zone hides.
            Assert.False(zone.gameObject.activeSelf);

            // The water is brought to this NPC: its hand-over stays past the interval, and the
            // next offer waits for the quest's end.
            EngineLoop.RunSeconds(61);
            Assert.Equal(offered.tag == "sideMission1", giver.transform.Find("AcceptZone").gameObject.activeSelf);
            Assert.Equal(offered.tag != "sideMission1", zone.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void GiverNpcWithdrawsItsNextOfferWhileItChasesAndMakesItBackOnPatrol()
        {
            Play();
            // The NPC holds sideMission3 and then sideMission2, so it offers sideMission3 first.
            MissionGiver npc = GiverNpc("sideMission3", "sideMission2");
            MissionGiverZone zone = npc.transform.Find("MissionGiver/GiverZone").GetComponent<MissionGiverZone>();
            Interact(zone);
            Do("click QuestGiverScreen.ActivateMission");
            Assert.Equal(MissionState.Actived, State("sideMission3"));
            // The player leaves the offer zone before the NPC sights them.
            EngineLoop.EndTrigger(zone.GetComponent<Collider>(), Body);

            // It sees the player within the minute after which it would offer its next mission.
            Collider sight = npc.transform.Find("SightZone").GetComponent<Collider>();
            EngineLoop.BeginTrigger(sight, Body);
            EngineLoop.RunSeconds(61);
            // While the NPC chases, its offer zone stays hidden even past the one-minute wait.
            // Once the player leaves its sight, it goes back to patrol and offers sideMission2.
            Assert.True(npc.GetComponent<EnemyChase>().enabled);
            Assert.False(zone.gameObject.activeSelf);
            EngineLoop.EndTrigger(sight, Body);
            EngineLoop.RunFrames(3);
            Assert.True(npc.GetComponent<EnemyPatrol>().enabled);
            Assert.Equal("sideMission2", zone.CurrentMissionInfo.tag);
            Assert.True(zone.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void GiverNpcRammedOffersAgainOnceItPatrols()
        {
            Play();
            MissionGiver npc = GiverNpc("sideMission3");
            MissionGiverZone zone = npc.transform.Find("MissionGiver/GiverZone").GetComponent<MissionGiverZone>();
            CarTests.GetIn();
            Input.SetAxis("Vertical", 1f);
            // Full throttle runs until the car reaches speed 20 or 3 s pass, and then the throttle
            // is released so the ram happens at about that speed.
            Tests.Play.RunUntil(() => LevelScene.Car.GetComponent<RCC_CarControllerV3>().speed >= 20f, 3f);
            Input.SetAxis("Vertical", 0f);
            CarTests.Ram(npc);
            // The rammed NPC's movement stops, and 3 s later it moves again and offers
            // sideMission3 once more.
            Assert.False(npc.GetComponent<EnemyMoveControl>().enabled);
            EngineLoop.RunSeconds(3);
            Assert.True(npc.GetComponent<EnemyMoveControl>().enabled);
            Assert.True(zone.gameObject.activeSelf);
            Assert.Equal("sideMission3", zone.CurrentMissionInfo.tag);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void MissionCheatTurnedOffFreesTheOfferTheCheatGiverStillHeld()
        {
            // The debug flag makes the cheat panel available.
            Debug.isDebugBuild = true;
            Play();
            Do("click PlayerScreen.CheatPanelOpen");
            Do("click CheatScreen.ShowMissionCheatPanel");
            Do("press MissionCheatToggle");
            // The cheat list's sideMission3 entry is clicked while the mission cheat is on.
            // AssignMission succeeding at the end shows that no giver still holds that mission.
            GUICheatMission element = LevelScene.Screen<CheatScreen>().GetComponentsInChildren<GUICheatMission>().Single(e => e.MissionInfo.tag == "sideMission3");
            element.Toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            EngineLoop.Frame();
            // Turning the cheat off gives every giver a mission again, the cheat giver too, which then lets its own go.
            Do("press MissionCheatToggle");
            EngineLoop.Frame();
            Assert.True(MissionManager.Instance.AssignMission("sideMission3"));
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>An enemy beside the player made a mission giver with the given missions, as a level composes a giver NPC.</summary>
        static MissionGiver GiverNpc(params string[] missions)
        {
            // The holder starts inactive, so the copies' components do not wake up until the
            // fields below are set. They start already wired when the holder is activated.
            var holder = new GameObject("Npc");
            holder.SetActive(false);
            GameObject npc = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemy"), holder.transform);
            npc.transform.position = LevelScene.Player.transform.position + new Vector3(0, 0, 3);
            Transform parts = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MissionGiver"), npc.transform).transform;
            parts.name = "MissionGiver";
            // The prefab's own MissionGiver is disabled, so only the one on the NPC runs, using
            // the prefab's zones and label.
            parts.GetComponent<MissionGiver>().enabled = false;
            MissionGiver giver = npc.AddComponent<MissionGiver>();
            foreach (var (field, value) in new (string, object)[] { ("interactionZone", parts.Find("GiverZone").GetComponent<MissionGiverZone>()),
                ("acceptZone", parts.Find("AcceptZone").GetComponent<MissionAcceptZone>()), ("npcLabelPrefab", Resources.Load<GameObject>("Prefabs/NpcLabel")),
                ("npcLabelTransform", parts.Find("Label")), ("giveMissionIntervalMin", 1f) })
                Boot.Set(giver, field, value);
            // Missions are loaded from "Configs/Missions/<tag>", and the array order is the offer
            // order.
            giver.CurMissions = missions.Select(m => Resources.Load<MissionInfo>("Configs/Missions/" + m)).ToArray();
            holder.SetActive(true);
            EngineLoop.RunFrames(2);
            return giver;
        }

        [Fact]
        public void ReachCountsTheCarOnlyWithThePlayerInIt()
        {
            Play();
            Collider goal = Helper("StoryMissions/storyMission1").GetComponent<Collider>(), car = LevelScene.Car.GetComponent<BoxCollider>();
            // An empty car entering the goal leaves storyMission1 running, because the car counts
            // only with the player in it.
            EngineLoop.BeginTrigger(goal, car);
            EngineLoop.Frame();
            Assert.Equal(MissionState.Actived, State("storyMission1"));
            EngineLoop.EndTrigger(goal, car);

            Interact(LevelScene.Car);
            Assert.True(LevelScene.Car.PlayerInCar);
            int water = InBag("WaterBottle");
            EngineLoop.BeginTrigger(goal, car);
            // Reaching the goal by car finishes the mission, rewards 2 water bottles and starts
            // storyMission2.
            AssertFinished("storyMission1", "storyMission2", "WaterBottle", water + 2);
        }

        [Theory]
        [InlineData("storyMission2", 1, 2)]
        [InlineData("sideMission3", 7, 3)]
        public void SearchContainerFinishesWhenItsContainerIsLeftEmpty(string tag, int storyDone, int count)
        {
            // storyMission2 needs one finished story mission and searches the crate under its
            // mission object. sideMission3, with seven finished, searches the car's carrier.
            Play(storyDone, tag);
            EngineLoop.Frame();
            ItemContainer box = tag == "storyMission2" ? Helper("StoryMissions/storyMission2/Box").GetComponent<ItemContainer>() : LevelScene.Car.Carrier;
            Assert.False(box.IsEmpty());
            // Opening the container and closing it unsearched leaves the mission running.
            Interact(box);
            Do("click ItemsScreen.BackButtonClick");
            Assert.Equal(MissionState.Actived, State(tag));

            EngineLoop.Frame();
            // The trigger is still entered, so the interaction button is still offered and the
            // container can be reopened.
            Do("press InteractionButton1");
            Do("click ItemsScreen.TakeAll");
            Assert.True(box.IsEmpty());
            int apples = InBag("CannedApple");
            Do("click ItemsScreen.BackButtonClick");
            // Progress is saved as 1 once the container is empty and the screen is closed.
            Assert.Equal(1f, Saved(tag).progress);
            AssertFinished(tag, tag == "storyMission2" ? "storyMission3" : null, "CannedApple", apples + count);
        }

        [Fact]
        public void ReachOnFootWithAFullBagFinishesButLosesTheRewards()
        {
            Play();
            ItemContainer bag = LevelScene.Player.Inventory.Bag;
            // Twelve axes fill the bag, which CheckForAdd confirms for a water bottle. The mission
            // still finishes, but the water count stays unchanged, so the reward is lost.
            for (int i = 0; i < 12; i++) bag.AddDefaultItem("Equipment.Axe", 1);
            Assert.False(bag.CheckForAdd(Resources.Load<GameObject>("Items/WaterBottle").GetComponent<Item>()));
            int water = InBag("WaterBottle");
            EngineLoop.BeginTrigger(Helper("StoryMissions/storyMission1").GetComponent<Collider>(), Body);
            AssertFinished("storyMission1", "storyMission2", "WaterBottle", water);
        }

        [Fact]
        public void SleepFinishesOnceThePlayerHasSlept()
        {
            Play(2);
            Assert.Equal(MissionState.Actived, State("storyMission3"));
            // Only the player's ZoneDetector entering the HomeZone brings up the sleep button.
            EngineLoop.BeginTrigger(LevelScene.Find<BoxCollider>("HomeZone"), LevelScene.Player.transform.Find("ZoneDetector").GetComponent<Collider>());
            EngineLoop.RunFrames(2);
            Assert.True(LevelScene.Screen<PlayerScreen>().transform.Find("SleepButton").gameObject.activeSelf);
            int tuna = InBag("CannedTuna");
            Do("click PlayerScreen.OnSleepClick");
            // The mission is still running at 1.5 s after sleeping and is finished by 2.5 s.
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(MissionState.Actived, State("storyMission3"));
            EngineLoop.RunSeconds(1);
            AssertFinished("storyMission3", "storyMission4", "CannedTuna", tuna + 5);
        }

        [Fact]
        public void KillEnemiesFinishesWhenItsEnemiesDie()
        {
            Play(3);
            EnemyControl enemy = Helper("StoryMissions/storyMission4").GetComponentInChildren<EnemyControl>();
            Assert.True(enemy.gameObject.activeInHierarchy);
            int jackets = InBag("Jacket");
            // Damage of 1000 kills the mission's enemy, which saves progress 1 at once.
            enemy.ReceiveDamage(1000);
            Assert.Equal(1f, Saved("storyMission4").progress);
            AssertFinished("storyMission4", "storyMission5", "Jacket", jackets + 1);
        }

        [Fact]
        public void FindItemFinishesWhenTheItemReachesTheBag()
        {
            Play(4);
            int tuna = InBag("CannedTuna");
            Interact(LevelScene.Find<ItemContainer>("MoonshineBox"));
            Do("click ItemsScreen.TakeAll");
            // Taking the moonshine does not finish the mission while the items screen is open;
            // closing it does, with the bottle in the bag.
            Assert.Equal(MissionState.Actived, State("storyMission5"));
            Do("click ItemsScreen.BackButtonClick");
            Assert.Equal(1, InBag("OldMoonshine"));
            AssertFinished("storyMission5", "storyMission6", "CannedTuna", tuna + 10);
        }

        [Fact]
        public void EquipCarFinishesWhenTheGarageIsLeftWithTheNeededParts()
        {
            Play(5);
            CarModSystem mods = LevelScene.Car.CarModSystem;
            ItemContainer bag = LevelScene.Player.Inventory.Bag;
            Garage garage = LevelScene.Level.Garage;
            // The car must be inside the garage trigger for the garage to be usable. The gearbox
            // is then taken off into the bag.
            EngineLoop.BeginTrigger(garage.GetComponent<Collider>(), LevelScene.Car.GetComponent<BoxCollider>());
            EngineLoop.Frame();
            mods.TakeOff(mods.FoundItem(CarModType.Gearbox), bag);
            Interact(garage);
            Assert.True(LevelScene.Screen<GarageScreen>().IsShowed);
            Do("click GarageScreen.BackButtonClick");
            // Leaving the garage without the gearbox keeps storyMission6 running.
            Assert.Equal(MissionState.Actived, State("storyMission6"));

            // The first car mod found in the bag is fitted back, and leaving the garage again
            // finishes the mission.
            mods.Equip((CarModItem)bag.GetSockets().First(x => x.CurrentItem is CarModItem).CurrentItem, bag);
            int cans = InBag("GasCan");
            EngineLoop.Frame();
            Do("press InteractionButton1");
            Do("click GarageScreen.BackButtonClick");
            AssertFinished("storyMission6", "storyMission7", "GasCan", cans + 2);
        }

        [Fact]
        public void KillAndRobFinishesWhenTheDeadEnemyIsEmptied()
        {
            Play(6);
            EnemyControl enemy = Helper("StoryMissions/storyMission7").GetComponentInChildren<EnemyControl>();
            enemy.ReceiveDamage(1000);
            EngineLoop.Frame();
            // Killing the enemy alone does not finish the mission; its loot must be emptied and
            // the screen closed.
            Assert.Equal(MissionState.Actived, State("storyMission7"));
            Interact(enemy.transform.Find("Loot"));
            Do("click ItemsScreen.TakeAll");
            int tuna = InBag("CannedTuna");
            Do("click ItemsScreen.BackButtonClick");
            AssertFinished("storyMission7", null, "CannedTuna", tuna + 15);
            // After storyMission7 every story mission is finished.
            Assert.DoesNotContain(MissionManager.Instance.AllMissions, m => m.IsStory && m.CurrentState != MissionState.Finished);
        }

        [Fact]
        public void BringFinishesOnlyWithEnoughItemsInTheBag()
        {
            // With sideMission1 taken, the giver's AcceptZone is active from the start.
            Play(7, "sideMission1");
            Transform accept = LevelScene.Find<Transform>("MissionGiver").Find("AcceptZone");
            Assert.True(accept.gameObject.activeSelf);
            ItemContainer bag = LevelScene.Player.Inventory.Bag;
            // The bag is brought to exactly one water bottle.
            bag.AddDefaultItem("Consumed.WaterBottle", 1 - InBag("WaterBottle"));
            Interact(accept);
            Assert.Equal("Hand over", Text(LevelScene.Screen<PlayerScreen>(), "Interactions/InteractionButton1/Interaction"));
            // One bottle is not enough to hand over, so the mission stays running and the bottle
            // stays in the bag.
            Assert.Equal(MissionState.Actived, State("sideMission1"));
            Assert.Equal(1, InBag("WaterBottle"));

            bag.AddDefaultItem("Consumed.WaterBottle", 1);
            int tuna = InBag("CannedTuna");
            Do("press InteractionButton1");
            // Two bottles are handed over and the reward adds one back, leaving 1, alongside 10
            // cans of tuna.
            AssertFinished("sideMission1", "sideMission2", "WaterBottle", 1);
            Assert.Equal(tuna + 10, InBag("CannedTuna"));
            Assert.False(accept.gameObject.activeSelf);
            Transform offer = accept.parent.Find("GiverZone");
            // The next offer comes back between 59 and 61 s after the hand-over, and it is a
            // mission other than sideMission1.
            EngineLoop.RunSeconds(59);
            Assert.False(offer.gameObject.activeSelf);
            EngineLoop.RunSeconds(2);
            Assert.True(offer.gameObject.activeSelf);
            Assert.NotEqual("sideMission1", offer.GetComponent<MissionGiverZone>().CurrentMissionInfo.tag);
        }

        [Fact]
        public void StoryStartsAtTheFirstUnfinishedMissionWithItsReminderAndShowsWhatItUnlocks()
        {
            // With no profile, storyMission1 is running, storyMission2 is disabled and the
            // missions screen shows.
            LevelScene.Load();
            EngineLoop.Frame();
            Assert.Equal(MissionState.Actived, State("storyMission1"));
            Assert.Equal(MissionState.Disabled, State("storyMission2"));
            Assert.True(LevelScene.Screen<MissionScreen>().IsShowed);
            // The hut door's CheckForCompleteMission keeps the door inactive until storyMission1
            // is finished.
            var hut = Boot.Add<CheckForCompleteMission>("HutDoor", null, ("needCompletedMission", Resources.Load<MissionInfo>("Configs/Missions/storyMission1")));
            EngineLoop.Frame();
            Assert.False(hut.gameObject.activeSelf);

            Do("click MissionScreen.BackButtonClick");
            // Five seconds after the screen closes, the running mission's reminder remark shows.
            EngineLoop.RunSeconds(5);
            Assert.Equal("I should get to the old hut.", Remark());

            EngineLoop.BeginTrigger(Helper("StoryMissions/storyMission1").GetComponent<Collider>(), Body);
            EngineLoop.RunFrames(3);
            // Reaching the goal activates the door and starts storyMission2, whose own reminder
            // follows 5 s later.
            Assert.True(hut.gameObject.activeSelf);
            Assert.Equal(MissionState.Actived, State("storyMission2"));
            EngineLoop.RunSeconds(5);
            Assert.Equal("There must be something useful in that crate.", Remark());
            Assert.Empty(EngineLoop.Errors);
        }

        static string Remark() { return Text(LevelScene.Screen<OverlayScreen>(), "RemarksPanel/Remark"); }

        [Fact]
        public void MissionScreenListsMissionsByTabWithTargetsAndRewards()
        {
            // Story missions 1 to 4 are finished, so storyMission5 and the taken sideMission1 are
            // the running missions.
            Play(4, "sideMission1");
            Do("click PlayerScreen.OpenMissions");
            MissionScreen screen = LevelScene.Screen<MissionScreen>();
            Assert.True(screen.IsShowed);
            EngineLoop.Frame();
            Assert.Equal(new[] { "Grandpa's moonshine" }, Listed(screen));
            Assert.Equal("Find the bottle of grandpa's old moonshine.", Text(screen, "Description"));
            Assert.Equal("Find", Text(screen, "Target/TargetText"));
            Assert.Equal("x1", Text(screen, "Target/TargetIcon/Count"));
            Assert.Equal(new[] { "x10" }, Counts(screen));

            // The other tab lists sideMission1 with its Bring target and two reward counts.
            Do("click MissionScreen.OtherClick True");
            EngineLoop.Frame();
            Assert.Equal(new[] { "Water for the camp" }, Listed(screen));
            Assert.Equal("Bring", Text(screen, "Target/TargetText"));
            Assert.Equal(new[] { "x10", "x1" }, Counts(screen));

            // The completed tab lists the finished story missions in their story order.
            Do("click MissionScreen.CompletedClick True");
            EngineLoop.Frame();
            Assert.Equal(new[] { "The old hut", "Supplies", "Rest", "Intruders" }, Listed(screen));
            // The J key closes the missions screen.
            Do("key J");
            Assert.False(screen.IsShowed);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Names are read in child order, which is the order the screen lists them in.
        /// </summary>
        static string[] Listed(MissionScreen screen) { return screen.transform.Find("Missions").GetComponentsInChildren<GUIMissionButton>().Select(b => Text(b, "MissionName")).ToArray(); }
        static string[] Counts(MissionScreen screen) { return screen.transform.Find("Rewards/Icons").GetComponentsInChildren<GUIRewardIcon>().Select(i => Text(i, "Count")).ToArray(); }
    }
}
