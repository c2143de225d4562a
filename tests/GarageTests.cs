/*
 * Drives Level1's garage through the engine that GameTest resets for each test, using simulated
 * trigger overlaps, typed host commands and UI drags. The shared Load fetches the garage, car and
 * player colliders after one simulated second, and WalkIn then starts the player's overlaps with
 * the garage and the car. The first test checks that "Garage" is offered only when the car's
 * collider is inside the garage. The second checks that a PlayerCar added by a sceneLoaded handler
 * is moved to the garage's CarSpawn on teleport to base. The third checks that fitting and
 * removing the engine changes power and torque, is saved when the screen closes, and decides
 * storyMission6.
 */
using System.IO;
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The garage in Level1: its interaction and the GarageScreen where car parts are fitted.</summary>
    public class GarageTests : GameTest
    {
        /// <summary>
        /// Set only by Load, so a test that skips Load leaves all three null.
        /// </summary>
        Collider garage, car, player;

        /// <summary>
        /// The colliders are read only after the last screen is shown and one simulated second has
        /// run; each is the collider these tests later pass to BeginTrigger.
        /// </summary>
        void Load()
        {
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            EngineLoop.RunSeconds(1);
            garage = LevelScene.Level.Garage.GetComponent<Collider>();
            car = LevelScene.Car.GetComponent<Collider>();
            player = LevelScene.Player.GetComponent<Collider>();
        }

        /// <summary>The player walks into the garage, beside the car.</summary>
        void WalkIn()
        {
            // Both overlaps begin before a single Frame, so the next frame sees the player inside
            // the garage and beside the car at the same time.
            EngineLoop.BeginTrigger(garage, player);
            EngineLoop.BeginTrigger(car, player);
            EngineLoop.Frame();
        }

        [Fact]
        public void TheGarageIsOfferedOnlyWhileTheCarIsInIt()
        {
            Load();
            WalkIn();
            Assert.Equal(new[] { "Get in", "Evacuate" }, CarTests.Offered());

            // The player's overlaps end before the car's overlap with the garage begins; WalkIn
            // then re-enters, and "Evacuate" gives way to "Garage", which is listed before "Get
            // in".
            EngineLoop.EndTrigger(garage, player);
            EngineLoop.EndTrigger(car, player);
            EngineLoop.BeginTrigger(garage, car);
            WalkIn();
            Assert.Equal(new[] { "Garage", "Get in" }, CarTests.Offered());
            CarTests.NoErrors();
        }

        [Fact]
        public void ACarTheSceneHoldsIsTheGaragesCarAndIsBroughtBackToIt()
        {
            // The handler is added before the scene loads, so the prefab copy exists in the loaded
            // scene under the exact name that GameObject.Find searches for.
            SceneManager.sceneLoaded += (scene, mode) => Object.Instantiate(Resources.Load<GameObject>("Prefabs/PlayerCar")).name = "PlayerCar";
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            Transform placed = GameObject.Find("PlayerCar").transform;
            // The car is moved off its spawn point first, so matching CarSpawn afterwards can only
            // come from the teleport.
            placed.position = new Vector3(60, 0, 60);
            Commands.Run("click PlayerScreen.OpenMap");
            Commands.Run("click LocalMapScreen.TeleportToBase");
            Assert.Equal(LevelScene.Level.Garage.transform.Find("CarSpawn").position, placed.position);
        }

        /// <summary>
        /// Reads the profile written into this test's DataPath and returns the item type of every
        /// car socket in order.
        /// </summary>
        string[] SavedParts()
        {
            GameData saved = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(DataPath, "MainProfile.json")));
            return saved.playerCarData.modSystem.carModItemsData.sockets.Select(s => s.item.itemType).ToArray();
        }

        [Fact]
        public void PartsAreFittedAndRemovedByDragAndClosingSavesTheCarAndChecksTheEquipMission()
        {
            Load();
            MissionManager.Instance.ActivateMission("storyMission6");
            Mission equipCar = MissionManager.Instance.AllMissions.First(m => m.Info.tag == "storyMission6");
            LevelScene.Player.Inventory.Bag.AddDefaultItem("Consumed.CannedTuna", 1);
            PlayerCarControl playerCar = LevelScene.Car;
            EngineLoop.BeginTrigger(garage, car);
            WalkIn();
            CarTests.Interact("Garage");
            GarageScreen screen = LevelScene.Screen<GarageScreen>();
            Text power = screen.transform.Find("CarParams/CarPower").GetComponent<Text>();
            GameObject bag = screen.transform.Find("Bag").gameObject, mods = screen.transform.Find("CarMods").gameObject;
            // Power is 70 with the engine fitted; removing it gives 60 and an engine torque of 300
            // + 60 × 10 = 900, with the slot's durability shown as "-".
            Assert.Equal("70", power.text);

            CarTests.Drag(screen.transform.Find("CarMods/EngineSlot").gameObject, bag);
            Assert.Null(playerCar.CarModSystem.FoundItem(CarModType.Engine));
            Assert.Equal("60", power.text);
            Assert.Equal(300f + 60f * 10f, playerCar.GetComponent<RCC_CarControllerV3>().engineTorque);
            Assert.Equal("-", screen.transform.Find("CarMods/EngineSlot/EngineDurability").GetComponent<Text>().text);
            GUIItemContainer bagView = bag.GetComponent<GUIItemContainer>();
            GUIInventorySocket tuna = bagView.Items.First(s => s.CurrentItem is ConsumedItem);
            // Tuna dropped on the car mods panel stays in the bag and leaves power unchanged, so
            // only car parts are accepted.
            CarTests.Drag(tuna.ItemIcon.gameObject, mods);
            Assert.Equal("Consumed.CannedTuna", tuna.CurrentItem.Name);
            Assert.Equal("60", power.text);

            // Closing writes the car to disk without the engine; storyMission6 stays Actived while
            // the engine is missing.
            Commands.Run("click GarageScreen.BackButtonClick");
            Assert.DoesNotContain("CarMods.Engine", SavedParts());
            Assert.Equal(MissionState.Actived, equipCar.CurrentState);

            // Half a second passes before the garage is reopened and the engine is dragged back
            // from the bag.
            Commands.Run("wait 0.5");
            CarTests.Interact("Garage");
            CarTests.Drag(bagView.Items.First(s => s.CurrentItem is CarModItem).ItemIcon.gameObject, mods);
            Assert.NotNull(playerCar.CarModSystem.FoundItem(CarModType.Engine));
            Assert.Equal("70", power.text);
            Commands.Run("click GarageScreen.BackButtonClick");
            Assert.Contains("CarMods.Engine", SavedParts());
            Assert.Equal(MissionState.Finished, equipCar.CurrentState);
            // Once storyMission6 is Finished, the bag is expected to hold exactly two
            // Consumed.GasCan.
            Assert.Equal(2, LevelScene.Player.Inventory.Bag.GetItemsCount(DataManager.Instance.FoundItemByNameWithCast("Consumed.GasCan")));
            CarTests.NoErrors();
        }
    }
}
