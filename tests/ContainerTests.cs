/*
 * Tests moving items between the player's inventory and world containers through ItemsScreen.
 * Search puts the player's capsule into a container's trigger, checks that the first interaction
 * button reads "Search", presses it and expects the screen to open. Left and Right are the
 * screen's PlayerItems and ContainerItems lists. Helpers reached through GameTest or the static
 * import of InventoryTests load a save, list items as "Name xCount" strings, drag and click. The
 * tests check both lists, the screen's buttons and avatar, the saved game after each change, and
 * what happens to a container once the screen closes.
 */
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.InventoryTests;

namespace Tests
{
    /// <summary>Looting and stowing in Level1: the interaction a container's trigger offers, ItemsScreen's transfers, closing.</summary>
    public class ContainerTests : GameTest
    {
        static ItemsScreen Screen { get { return LevelScene.Screen<ItemsScreen>(); } }
        static GUIItemContainer Left { get { return Part<GUIItemContainer>(Screen, "PlayerItems"); } }
        static GUIItemContainer Right { get { return Part<GUIItemContainer>(Screen, "ContainerItems"); } }
        /// <summary>
        /// Reads a child of ItemsScreen by path and checks only its own active flag.
        /// </summary>
        static bool Active(string path) { return Screen.transform.Find(path).gameObject.activeSelf; }
        /// <summary>
        /// This is the first interaction button on the player screen, where a container's trigger
        /// shows its "Search" offer.
        /// </summary>
        static Transform Offer { get { return LevelScene.Screen<PlayerScreen>().transform.Find("Interactions/InteractionButton1"); } }

        /// <summary>The player walks into the container's trigger and presses the interaction it offers.</summary>
        static void Search(Collider container)
        {
            // The 0.1 second wait gives the offer time to appear before its text is read.
            EngineLoop.BeginTrigger(container, LevelScene.Player.GetComponent<CapsuleCollider>());
            Commands.Run("wait 0.1");
            Assert.Equal("Search", Offer.GetComponentInChildren<Text>().text);
            Commands.Run("press InteractionButton1");
            // Half a second passes before the screen is expected to be showing.
            Commands.Run("wait 0.5");
            Assert.True(Screen.IsShowed);
        }

        /// <summary>
        /// Two clicks with no time passing between them.
        /// </summary>
        static void DoubleClick(GUIInventorySocket socket)
        {
            Click(socket);
            Click(socket);
        }

        [Fact]
        public void WalkingIntoALootBoxOffersASearchItemsMoveByDragDoubleClickAndTakeAllAndTheEmptiedBoxRefills()
        {
            // The save at DataPath is loaded with one can of tuna in the player's inventory.
            Load(DataPath, new[] { Stack("Consumed.CannedTuna") });
            ItemContainer box = GameObject.Find("LootBox").GetComponent<ItemContainer>();
            // The box's stacks are collected in the same "Name xCount" form that Shown returns,
            // such as "Consumed.CannedTuna x1". The box must hold between 2 and 4 stacks.
            string[] loot = box.GetSockets().Where(s => s.CurrentItem != null).Select(s => s.CurrentItem.Name + " x" + s.Count).ToArray();
            Assert.InRange(loot.Length, 2, 4);

            Search(box.GetComponent<Collider>());
            Assert.Equal(new[] { "Consumed.CannedTuna x1" }, Shown(Left));
            Assert.Equal(loot, Shown(Right));
            Assert.Equal("avatar_box", Part<Image>(Screen, "Avatar").sprite.name);
            Assert.True(Active("TakeAllButton"));
            Assert.False(Active("CarPanel"));

            // The drag appends loot[0] to the end of Left. Right's first item is then the former
            // second stack, so loot[1] comes next.
            Drag(Right.Items[0], Left);
            Assert.Equal(new[] { "Consumed.CannedTuna x1", loot[0] }, Shown(Left));
            // A single click on a container item shows its tooltip but neither the consume nor the
            // destroy button.
            Click(Right.Items[0]);
            Assert.False(Active("ConsumeButton") || Active("DestroyButton"));
            Assert.True(Active("Tooltip"));
            // Time passes between that single click and the double click that follows.
            Commands.Run("wait 0.5");
            DoubleClick(Right.Items[0]);
            Assert.Equal(new[] { "Consumed.CannedTuna x1", loot[0], loot[1] }, Shown(Left));
            // TakeAll empties Right, so Left holds the tuna plus every stack: 3 to 5 entries.
            Commands.Run("click ItemsScreen.TakeAll");
            Assert.Empty(Shown(Right));
            Assert.Equal(loot.Length + 1, Shown(Left).Length);
            // The save already matches Left, in order, before the screen is closed.
            Assert.Equal(Shown(Left), Names(Saved(DataPath).playerData.inventoryItems));

            Commands.Run("click ItemsScreen.BackButtonClick");
            Assert.False(Screen.IsShowed);
            // 59 seconds after closing, the emptied box is still empty and still offers a search.
            // By 61 seconds it has refilled.
            EngineLoop.RunSeconds(59);
            Assert.True(box.IsEmpty());
            Assert.True(Offer.gameObject.activeSelf);
            EngineLoop.RunSeconds(2);
            Assert.False(box.IsEmpty());
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void AUniqueItemComesOutButCannotGoIntoAContainerAndABoxGoneWhenEmptyIsNoLongerOffered()
        {
            // The inventory starts empty.
            Load(DataPath, new ContainerSocketData[0]);
            Search(GameObject.Find("MoonshineBox").GetComponent<Collider>());
            Assert.Equal(new[] { "Consumed.Moonshine.OldMoonshine x1" }, Shown(Right));

            // The unique moonshine comes out with a double click. Neither a drag nor a double
            // click puts it back, so it stays in Left.
            DoubleClick(Shown(Right, "Consumed.Moonshine.OldMoonshine"));
            Drag(Shown(Left, "Consumed.Moonshine.OldMoonshine"), Right);
            DoubleClick(Shown(Left, "Consumed.Moonshine.OldMoonshine"));
            Assert.Equal(new[] { "Consumed.Moonshine.OldMoonshine x1" }, Shown(Left));
            Assert.Empty(Shown(Right));

            Commands.Run("click ItemsScreen.BackButtonClick");
            Commands.Run("wait 0.1");
            // Once closed, the emptied MoonshineBox no longer exists and no interaction is
            // offered.
            Assert.Null(GameObject.Find("MoonshineBox"));
            Assert.False(Offer.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }

        [Theory]
        [InlineData("Carrier", "avatar_car")]
        [InlineData("BaseStash", "avatar_stash")]
        public void WhatIsLeftInTheCarCarrierOrTheBaseStashIsSavedWhenTheScreenCloses(string container, string avatar)
        {
            // Three cans of tuna in one stack and a gas can.
            Load(DataPath, new[] { Stack("Consumed.CannedTuna", 3), Stack("Consumed.GasCan") });
            bool car = container == "Carrier";
            ItemContainer target = car ? LevelScene.Car.Carrier : LevelScene.Level.BaseStash;
            Search(target.GetComponent<Collider>());
            Assert.Equal(avatar, Part<Image>(Screen, "Avatar").sprite.name);
            // The car's carrier shows CarPanel and no TakeAll button, and the base stash shows the
            // reverse.
            Assert.Equal((car, !car), (Active("CarPanel"), Active("TakeAllButton")));

            // Dragging the tuna stack moves all three cans in one step.
            Drag(Shown(Left, "Consumed.CannedTuna"), Right);
            Assert.Equal(new[] { "Consumed.CannedTuna x3" }, Shown(Right));
            Commands.Run("click ItemsScreen.BackButtonClick");
            Assert.False(Screen.IsShowed);

            GameData saved = Saved(DataPath);
            // The carrier is saved under playerCarData.carrier and the stash under Level1's
            // baseStorage. The gas can remains in the player's inventory.
            Assert.Equal(new[] { "Consumed.CannedTuna x3" }, Names(car ? saved.playerCarData.carrier : saved.levelsData.First(l => l.id == LevelIds.Level1).baseStorage));
            Assert.Equal(new[] { "Consumed.GasCan x1" }, Names(saved.playerData.inventoryItems));
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
