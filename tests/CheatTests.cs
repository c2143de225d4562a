/*
 * Drives a level's cheat screen through the test host's click commands and checks what each cheat
 * does to the player, the car, the remarks and the mission givers. OpenCheats raises the
 * debug-build flag before Play, so the player screen shows its cheat button, then opens the panel
 * and returns it; every test except the release-build one starts there. Each test issues commands
 * through Do, reads game components through LevelScene and advances simulated time through
 * EngineLoop. Most tests end by asserting that no engine errors were logged.
 */
using System.Linq;
using OffroadSurvival;
using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>CheatScreen in a development build: player, car, remark and mission cheats.</summary>
    public class CheatTests : LevelTest
    {
        /// <summary>
        /// Debug.isDebugBuild is set before Play, and the cheat button is then expected to be
        /// active. ReleaseBuildHidesTheCheatButton skips this step and expects the button hidden.
        /// </summary>
        CheatScreen OpenCheats()
        {
            Debug.isDebugBuild = true;
            Play();
            Assert.True(LevelScene.Screen<PlayerScreen>().transform.Find("CheatButton").gameObject.activeSelf);
            Do("click PlayerScreen.CheatPanelOpen");
            Assert.True(LevelScene.Screen<CheatScreen>().IsShowed);
            return LevelScene.Screen<CheatScreen>();
        }

        [Fact]
        public void ReleaseBuildHidesTheCheatButton()
        {
            // No debug flag is set here, unlike in OpenCheats, so the cheat button must come up
            // inactive.
            Play();
            Assert.False(LevelScene.Screen<PlayerScreen>().transform.Find("CheatButton").gameObject.activeSelf);
        }

        [Fact]
        public void PlayerCheatsKeepHimAliveAndWarmHealHimAndMoveHim()
        {
            OpenCheats();
            // These toggle commands take a bool argument, and True switches immortality and
            // no-freeze on. BackButton closes the screen before simulated time runs.
            Do("click CheatScreen.OnImmortalClick True");
            Do("click CheatScreen.OnDontFreezeClick True");
            Do("click CheatScreen.BackButton");
            PlayerControl player = LevelScene.Player;
            var parameters = player.GetComponent<ParametersSystem>();
            Parameter health = parameters.FindParam(ParameterType.HealthLevel), warmth = parameters.FindParam(ParameterType.Temperature);
            // The temperature is read once here. With no-freeze on, it must be unchanged after 5
            // seconds of play.
            float warm = warmth.Current;
            // The player takes 40 damage while immortal. Only the end value is checked: after 5
            // seconds, health must equal Max.
            player.ReceiveDamage(40);
            EngineLoop.RunSeconds(5);
            Assert.Equal(health.Max, health.Current);
            Assert.Equal(warm, warmth.Current);

            // The panel is reopened to switch immortality off. The same 40 damage then sticks, so
            // with a Max of 100 health would read 60.
            Do("click PlayerScreen.CheatPanelOpen");
            Do("click CheatScreen.OnImmortalClick False");
            player.ReceiveDamage(40);
            Assert.Equal(health.Max - 40, health.Current);
            // FullLife restores Max at once, without any time running.
            Do("click CheatScreen.FullLife");
            Assert.Equal(health.Max, health.Current);

            // TeleportTo takes a place name. The car lands 2 units along x from the player:
            // (-23,0,5) against (-25,0,5).
            Do("click CheatScreen.TeleportTo TradersCamp");
            Assert.Equal(new Vector3(-25, 0, 5), player.transform.position);
            Assert.Equal(new Vector3(-23, 0, 5), LevelScene.Car.transform.position);
            // The player goes to the level's MainBaseSpawn, and the car to the CarSpawn child of
            // Garage.
            Do("click CheatScreen.TeleportToBase");
            Assert.Equal(LevelScene.Level.MainBaseSpawn.transform.position, player.transform.position);
            Assert.Equal(LevelScene.Level.Garage.transform.Find("CarSpawn").position, LevelScene.Car.transform.position);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void EquipCarFitsEveryConfiguredPartOnce()
        {
            OpenCheats();
            CarModSystem mods = LevelScene.Car.CarModSystem;
            // The engine is moved into the player's bag first, which leaves an empty socket for
            // EquipCar to fill.
            mods.TakeOff(mods.FoundItem(CarModType.Engine), LevelScene.Player.Inventory.Bag);
            Assert.Null(mods.FoundItem(CarModType.Engine));
            // EquipCar is clicked twice. The second click must not add anything: the sockets must
            // end up holding each configured mod type exactly once.
            Do("click CheatScreen.EquipCar");
            Do("click CheatScreen.EquipCar");
            // The expected set is every car mod item in AllItemsConfig, with each item's type read
            // from the CarModItem on its prefab.
            CarModType[] configured = Resources.Load<AllItemsConfig>("Configs/AllItemsConfig").carModItems.items.Select(i => i.itemPrefab.GetComponent<CarModItem>().ModType).ToArray();
            // Both sequences are sorted, so socket order does not matter, but a duplicated or
            // missing type fails. The virtual container must also hold exactly as many items as
            // are configured.
            Assert.Equal(configured.OrderBy(t => t), mods.Sockets.Select(s => s.CurrentItem.ModType).OrderBy(t => t));
            Assert.Equal(configured.Length, mods.VirtualEquipmentContainer.GetSockets().Count(s => s.CurrentItem != null));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void RemarkTogglesSilenceAndRestoreRemarks()
        {
            CheatScreen cheats = OpenCheats();
            Do("click CheatScreen.ShowRemarksCheatPanel");
            GUICheatRemark[] elements = cheats.GetComponentsInChildren<GUICheatRemark>();
            // There is one element per configured remark, in config order, and its Name text is
            // the remark type's name.
            Assert.Equal(Resources.Load<RemarksConfig>("Configs/RemarksConfig").remarks.Select(r => r.remarkType.ToString()), elements.Select(e => Text(e, "Name")));
            Assert.All(elements, e => Assert.True(e.Toggle.isOn));
            // SetAllRemarks False clears RemarkInfo.isOn on every element, and all toggles started
            // on.
            Do("click CheatScreen.SetAllRemarks False");
            Assert.All(elements, e => Assert.False(e.RemarkInfo.isOn));
            Do("click CheatScreen.BackButton");
            // With every remark off, no remarks panel appears during 6 seconds of play.
            EngineLoop.RunSeconds(6);
            Assert.False(RemarksShown());

            Do("click PlayerScreen.CheatPanelOpen");
            // Clicking the Story element's toggle directly, with an event built without an
            // EventSystem, turns that one remark back on.
            elements.First(e => e.RemarkInfo.remarkType == RemarkEvents.Story).Toggle.OnPointerClick(new PointerEventData(null));
            Do("click CheatScreen.BackButton");
            EngineLoop.RunSeconds(5);
            Assert.True(RemarksShown());
            // Within 5 seconds the overlay's remarks panel is active and shows this Story text.
            Assert.Equal("I should get to the old hut.", Text(LevelScene.Screen<OverlayScreen>(), "RemarksPanel/Remark"));
        }

        /// <summary>
        /// Reads only the panel's own active flag, not whether its parents are active.
        /// </summary>
        static bool RemarksShown() { return LevelScene.Screen<OverlayScreen>().transform.Find("RemarksPanel").gameObject.activeSelf; }

        [Fact]
        public void MissionCheatMovesTheOffersToTheCheatGiver()
        {
            CheatScreen cheats = OpenCheats();
            // Giver 0 is the normal giver and giver 1 is the one the cheat switches to. The
            // sideMission1 helper's MissionBring is checked for which giver it points at.
            MissionGiver giver = LevelScene.Level.MissionGivers[0], cheatGiver = LevelScene.Level.MissionGivers[1];
            MissionBring bring = Helper("OtherMissions/sideMission1").GetComponent<MissionBring>();
            Do("click CheatScreen.ShowMissionCheatPanel");
            // Turning the toggle on hides giver 0, shows giver 1, points the mission's QuestNPC at
            // giver 1, and lists sideMission1 and sideMission3 on the panel.
            Do("press MissionCheatToggle");
            Assert.False(giver.gameObject.activeSelf);
            Assert.True(cheatGiver.gameObject.activeSelf);
            Assert.Same(cheatGiver, bring.QuestNPC);
            GUICheatMission[] elements = cheats.GetComponentsInChildren<GUICheatMission>();
            Assert.Equal(new[] { "sideMission1", "sideMission3" }, elements.Select(e => Text(e, "Name")));

            // Picking the second entry and running one frame makes the cheat giver's zone offer
            // sideMission3.
            elements[1].Toggle.OnPointerClick(new PointerEventData(null));
            EngineLoop.Frame();
            MissionGiverZone zone = cheatGiver.transform.Find("GiverZone").GetComponent<MissionGiverZone>();
            Assert.Equal("sideMission3", zone.CurrentMissionInfo.tag);
            Do("click CheatScreen.BackButton");
            // Interacting with the zone and pressing ActivateMission moves sideMission3 to
            // Actived.
            Interact(zone);
            Do("click QuestGiverScreen.ActivateMission");
            Assert.Equal(MissionState.Actived, State("sideMission3"));

            Do("click PlayerScreen.CheatPanelOpen");
            // Turning the toggle off reverses every change and empties the panel's list. Giver 0
            // then offers sideMission1 again, while sideMission3 stays active.
            Do("press MissionCheatToggle");
            EngineLoop.Frame();
            Assert.True(giver.gameObject.activeSelf);
            Assert.False(cheatGiver.gameObject.activeSelf);
            Assert.Same(giver, bring.QuestNPC);
            Assert.Empty(cheats.GetComponentsInChildren<GUICheatMission>());
            Assert.Equal("sideMission1", giver.transform.Find("GiverZone").GetComponent<MissionGiverZone>().CurrentMissionInfo.tag);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
