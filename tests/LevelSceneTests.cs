/*
 * Both tests load Level1 through LevelScene.Load, with no profile written, and then inspect what
 * loading built. The first checks that the player appears at the first spawn zone with a car, and
 * that after a few seconds the HUD's health bar and label mirror the player's health parameter.
 * The second checks that every item prefab in the items config can be found by name through
 * DataManager. It also checks that the player's bag, equipment and the car's mod system come with
 * sockets.
 */
using System;
using System.Linq;
using OffroadSurvival;
using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelSceneTests : GameTest
    {
        [Fact]
        public void Level1LoadsSpawnsThePlayerAndShowsTheHud()
        {
            Level level = LevelScene.Load();
            Assert.NotNull(level);
            Assert.Equal(LevelIds.Level1, level.LevelId);
            Assert.NotNull(level.Player);
            // (5, 0, -15) is SpawnZoneFirst's position, used because this game starts without a
            // saved profile.
            Assert.Equal(new Vector3(5, 0, -15), level.Player.transform.position);
            Assert.NotNull(LevelScene.Car);

            // The HUD is checked only after three seconds of game time, so it has time to show and
            // fill its bars.
            EngineLoop.RunSeconds(3);
            PlayerScreen hud = LevelScene.Screen<PlayerScreen>();
            Assert.True(hud.IsShowed);
            Parameter health = level.Player.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            Assert.Equal(health.Current, hud.transform.Find("Bars/HealthBar").GetComponent<Slider>().value);
            Assert.Equal("100/100", hud.transform.Find("Bars/HealthBar/Health").GetComponent<Text>().text);
            Assert.Empty(EngineLoop.Errors);
        }
    
        [Fact]
        public void EveryConfiguredItemIsRegisteredAndThePlayerAndCarComeWired()
        {
            Level level = LevelScene.Load();
            AllItemsConfig items = Resources.Load<AllItemsConfig>("Configs/AllItemsConfig");
            // Item prefabs are gathered from every category list, plus the unique prefabs, and
            // each one must come back as the very same object when looked up by its Item name.
            var prefabs = items.consumedItems.items.Concat(items.equipmentItems.capItems).Concat(items.equipmentItems.bodywearItems)
                .Concat(items.equipmentItems.foodwearItems).Concat(items.equipmentItems.weaponItems).Concat(items.carModItems.items)
                .Select(i => i.itemPrefab).Concat(items.uniqueItemPrefabs);
            foreach (GameObject prefab in prefabs)
                Assert.Same(prefab, DataManager.Instance.FoundItemByName(prefab.GetComponent<Item>().Name));

            PlayerControl player = level.Player;
            Assert.NotNull(player.GetComponent<ParametersSystem>().FindParam(ParameterType.Defense));
            Assert.NotEmpty(player.Inventory.Bag.GetSockets());
            // The number of distinct socket types must equal the enum's member count. So, with
            // socket types drawn from the enum, each EquipmentType and each CarModType has at
            // least one socket.
            Assert.Equal(Enum.GetValues(typeof(EquipmentType)).Length, player.Inventory.Equipment.Sockets.Select(s => s.equipmentType).Distinct().Count());
            Assert.Equal(Enum.GetValues(typeof(CarModType)).Length, LevelScene.Car.CarModSystem.Sockets.Select(s => s.carModType).Distinct().Count());
        }
    }
}
