using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests : GameTest
    {
        ShopScreen shop;

        /// <summary>Level1 with a store that answers anew (ShopManager keeps its store controller in statics).</summary>
        void LoadLevel()
        {
            ClearStore();
            LevelScene.Load();
            // Pops the screen left on top after loading, so the shop starts from the player
            // screen.
            GUIController.Instance.ShowLastScreen();
            shop = LevelScene.Screen<ShopScreen>();
        }

        static void ClearStore()
        {
            // Clearing these statics makes ShopManager set up its store again on the next level
            // load. The last test also uses this to stand for a store that has not answered yet.
            foreach (string f in new[] { "m_StoreController", "m_StoreExtensionProvider" })
                typeof(ShopManager).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
                EngineLoop.RunFrames(2);
            }
        }

        string Shown(string path) { return shop.transform.Find(path).GetComponent<Text>().text; }

        string[] PackContents(string row)
        {
            // The true argument also reads Text on inactive children; items come in hierarchy
            // order.
            return shop.transform.Find("PackInfo/" + row).GetComponentsInChildren<GUIShopSimpleItem>().Select(i => i.GetComponentInChildren<Text>(true).text).ToArray();
        }

        [Fact]
        public void ShopListsProductsByTabAndTheStoreRefusesPayment()
        {
            LoadLevel();
            Run("click PlayerScreen.OnShopClick");
            Assert.True(shop.IsShowed);
            Assert.Single(shop.transform.Find("Products").GetComponentsInChildren<GUIShopItem>());
            Assert.Equal("Survival pack", Shown("PackInfo/PackTitle"));
            Assert.Equal("$0.99", Shown("PackInfo/PackPrice"));
            // The pack lists 20, 3, 3 in its first row and 2 in its second, the same amounts the
            // paid test finds in the bag.
            Assert.Equal(new[] { "x 20", "x 3", "x 3" }, PackContents("FirstRow"));
            Assert.Equal(new[] { "x 2" }, PackContents("SecondRow"));

            Run("click ShopScreen.EquipmentOnClick");
            Assert.False(shop.transform.Find("PackInfo").gameObject.activeSelf);
            Assert.Equal("Axe", Shown("ItemInfo/ItemTitle"));
            Assert.Equal(new[] { "Damage", "Durability" }, shop.transform.Find("ItemInfo/Properties").GetComponentsInChildren<GUIShopItemProperty>().Select(p => p.transform.Find("Name").GetComponent<Text>().text));
            Run("click ShopScreen.RespawnOnClick");
            Assert.Equal("Respawn tablets", Shown("DescriptionInfo/ProductTitle"));
            Assert.Equal("Three tablets that bring you back after death.", Shown("DescriptionInfo/ProductDescription"));
            Run("click ShopScreen.NoAdsOnClick");
            Assert.Equal("No ads", Shown("DescriptionInfo/ProductTitle"));
            Assert.Equal("$0.99", Shown("DescriptionInfo/ProductPrice"));

            // The refused payment keeps the shop open and adds no tuna.
            Run("click ShopScreen.PacksOnClick", "click GUIShopPackInfo.OnBuyClick");
            Assert.True(shop.IsShowed);
            Assert.Equal(0, TradeTests.Count(LevelScene.Player.Inventory.Bag, "Consumed.CannedTuna"));
            // The tablet count stays at 1, the profile's starting amount, because a refused
            // payment grants nothing.
            Run("click ShopScreen.RespawnOnClick", "click GUIShopDescriptionInfo.OnBuyClick");
            Assert.Equal(1, DataManager.Instance.GetRespawnTabletCount());
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PaidPurchasesGrantPackItemRespawnTabletsAndNoAds()
        {
            LoadLevel();
            ItemContainer bag = LevelScene.Player.Inventory.Bag;
            try
            {
                StandInStore.PayPurchases = true;
                Run("click PlayerScreen.OnShopClick", "click GUIShopPackInfo.OnBuyClick");
                // A paid purchase closes the shop, so each later buy reopens it first.
                Assert.False(shop.IsShowed);
                Assert.Equal(new[] { 20, 3, 3, 2 }, new[] { "Consumed.CannedTuna", "Consumed.WaterBottle", "Consumed.CannedApple", "Consumed.GasCan" }.Select(i => TradeTests.Count(bag, i)));
                Run("click PlayerScreen.OnShopClick", "click ShopScreen.EquipmentOnClick", "click GUIShopItemInfo.OnBuyClick");
                Assert.Equal(1, TradeTests.Count(bag, "Equipment.Axe"));
                Run("click PlayerScreen.OnShopClick", "click ShopScreen.RespawnOnClick", "click GUIShopDescriptionInfo.OnBuyClick");
                // The starting 1 plus the 3 bought gives 4, already written to the saved profile
                // file.
                Assert.Equal(1 + 3, DataManager.Instance.GetRespawnTabletCount());
                Assert.Contains("\"respawnTabletCount\":4", File.ReadAllText(Path.Combine(DataPath, "MainProfile.json")));
                // The no-ads tab is usable before the purchase and disabled when the shop is
                // reopened after it.
                Assert.True(shop.transform.Find("Tabs/NoAdsButton").GetComponent<Button>().interactable);
                Run("click PlayerScreen.OnShopClick", "click ShopScreen.NoAdsOnClick", "click GUIShopDescriptionInfo.OnBuyClick");
                Assert.True(GameManager.Instance.IsAdsDisabled);
                Run("click PlayerScreen.OnShopClick");
                Assert.False(shop.transform.Find("Tabs/NoAdsButton").GetComponent<Button>().interactable);
            }
            finally { StandInStore.PayPurchases = false; }
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PackGoesToTheBagFirstAndTheRestToTheCarCarrier()
        {
            LoadLevel();
            ItemContainer bag = LevelScene.Player.Inventory.Bag, carrier = LevelScene.Car.Carrier;
            // Fills every socket but one with an axe, then puts 90 tuna into the last socket.
            for (int i = 0; i < bag.GetSockets().Length - 1; i++) bag.AddDefaultItem("Equipment.Axe", 1);
            bag.AddDefaultItem("Consumed.CannedTuna", 90);
            // Carrier counts are taken first, since the car may already hold these items.
            int[] before = new[] { "Consumed.CannedTuna", "Consumed.WaterBottle", "Consumed.GasCan" }.Select(i => TradeTests.Count(carrier, i)).ToArray();
            try
            {
                StandInStore.PayPurchases = true;
                Run("click PlayerScreen.OnShopClick", "click GUIShopPackInfo.OnBuyClick");
            }
            finally { StandInStore.PayPurchases = false; }
            // Of the pack's 20 tuna, 9 fill the bag's stack to 99 and the other 11 go to the
            // carrier. The water and gas cans all go to the carrier.
            Assert.Equal(99, TradeTests.Count(bag, "Consumed.CannedTuna"));
            Assert.Equal(new[] { before[0] + 11, before[1] + 3, before[2] + 2 }, new[] { "Consumed.CannedTuna", "Consumed.WaterBottle", "Consumed.GasCan" }.Select(i => TradeTests.Count(carrier, i)));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void ShopOpensOnTheRespawnTabFromTheRespawnOfferButNotBeforeTheStoreAnswers()
        {
            LoadLevel();
            // The respawn offer's shop button hides the offer and opens the shop on the respawn
            // tab. Backing out then leaves the game unpaused.
            GUIController.Instance.PushScreen<BuyRespawnScreen>(true);
            Run("click BuyRespawnScreen.ShopClick");
            Assert.False(LevelScene.Screen<BuyRespawnScreen>().IsShowed);
            Assert.True(shop.IsShowed);
            Assert.Equal("Respawn tablets", Shown("DescriptionInfo/ProductTitle"));
            Run("click ShopScreen.BackButtonClick");
            Assert.False(shop.IsShowed);
            Assert.False(GUIController.Instance.IsGamePaused);

            // With the store statics cleared again, the shop button does not open the shop.
            ClearStore();
            Run("click PlayerScreen.OnShopClick");
            Assert.False(shop.IsShowed);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
