/*
 * Exercises the trade screen in Level1 the way a player reaches it. OpenTrade loads the level and
 * fills the shared fields `bag`, `goods` and `screen`, so every test calls it first and may change
 * both containers before the trade zone is entered. The tests then work the screen with simulated
 * drops, double clicks and console commands. They check the result on the GUI (shown sockets,
 * barter popup offers, Ok button state) and in the containers themselves. All but the ads-off test
 * end by asserting that the engine logged no errors.
 */
using System.Linq;
using System.Reflection;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TradeTests : GameTest
    {
        /// <summary>
        /// Item ids passed to AddDefaultItem and compared with CurrentItem.Name in the lookups
        /// below.
        /// </summary>
        const string Tuna = "Consumed.CannedTuna", Apple = "Consumed.CannedApple", Axe = "Equipment.Axe";

        TradeScreen screen;
        /// <summary>
        /// The player's bag and the trader's stock as live containers, so changes made in a setup
        /// callback are what the trade screen later shows.
        /// </summary>
        ItemContainer bag, goods;

        /// <summary>Level1 set up by the test; the player walks into the trader's zone and presses the Trade button.</summary>
        void OpenTrade(System.Action setup = null)
        {
            // Resets both static fields of MIBEVO_Show to null before each load, so whatever an
            // earlier test left in them is cleared.
            foreach (string e in new[] { "IncentivizedComplited", "IncentivizedIncomplited" })
                typeof(MIBEVO_Show).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            bag = LevelScene.Player.Inventory.Bag;
            goods = LevelScene.Find<Trader>("Trader").Items;
            // Setup runs after the containers are found but before the player enters the zone, so
            // the screen opens on the changed contents.
            setup?.Invoke();
            EngineLoop.BeginTrigger(GameObject.Find("Trader").transform.Find("TradeZone").GetComponent<Collider>(), LevelScene.Player.GetComponent<CapsuleCollider>());
            // One frame lets the trigger take effect before the interaction button's label is
            // read.
            EngineLoop.Frame();
            Assert.Equal("Trade", GameObject.Find("InteractionButton1").GetComponentInChildren<Text>().text);
            Commands.Run("press InteractionButton1");
            screen = LevelScene.Screen<TradeScreen>();
            Assert.True(screen.IsShowed);
        }

        GUIItemContainer Side(string name) { return screen.transform.Find(name).GetComponent<GUIItemContainer>(); }

        /// <summary>
        /// First throws when no shown socket holds the item, so an item missing from the screen
        /// fails the test here.
        /// </summary>
        GUIInventorySocket Shown(string side, string item) { return Side(side).Items.First(s => s.CurrentItem != null && s.CurrentItem.Name == item); }

        /// <summary>The EventSystem's part: an item icon dragged and dropped onto a container.</summary>
        void Drop(GUIInventorySocket socket, string onto)
        {
            // Two frames give the screen time to react to the drop, for example by opening the
            // barter popup.
            Side(onto).OnDrop(new PointerEventData(null) { pointerDrag = socket.ItemIcon.gameObject });
            EngineLoop.RunFrames(2);
        }

        void DoubleClick(GUIInventorySocket socket)
        {
            // Two clicks with no frame between them are what the icon treats as a double click.
            socket.ItemIcon.OnPointerClick(new PointerEventData(null));
            socket.ItemIcon.OnPointerClick(new PointerEventData(null));
            EngineLoop.RunFrames(2);
        }

        GameObject Popup { get { return screen.transform.Find("BarterPopup").gameObject; } }

        bool OkEnabled { get { return Popup.transform.Find("OkButton").GetComponent<Button>().interactable; } }

        /// <summary>What the popup offers on one side: item name and count.</summary>
        string Offer(string side)
        {
            // Gives "name xcount" per socket, joined by commas, e.g. "Consumed.CannedTuna x3";
            // GetComponentsInChildren skips inactive sockets by default.
            return string.Join(", ", Popup.transform.Find(side).GetComponentsInChildren<GUIInventorySocket>().Select(s => s.CurrentItem.Name + " x" + s.CountItems));
        }

        internal static int Count(ItemContainer c, string item)
        {
            // Sums the stack counts over every socket holding the item, so split stacks add up and
            // an absent item gives 0.
            return c.GetSockets().Where(s => s.CurrentItem != null && s.CurrentItem.Name == item).Sum(s => s.Count);
        }

        [Fact]
        public void TraderSellsAndBuysForCannedTunaThroughTheBarterPopup()
        {
            OpenTrade(() => bag.AddDefaultItem(Apple, 2));
            // The trader side shows one occupied socket per occupied socket in the trader's
            // container.
            Assert.Equal(goods.GetSockets().Count(s => s.CurrentItem != null), Side("TraderItems").Items.Count(s => s.CurrentItem != null));
            Assert.True(goods.GetSockets().Count(s => s.CurrentItem != null) >= 4);
            int traderApples = Count(goods, Apple);

            // Selling one apple: the popup offers it for 3 tuna, and Ok moves both sides.
            Drop(Shown("PlayerItems", Apple), "TraderItems");
            Assert.True(Popup.activeSelf);
            Assert.Equal(Apple + " x1", Offer("PlayerGives"));
            Assert.Equal(Tuna + " x3", Offer("TraderGives"));
            Assert.True(OkEnabled);
            Commands.Run("click GUIBarterPopup.ButtonOk");
            Assert.False(Popup.activeSelf);
            Assert.Equal(1, Count(bag, Apple));
            Assert.Equal(3, Count(bag, Tuna));
            Assert.Equal(traderApples + 1, Count(goods, Apple));

            // A double click on a trader item buys it; the roles swap and the same 3 tuna go back,
            // restoring the starting counts.
            DoubleClick(Shown("TraderItems", Apple));
            Assert.Equal(Apple + " x1", Offer("TraderGives"));
            Assert.Equal(Tuna + " x3", Offer("PlayerGives"));
            Assert.True(OkEnabled);
            Commands.Run("click GUIBarterPopup.ButtonOk");
            Assert.Equal(2, Count(bag, Apple));
            Assert.Equal(0, Count(bag, Tuna));
            Assert.Equal(traderApples, Count(goods, Apple));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void OnlyGoodsForSaleGoAndOkWaitsForItemsTunaAndStock()
        {
            OpenTrade(() =>
            {
                bag.AddDefaultItem(Tuna, 5);
                bag.AddDefaultItem("Consumed.Moonshine.OldMoonshine", 1);
                goods.ClearContainer();
                goods.AddDefaultItem("Equipment.Jacket", 1);
                // Axes worn to 5% cost 0.75 tuna each, so a trade asks for 4 axes at 3 tuna.
                foreach (ItemContainer c in new[] { bag, goods })
                {
                    c.AddDefaultItem(Axe, 1);
                    c.GetSockets().First(s => s.CurrentItem != null && s.CurrentItem.Name == Axe).CurrentItem.GetComponent<EquipmentItem>().Durability = 5;
                }
            });

            // Tuna, moonshine, or an item dropped onto its own side opens no popup.
            Drop(Shown("PlayerItems", Tuna), "TraderItems");
            Assert.False(Popup.activeSelf);
            Drop(Shown("PlayerItems", "Consumed.Moonshine.OldMoonshine"), "TraderItems");
            Assert.False(Popup.activeSelf);
            DoubleClick(Shown("PlayerItems", "Consumed.Moonshine.OldMoonshine"));
            Assert.False(Popup.activeSelf);
            Drop(Shown("PlayerItems", Axe), "PlayerItems");
            Assert.False(Popup.activeSelf);

            // The trade asks for 4 axes, but the player holds only 1, so Ok stays off.
            Drop(Shown("PlayerItems", Axe), "TraderItems");
            Assert.Equal(Axe + " x4", Offer("PlayerGives"));
            Assert.Equal(Tuna + " x3", Offer("TraderGives"));
            Assert.False(OkEnabled);

            // The jacket costs 20 tuna and the player has 5.
            Drop(Shown("TraderItems", "Equipment.Jacket"), "PlayerItems");
            Assert.Equal(Tuna + " x20", Offer("PlayerGives"));
            Assert.False(OkEnabled);

            // Buying asks for 4 axes and the trader stocks 1, so again Ok is off.
            Drop(Shown("TraderItems", Axe), "PlayerItems");
            Assert.Equal(Axe + " x4", Offer("TraderGives"));
            Assert.Equal(Tuna + " x3", Offer("PlayerGives"));
            Assert.False(OkEnabled);
            Commands.Run("click GUIBarterPopup.ButtonCancel");
            // Cancel leaves the bag as it was.
            Assert.Equal(5, Count(bag, Tuna));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void FoodForAnAdAddsTenTunaPerWatchedAd()
        {
            OpenTrade();
            Assert.True(screen.transform.Find("AdsByFoodButton").gameObject.activeSelf);
            Commands.Run("click TradeScreen.AdsByFoodClick");
            Assert.Equal(10, Count(bag, Tuna));
            Commands.Run("click TradeScreen.AdsByFoodClick");
            Assert.Equal(20, Count(bag, Tuna));
            // The first tuna socket shown holds all 20, so the GUI matches the container.
            Assert.Equal(20, Shown("PlayerItems", Tuna).CountItems);

            // No ad is loaded: that press pays nothing, and the next watched ad pays once.
            typeof(Heyzap.HZIncentivizedAd).GetField("fetched", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Commands.Run("click TradeScreen.AdsByFoodClick");
            Assert.Equal(20, Count(bag, Tuna));
            Commands.Run("click TradeScreen.AdsByFoodClick");
            Assert.Equal(30, Count(bag, Tuna));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PricesAHairOffAWholeCanCountAsThatWholeCan()
        {
            // An axe at 75% with a 2.4 markup costs 27 cans (27.000002 in floats); an ushanka at 2% 0.2 (0.19999999).
            OpenTrade(() =>
            {
                // The 2.4 markup scales every trader price in this test.
                LevelScene.Find<Trader>("Trader").costCoefficient = 2.4f;
                goods.ClearContainer();
                foreach (var (c, item, durability) in new[] { (goods, Axe, 75f), (bag, "Equipment.Soviet", 2f) })
                {
                    for (int i = 0; i < 10; i++) c.AddDefaultItem(item, 1);
                    foreach (var s in c.GetSockets().Where(s => s.CurrentItem != null)) s.CurrentItem.GetComponent<EquipmentItem>().Durability = durability;
                }
            });

            // A single click only opens the tooltip, whose cost reads 27 rather than 28 for the
            // float 27.000002.
            Shown("TraderItems", Axe).ItemIcon.OnPointerClick(new PointerEventData(null));
            EngineLoop.RunFrames(2);
            Assert.Equal("27", screen.transform.Find("Tooltip/CostPanel/Cost").GetComponent<Text>().text);
            Drop(Shown("TraderItems", Axe), "PlayerItems");
            // Buying one axe then asks for exactly 27 tuna.
            Assert.Equal(Tuna + " x27", Offer("PlayerGives"));

            Drop(Shown("PlayerItems", "Equipment.Soviet"), "TraderItems");
            // Five ushankas at 0.19999999 sum just under 1, which counts as one whole can; the
            // player has 10, so Ok is on.
            Assert.Equal("Equipment.Soviet x5", Offer("PlayerGives"));
            Assert.Equal(Tuna + " x1", Offer("TraderGives"));
            Assert.True(OkEnabled);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void FoodForAnAdIsHiddenWhenAdsAreOff()
        {
            // Ads are switched off before the screen opens, and the food-for-ad button is hidden.
            OpenTrade(() => GameManager.Instance.AdsDisable());
            Assert.False(screen.transform.Find("AdsByFoodButton").gameObject.activeSelf);
        }
    }
}
