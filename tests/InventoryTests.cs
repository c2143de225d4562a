/*
 * Writes a MainProfile.json into the test's DataPath with a chosen bag and chosen worn items,
 * loads Level1 from it, and drives the PlayerInventoryScreen through host commands and direct
 * pointer events. The static helpers are internal so other test classes can reuse them. Screen
 * parts are looked up by transform path on every call, so each read reflects the live UI. Each
 * test compares what the screen shows with the game's parameters and with the profile reread from
 * disk. Together they cover the stats display, the tooltip, wearing and taking off equipment, the
 * consume and destroy buttons, and combat wear.
 */
using System.IO;
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The inventory screen in Level1: the bag, the worn equipment, the stats, the tooltip, consuming and wear.</summary>
    public class InventoryTests : GameTest
    {
        /// <summary>
        /// One bag or equipment entry; it defaults to a single item at full durability of 100.
        /// </summary>
        internal static ContainerSocketData Stack(string item, int count = 1, float durability = 100f)
        {
            return new ContainerSocketData { count = count, item = new ItemData { itemType = item, values = new ItemValuesData { durability = durability } } };
        }

        /// <summary>Level1 from a saved profile with this bag, these worn items, hunger at 50 and 3 respawn tablets; the mission screen closed.</summary>
        internal static void Load(string dataPath, ContainerSocketData[] bag, params ContainerSocketData[] worn)
        {
            // The parameter types and values are paired by position (Health 100, Hunger 50, Thirst
            // 100, Stamina 100, Temperature 40); Zip drops any unmatched extra, so both arrays
            // must keep the same order and length.
            var data = new GameData { respawnTabletCount = 3 };
            data.playerData.parameters = new[] { ParameterType.HealthLevel, ParameterType.HungryLevel, ParameterType.ThirstLevel, ParameterType.Stamina, ParameterType.Temperature }
                .Zip(new[] { 100f, 50f, 100f, 100f, 40f }, (t, v) => new ParameterData { type = t, current = v }).ToArray();
            data.levelsData = new[] { new LevelData { id = LevelIds.Level1, baseStorage = new InventoryItemsData() } };
            data.playerData.inventoryItems.sockets = bag;
            data.playerData.equipment.equipmentsData.sockets = worn;
            // Each worn item appears twice, as a full entry in equipmentsData and as a name-only
            // socket, in the same order.
            data.playerData.equipment.sockets = worn.Select(w => new EquipmentSocketData { itemName = w.item.itemType }).ToArray();
            // The profile is written before the level loads, so the level starts from it.
            File.WriteAllText(Path.Combine(dataPath, "MainProfile.json"), JsonUtility.ToJson(data));
            LevelScene.Load();
            // J closes the mission screen that is open after loading, so the next screen can be
            // opened directly.
            Commands.Run("key J");
        }

        internal static GameData Saved(string dataPath) { return JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(dataPath, "MainProfile.json"))); }
        /// <summary>
        /// A null socket array counts as empty, so an empty saved bag yields an empty array instead
        /// of throwing.
        /// </summary>
        internal static string[] Names(InventoryItemsData items) { return (items.sockets ?? new ContainerSocketData[0]).Select(s => s.item.itemType + " x" + s.count).ToArray(); }
        /// <summary>
        /// Empty sockets are skipped, and the "Name xCount" format matches Names, so the displayed
        /// bag and the saved bag compare directly.
        /// </summary>
        internal static string[] Shown(GUIItemContainer panel) { return panel.Items.Where(s => s.CurrentItem != null).Select(s => s.CurrentItem.Name + " x" + s.CountItems).ToArray(); }
        /// <summary>
        /// First throws when no socket shows the item.
        /// </summary>
        internal static GUIInventorySocket Shown(GUIItemContainer panel, string item) { return panel.Items.First(s => s.CurrentItem != null && s.CurrentItem.Name == item); }
        internal static T Part<T>(GUIScreen screen, string path) { return screen.transform.Find(path).GetComponent<T>(); }

        /// <summary>A pointer picks the icon up, drags it, drops it on the panel and lets go, in Unity's order.</summary>
        internal static void Drag(GUIInventorySocket from, IDropHandler onto)
        {
            // pointerDrag names the icon so the drop target can tell what is being dropped.
            var pointer = new PointerEventData(null) { pointerDrag = from.ItemIcon.gameObject, position = new Vector2(10, 10) };
            from.ItemIcon.OnBeginDrag(pointer);
            from.ItemIcon.OnDrag(pointer);
            onto.OnDrop(pointer);
            from.ItemIcon.OnEndDrag(pointer);
            // One frame runs after the drag ends so the UI can apply the result before the test
            // reads it.
            EngineLoop.Frame();
        }

        internal static void Click(GUIInventorySocket socket)
        {
            socket.ItemIcon.OnPointerClick(new PointerEventData(null));
            EngineLoop.Frame();
        }

        /// <summary>
        /// Every access looks the screen up again rather than caching it.
        /// </summary>
        static PlayerInventoryScreen Screen { get { return LevelScene.Screen<PlayerInventoryScreen>(); } }
        static GUIItemContainer Bag { get { return Part<GUIItemContainer>(Screen, "Bag"); } }
        static GUIPlayerEquipment Equipment { get { return Part<GUIPlayerEquipment>(Screen, "Equipment"); } }
        static GUIInventorySocket Worn(string type) { return Part<GUIInventorySocket>(Screen, "Equipment/" + type + "Socket"); }
        static string Text(string path) { return Part<Text>(Screen, path).text; }
        static bool Active(string path) { return Screen.transform.Find(path).gameObject.activeSelf; }

        static void Open()
        {
            Commands.Run("click PlayerScreen.OpenInventory");
            // Half a second passes after opening before anything on the screen is read.
            Commands.Run("wait 0.5");
        }

        [Theory]
        [InlineData("click PlayerScreen.OpenInventory")]
        [InlineData("key I")]
        [InlineData("click PlayerCarScreen.OpenInventory")]
        public void TheInventoryShowsTheBagTheWornItemsTheStatsAndTabletsAndTheTooltipNamesAnItemsProperties(string open)
        {
            Load(DataPath, new[] { Stack("Equipment.Axe"), Stack("Consumed.CannedTuna", 3) }, Stack("Equipment.Jacket", 1, 80f));
            // For the car path, the player first overlaps the car, waits 0.1 s and presses the
            // interaction button, so the car screen is up before its OpenInventory button is
            // clicked.
            if (open.Contains("PlayerCarScreen"))
            {
                EngineLoop.BeginTrigger(LevelScene.Car.GetComponent<BoxCollider>(), LevelScene.Player.GetComponent<CapsuleCollider>());
                Commands.Run("wait 0.1");
                Commands.Run("press InteractionButton1");
                Assert.True(LevelScene.Screen<PlayerCarScreen>().IsShowed);
            }

            Commands.Run(open);
            Commands.Run("wait 0.5");

            Assert.True(Screen.IsShowed);
            Assert.Equal(new[] { "Equipment.Axe x1", "Consumed.CannedTuna x3" }, Shown(Bag));
            Assert.Equal("Equipment.Jacket", Worn("Bodywear").CurrentItem.Name);
            // The jacket saved at 80 durability shows "80" and a stat of 10.
            Assert.Equal(("80", "10"), (Text("Equipment/BodywearSocket/Durability"), Text("Equipment/BodywearSocket/Stat")));
            Assert.Null(Worn("Weapon").CurrentItem);
            // With no weapon, damage is 5-10; defense 10 comes from the jacket; hunger 50 and 3
            // tablets come from the profile Load wrote.
            Assert.Equal(("100/100", "50/100", "5-10", "10", "3"),
                (Text("Params/HealthBar/Health"), Text("Params/HungerBar/Hunger"), Text("Params/Damage"), Text("Params/Defense"), Text("Params/RespawnTablets")));

            Click(Shown(Bag, "Equipment.Axe"));
            Commands.Run("wait 0.5");
            Assert.True(Active("Tooltip"));
            Assert.Equal("Axe", Text("Tooltip/ItemName"));
            // The axe's tooltip lists damage 5-10 and durability 100%, and a cost of 15.
            Assert.Equal(new[] { "5-10", "100%" }, Screen.transform.Find("Tooltip/Properties").GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal("15", Text("Tooltip/CostPanel/Cost"));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void TheTooltipShownAgainWhileItFadesOutStaysShown()
        {
            Load(DataPath, new[] { Stack("Equipment.Axe"), Stack("Consumed.CannedTuna", 3) });
            Open();
            Click(Shown(Bag, "Equipment.Axe"));
            Commands.Run("wait 0.5");

            // A pointer-down on the tooltip starts hiding it; 0.1 s later another item is clicked,
            // and after 0.5 s the tooltip must be fully opaque again.
            Part<GUIItemTooltip>(Screen, "Tooltip").OnPointerDown(new PointerEventData(null));
            Commands.Run("wait 0.1");
            Click(Shown(Bag, "Consumed.CannedTuna"));
            Commands.Run("wait 0.5");
            Assert.True(Active("Tooltip"));
            Assert.Equal(1f, Part<Image>(Screen, "Tooltip").color.a);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// At 100 durability the axe raises damage to 10-20; at 0 it is still worn and saved but
        /// leaves the bare 5-10.
        /// </summary>
        [Theory]
        [InlineData(100f, "10-20")]
        [InlineData(0f, "5-10")]
        public void DraggingEquipmentOntoThePanelWearsItChangesTheParametersUnlessBrokenAndIsSavedAtOnce(float durability, string damage)
        {
            Load(DataPath, new[] { Stack("Consumed.CannedTuna", 3), Stack("Equipment.Axe", 1, durability) });
            Open();

            // Tuna dropped on the equipment panel is refused: the bag keeps its order and every
            // equipment socket stays empty.
            Drag(Shown(Bag, "Consumed.CannedTuna"), Equipment);
            Assert.Equal(new[] { "Consumed.CannedTuna x3", "Equipment.Axe x1" }, Shown(Bag));
            Assert.All(Equipment.Equipment.Sockets, s => Assert.Null(s.CurrentItem));

            Drag(Shown(Bag, "Equipment.Axe"), Equipment);
            Assert.Equal(new[] { "Consumed.CannedTuna x3" }, Shown(Bag));
            Assert.Equal("Equipment.Axe", Worn("Weapon").CurrentItem.Name);
            Assert.Equal(damage, Play.Param(ParameterType.Damage).Min + "-" + Play.Param(ParameterType.Damage).Max);
            Assert.Equal(damage, Text("Params/Damage"));
            // The profile is read back while the screen is still open, so wearing saves at once.
            GameData saved = Saved(DataPath);
            Assert.Equal(new[] { "Consumed.CannedTuna x3" }, Names(saved.playerData.inventoryItems));
            Assert.Equal(("Equipment.Axe", durability), (saved.playerData.equipment.sockets.Single().itemName, saved.playerData.equipment.equipmentsData.sockets.Single().item.values.durability));

            Drag(Worn("Weapon"), Bag);
            Assert.Equal(new[] { "Consumed.CannedTuna x3", "Equipment.Axe x1" }, Shown(Bag));
            Assert.Null(Worn("Weapon").CurrentItem);
            Assert.Equal("5-10", Text("Params/Damage"));
            saved = Saved(DataPath);
            Assert.Empty(saved.playerData.equipment.sockets);
            Assert.Equal(new[] { "Consumed.CannedTuna x3", "Equipment.Axe x1" }, Names(saved.playerData.inventoryItems));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void TakingOffIsRefusedWhileTheBagIsFull()
        {
            // Twelve axes fill the bag, so dragging the worn jacket back is refused; its icon
            // returns under its socket, and defense stays 10.
            Load(DataPath, Enumerable.Range(0, 12).Select(i => Stack("Equipment.Axe")).ToArray(), Stack("Equipment.Jacket"));
            Open();
            GUIInventorySocket jacket = Worn("Bodywear");

            Drag(jacket, Bag);

            Assert.Equal("Equipment.Jacket", jacket.CurrentItem.Name);
            Assert.Same(jacket.transform, jacket.ItemIcon.transform.parent);
            Assert.Equal(12, Shown(Bag).Length);
            Assert.Equal(10f, Play.Param(ParameterType.Defense).Current);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Tuna allows both buttons, a gas can and the axe allow only destroy, and the unique
        /// moonshine allows neither.
        /// </summary>
        [Theory]
        [InlineData("Consumed.CannedTuna", true, true)]
        [InlineData("Consumed.GasCan", false, true)]
        [InlineData("Consumed.Moonshine.OldMoonshine", false, false)]
        [InlineData("Equipment.Axe", false, true)]
        public void ConsumeIsOfferedOnlyForAConsumableThatIsNeitherAGasCanNorUniqueAndDestroyForAnyButAUniqueItem(string item, bool consume, bool destroy)
        {
            Load(DataPath, new[] { Stack(item) });
            Open();

            Click(Shown(Bag, item));

            Assert.Equal((consume, destroy), (Active("ConsumeButton"), Active("DestroyButton")));
            // Clicking also marks the socket as selected.
            Assert.True(Shown(Bag, item).Selected);
        }

        [Fact]
        public void ConsumingFeedsThePlayerAndUsesOneDestroyingRemovesTheItemAndTheBagIsSaved()
        {
            Load(DataPath, new[] { Stack("Consumed.CannedTuna", 3), Stack("Consumed.CannedApple"), Stack("Equipment.Axe") });
            Open();

            // One tuna raises hunger from 50 to 60 and leaves two; the consume button is then
            // hidden.
            Click(Shown(Bag, "Consumed.CannedTuna"));
            Commands.Run("click PlayerInventoryScreen.OnConsumeClick");
            Assert.Equal(60f, Play.Param(ParameterType.HungryLevel).Current);
            Assert.Equal("60/100", Text("Params/HungerBar/Hunger"));
            Assert.Equal(new[] { "Consumed.CannedTuna x2", "Consumed.CannedApple x1", "Equipment.Axe x1" }, Shown(Bag));
            Assert.False(Active("ConsumeButton"));

            Click(Shown(Bag, "Consumed.CannedApple"));
            Commands.Run("click PlayerInventoryScreen.OnConsumeClick");
            // The single apple raises hunger from 60 to 85, and its entry leaves the bag.
            Assert.Equal(85f, Play.Param(ParameterType.HungryLevel).Current);
            Assert.Equal(new[] { "Consumed.CannedTuna x2", "Equipment.Axe x1" }, Names(Saved(DataPath).playerData.inventoryItems));

            Click(Shown(Bag, "Equipment.Axe"));
            Commands.Run("click PlayerInventoryScreen.OnDestroyItemClick");
            Assert.Equal(new[] { "Consumed.CannedTuna x2" }, Shown(Bag));
            Assert.Equal(new[] { "Consumed.CannedTuna x2" }, Names(Saved(DataPath).playerData.inventoryItems));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void AttacksWearTheWeaponHitsWearTheClothesAndABrokenItemLosesItsModifiersButStaysWorn()
        {
            // The bag is empty; the axe at 100 and the jacket at 12 are worn, and one second runs
            // before combat starts.
            Load(DataPath, new ContainerSocketData[0], Stack("Equipment.Axe"), Stack("Equipment.Jacket", 1, 12f));
            EngineLoop.RunSeconds(1);
            PlayerControl player = LevelScene.Player;
            Collider body = player.GetComponent<CapsuleCollider>();
            EquipmentItem axe = player.Inventory.Equipment.FoundItem(EquipmentType.Weapon), jacket = player.Inventory.Equipment.FoundItem(EquipmentType.Bodywear);
            EnemyControl enemy = GameObject.Find("EnemyPatrolZone").GetComponentInChildren<EnemyControl>();
            // The weapon's collider overlaps the enemy before the swing, so the swing hits and
            // wears the axe to between 90 and 99 while the jacket stays untouched.
            EngineLoop.BeginTrigger(player.transform.Find("Weapon").GetComponent<Collider>(), enemy.GetComponent<Collider>());
            Play.Swing();
            Assert.InRange(axe.Durability, 90f, 99f);
            Assert.Equal(12f, jacket.Durability);

            float axeWorn = axe.Durability;
            // Overlapping the enemy's sight and attack zones makes it attack; up to 3 s are run
            // until the jacket first wears, while defense stays 10 as long as it is above 0.
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), body);
            EngineLoop.BeginTrigger(enemy.transform.Find("AttackZone").GetComponent<Collider>(), body);
            Play.RunUntil(() => jacket.Durability < 12f, 3f);
            Assert.InRange(jacket.Durability, 2f, 11f);
            Assert.Equal(10f, Play.Param(ParameterType.Defense).Current);
            Play.RunUntil(() => jacket.Durability == 0f, 8f);

            Assert.Equal(0f, jacket.Durability);
            // Being hit wears only the clothes; the axe keeps the durability it had after the
            // swing.
            Assert.Equal(axeWorn, axe.Durability);
            Assert.Same(jacket, player.Inventory.Equipment.FoundItem(EquipmentType.Bodywear));
            // The broken jacket stays worn but gives no defense; the player screen shows its
            // broken marker, and the inventory shows its durability as "0" in red.
            Assert.Equal(0f, Play.Param(ParameterType.Defense).Current);
            Assert.True(LevelScene.Screen<PlayerScreen>().transform.Find("BrokenItems/Bodywear").gameObject.activeInHierarchy);
            Open();
            Assert.Equal(("0", Color.red), (Text("Equipment/BodywearSocket/Durability"), Part<Text>(Screen, "Equipment/BodywearSocket/Durability").color));
            Assert.Equal("0", Text("Params/Defense"));
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
