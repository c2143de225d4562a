/*
 * Drives the player's car in Level1 and checks what the game does in response: getting in and out,
 * when the engine starts, fuel burn and part wear while driving, refuelling from the car's
 * container, pausing, enemy hits and ramming. Each test calls Load first, which fills the car,
 * player and rcc fields. Most tests then call GetIn, which needs a trigger contact and one frame
 * before the Get in button is offered. Contacts come through EngineLoop, axis values through
 * Input.SetAxis, and clicks, presses and waits as Commands text. Time passes through EngineLoop
 * and Play.RunUntil.
 */
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The player's car in Level1: getting in and out, driving, damage and ramming, refuelling.</summary>
    public class CarTests : GameTest
    {
        /// <summary>
        /// These are filled by Load and stay null until it runs.
        /// </summary>
        PlayerCarControl car;
        PlayerControl player;
        RCC_CarControllerV3 rcc;

        /// <summary>Level1 with the first mission screen closed, after the given seconds of play.</summary>
        void Load(float seconds = 1f)
        {
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            car = LevelScene.Car;
            player = LevelScene.Player;
            rcc = car.GetComponent<RCC_CarControllerV3>();
            // The seconds run only after the lookups. Tests that need the game's timers already
            // advanced pass more, as the dry-tank test does with 8.
            EngineLoop.RunSeconds(seconds);
        }

        /// <summary>The labels of the interaction buttons the player screen offers.</summary>
        internal static string[] Offered()
        {
            // Each label is the text of the button's first Text child, so a button with no Text
            // makes this throw.
            return LevelScene.Screen<PlayerScreen>().transform.Find("Interactions").GetComponentsInChildren<Button>()
                .Select(b => b.GetComponentInChildren<Text>().text).ToArray();
        }

        /// <summary>A press on the interaction button showing that label.</summary>
        internal static void Interact(string label)
        {
            // First throws when no button shows the label, so an interaction that is not offered
            // fails the test at this point.
            Button button = LevelScene.Screen<PlayerScreen>().transform.Find("Interactions").GetComponentsInChildren<Button>()
                .First(b => b.GetComponentInChildren<Text>().text == label);
            // The press goes through the command host by the button's object name rather than by
            // invoking onClick directly.
            Commands.Run("press " + button.name);
        }

        /// <summary>The EventSystem's part in a drag: only a drag handler is dragged, then dropped on the target.</summary>
        internal static void Drag(GameObject item, GameObject target)
        {
            // An item with no drag handler is left where it is, as it would be under a real
            // pointer.
            if (item.GetComponent<IDragHandler>() == null) return;
            var data = new PointerEventData(null) { pointerDrag = item };
            foreach (var h in item.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            // Drop runs between begin and end drag, so the target handles the drop before the
            // item's end-drag handler runs.
            foreach (var h in target.GetComponents<IDropHandler>()) h.OnDrop(data);
            foreach (var h in item.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            // One frame lets the screens update after the drop.
            EngineLoop.Frame();
        }

        internal static void NoErrors()
        {
            // The message joins every logged error, so a failing test shows them all.
            Assert.True(EngineLoop.Errors.Count == 0, string.Join("\n", EngineLoop.Errors));
        }

        /// <summary>The player walks up to the level's car and gets in.</summary>
        internal static void GetIn()
        {
            // The car's collider is the trigger the player enters, and the frame that follows lets
            // the player screen offer Get in.
            EngineLoop.BeginTrigger(LevelScene.Car.GetComponent<Collider>(), LevelScene.Player.GetComponent<Collider>());
            EngineLoop.Frame();
            Interact("Get in");
        }

        Parameter Fuel { get { return car.ParamSystem.FindParam(ParameterType.Fuel); } }
        static Transform CarScreen(string path) { return LevelScene.Screen<PlayerCarScreen>().transform.Find(path); }

        static string Remark()
        {
            Transform panel = LevelScene.Screen<OverlayScreen>().transform.Find("RemarksPanel");
            // A hidden remarks panel gives null, so a missing remark differs from an empty one.
            return panel.gameObject.activeSelf ? panel.Find("Remark").GetComponent<Text>().text : null;
        }

        [Fact]
        public void GettingInSeatsThePlayerAndGettingOutPutsHimBesideTheCar()
        {
            Load();
            GetIn();

            Assert.Same(car.transform, Camera.main.GetComponent<RCC_CameraOrbit>().target);
            Assert.True(car.transform.Find("Driver").gameObject.activeSelf);
            Assert.True(LevelScene.Screen<PlayerCarScreen>().IsShowed);
            Assert.False(LevelScene.Screen<PlayerScreen>().IsShowed);
            Assert.True(rcc.engineRunning && rcc.canControl && car.PlayerInCar);
            // Load does not touch the tank, so the level's starting fuel shows as 50 of 100.
            Assert.Equal("50/100", CarScreen("CarBars/FuelBar/Fuel").GetComponent<Text>().text);

            Commands.Run("click PlayerCarScreen.GetOutCarClick");
            Assert.Equal(car.transform.Find("SpawnLeft").position, player.transform.position);
            Assert.False(rcc.engineRunning || rcc.canControl || car.PlayerInCar);
            Assert.False(car.transform.Find("Driver").gameObject.activeSelf);
            Assert.Null(Camera.main.GetComponent<RCC_CameraOrbit>().target);
            Assert.True(LevelScene.Screen<PlayerScreen>().IsShowed);
            Assert.False(LevelScene.Screen<PlayerCarScreen>().IsShowed);
            NoErrors();
        }

        /// <summary>
        /// A full-enough tank with nothing broken starts; 0.1 fuel does not; a broken engine does
        /// not; a broken body still does.
        /// </summary>
        [Theory]
        [InlineData(50f, null, true)]
        [InlineData(0.1f, null, false)]
        [InlineData(50f, CarModType.Engine, false)]
        [InlineData(50f, CarModType.Body, true)]
        public void TheEngineStartsOnlyWithFuelAndEveryNeededPart(float fuel, CarModType? broken, bool starts)
        {
            Load(3.5f);
            Fuel.Current = fuel;
            // Durability 0 breaks that part. The body is the one part the engine can run without.
            if (broken != null) car.CarModSystem.FoundItem(broken.Value).Durability = 0f;
            GetIn();

            Assert.Equal(starts, rcc.canControl);
            Assert.Equal(starts, rcc.engineRunning);
            // Only a broken engine lights CheckEngine and gives the broken-car remark; an empty
            // tank does neither.
            bool checkEngine = broken == CarModType.Engine;
            Assert.Equal(checkEngine, CarScreen("CheckEngine").gameObject.activeSelf);
            Assert.Equal(checkEngine, Remark() == "The car is broken.");

            Commands.Run("click PlayerCarScreen.GetOutCarClick");
            // Getting out leaves the engine off in every case, including when it never started.
            Assert.False(rcc.engineRunning);
        }

        [Fact]
        public void DrivingBurnsFuelWearsThePartsAndSavesWhereTheCarIs()
        {
            Load();
            GetIn();
            // 7 parts of power 10: the CarConfig's base values plus 70 times their coefficients.
            Assert.Equal(300f + 70f * 10f, rcc.engineTorque);
            Assert.Equal(1000f + 70f * 10f, rcc.brakeTorque);
            Assert.Equal(40f + 70f, rcc.maxspeed);
            // This is the live save data; the positions checked below must have been written into
            // it during the drive.
            GameData data = DataManager.Instance.GetCurrentData;
            Vector3 start = car.transform.position;

            // Gas for 4 s, the brake for 1 s (it burns fuel too), then the car rolls to a stop.
            Input.SetAxis("Vertical", 1f);
            EngineLoop.RunSeconds(4);
            // Four seconds of gas take 50 to 46, one unit of fuel a second.
            Assert.Equal(46f, Fuel.Current, 2);
            // Every socket wears 0.5 a second (100 to 98 in 4 s), and the health bar shows the
            // same 98.
            Assert.All(car.CarModSystem.Sockets, s => Assert.Equal(98f, s.CurrentItem.Durability, 2));
            Assert.Equal("46/100", CarScreen("CarBars/FuelBar/Fuel").GetComponent<Text>().text);
            Assert.Equal("98/100", CarScreen("CarBars/CarHealthBar/CarHealth").GetComponent<Text>().text);
            Input.SetAxis("Vertical", -1f);
            EngineLoop.RunSeconds(1);
            // One second of brake burns one more unit, giving 45.
            Assert.Equal(45f, Fuel.Current, 2);
            Input.SetAxis("Vertical", 0f);
            Play.RunUntil(() => rcc.speed == 0f, 10f);
            // Rolling with no pedal burns nothing, so the tank stays at 45 once the car stops.
            Assert.Equal(45f, Fuel.Current, 2);

            Vector3 driven = car.transform.position - start;
            Assert.InRange(driven.magnitude, 20f, 40f);
            // Precision 0 rounds the angle to whole degrees, so the car must have gone straight
            // along its own forward.
            Assert.Equal(0f, Vector3.Angle(driven, car.transform.forward), 0);
            Assert.InRange(Vector3.Distance(data.playerCarData.position, car.transform.position), 0f, 2f);
            // The save puts the player at the car's SpawnLeft point while he drives, so a reload
            // places him beside the car.
            Assert.InRange(Vector3.Distance(data.playerData.position, car.transform.Find("SpawnLeft").position), 0f, 2f);

            RCC_CameraOrbit orbit = Camera.main.GetComponent<RCC_CameraOrbit>();
            float near = orbit.distance;
            Commands.Run("click PlayerCarScreen.ChangeCameraClick");
            Assert.NotEqual(near, orbit.distance);
            Commands.Run("click PlayerCarScreen.ChangeCameraClick");
            // The camera button toggles between two distances, so a second click restores the
            // first.
            Assert.Equal(near, orbit.distance);
            Commands.Run("click PlayerCarScreen.GetOutCarClick");
            Assert.Equal(car.transform.Find("SpawnLeft").position, player.transform.position);
            NoErrors();
        }

        [Fact]
        public void RunningDryStopsTheEngineAndAGasCanFromTheCarContainerRefuelsIt()
        {
            // The low fuel remark waits 10 s from the start; the story reminder shows at 5 s.
            Load(8f);
            // The last burn leaves less than a thousandth in the tank, and that too is burnt.
            Fuel.Current = 2.0005f;
            GetIn();
            Input.SetAxis("Vertical", 1f);
            EngineLoop.RunSeconds(2.5f);
            // With 1 unit burnt a second, 2.5 s of gas use the 2.0005 units and the tank ends at 0
            // to three places.
            Assert.Equal(0f, Fuel.Current, 3);
            Assert.False(rcc.engineRunning);
            // 8 s of Load plus 2.5 s of driving passes the 10 s the low fuel remark waits.
            Assert.Equal("The tank is almost empty.", Remark());

            Input.SetAxis("Vertical", 0f);
            Commands.Run("click PlayerCarScreen.GetOutCarClick");
            // GetIn's trigger contact with the car was never ended, so Get in is offered again
            // without a new BeginTrigger.
            Interact("Get in");
            Assert.False(rcc.engineRunning);
            Commands.Run("click PlayerCarScreen.GetOutCarClick");
            player.Inventory.Bag.AddDefaultItem("Consumed.GasCan", 1);
            // The contact with the car's container is what makes the player screen offer Search.
            EngineLoop.BeginTrigger(car.Carrier.GetComponent<Collider>(), player.GetComponent<Collider>());
            EngineLoop.Frame();
            Interact("Search");
            ItemsScreen screen = LevelScene.Screen<ItemsScreen>();
            GameObject refuel = screen.transform.Find("CarPanel/RefuelButton").gameObject;
            // The refuel button stays hidden while the car's container holds no gas can.
            Assert.False(refuel.activeSelf);

            // The first filled socket in the player's items is taken to be the gas can just added.
            GUIInventorySocket can = screen.transform.Find("PlayerItems").GetComponent<GUIItemContainer>().Items.First(s => s.CurrentItem != null);
            Drag(can.ItemIcon.gameObject, screen.transform.Find("ContainerItems").gameObject);
            Assert.True(refuel.activeSelf);
            Commands.Run("click GUICarAddPanel.RefuelButtonClick");
            // One can takes an empty tank to 30, uses up the can and does not start the engine.
            Assert.Equal(30f, Fuel.Current, 3);
            Assert.False(rcc.engineRunning);
            Assert.True(car.Carrier.IsEmpty());
            Assert.False(refuel.activeSelf);
            Assert.Equal("30/100", screen.transform.Find("CarPanel/FuelBar/Fuel").GetComponent<Text>().text);

            Commands.Run("click ItemsScreen.BackButtonClick");
            Commands.Run("wait 0.5");
            Interact("Get in");
            // With 30 units in the tank, the engine now starts on getting in.
            Assert.True(rcc.engineRunning);
            NoErrors();
        }

        [Fact]
        public void TheCarRollsOnWhenThePausedGameResumes()
        {
            Load();
            GetIn();
            Input.SetAxis("Vertical", 1f);
            Play.RunUntil(() => rcc.speed >= 20f, 3f);
            Input.SetAxis("Vertical", 0f);
            Commands.Run("key Escape");
            Vector3 at = car.transform.position;
            float speed = rcc.speed;
            EngineLoop.RunSeconds(1);
            // While paused the car does not move at all, so its position is checked for exact
            // equality.
            Assert.Equal(at, car.transform.position);
            Commands.Run("click PauseScreen.BackClick");
            // After resuming, the car keeps its speed within 1 of the speed it had when paused,
            // rather than starting from rest.
            Assert.InRange(rcc.speed, speed - 1f, speed);
            NoErrors();
        }

        EnemyControl PatrolEnemy()
        {
            return GameObject.Find("EnemyPatrolZone").GetComponentInChildren<EnemyControl>();
        }

        [Fact]
        public void HitsWearTheBodyFirstThenARandomPartUntilOneCracksAndStopsTheEngine()
        {
            Load();
            GetIn();
            EnemyControl enemy = PatrolEnemy();
            // The sight zone is entered before the attack zone, so the enemy first sees the car
            // and then can strike it.
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), car.GetComponent<Collider>());
            EngineLoop.BeginTrigger(enemy.transform.Find("AttackZone").GetComponent<Collider>(), car.GetComponent<Collider>());
            CarModItem body = car.CarModSystem.FoundItem(CarModType.Body);
            CarModItem[] parts = car.CarModSystem.Sockets.Select(s => s.CurrentItem).Where(i => i != body).ToArray();

            // The enemy's swings, one on each of its cooldowns.
            Play.RunUntil(() => body.Durability < 100f, 3f);
            // One swing takes 5 to 10 from the body.
            Assert.InRange(body.Durability, 90f, 95f);
            // The car's health parameter follows the body's durability.
            Assert.Equal(body.Durability, car.ParamSystem.FindParam(ParameterType.HealthLevel).Current);
            Assert.All(parts, p => Assert.Equal(100f, p.Durability));

            // At 1, the next swing breaks the body.
            body.Durability = 1f;
            Play.RunUntil(() => body.Durability == 0f, 3f);
            // A broken body still leaves the engine running.
            Assert.True(rcc.engineRunning);
            Play.RunUntil(() => parts.Any(p => p.Durability < 100f), 3f);
            // Once the body is broken, each swing wears exactly one of the other parts.
            Assert.Single(parts, p => p.Durability < 100f);

            foreach (CarModItem part in parts) part.Durability = 1f;
            // With every part at 1, the next swing breaks one part, and that stops the engine.
            Play.RunUntil(() => !rcc.engineRunning, 3f);
            Assert.False(rcc.engineRunning);
            Assert.Single(parts, p => p.Durability == 0f);
            Assert.True(CarScreen("CheckEngine").gameObject.activeSelf);
            NoErrors();
        }

        /// <summary>The physics engine's contacts as the level's car meets the victim: the Ram trigger, then the collision; the speed it met it at.</summary>
        internal static float Ram(Component victim)
        {
            PlayerCarControl car = LevelScene.Car;
            EngineLoop.BeginTrigger(car.transform.Find("Ram").GetComponent<Collider>(), victim.GetComponent<Collider>());
            // The speed is read after the trigger's frame and before the collision, so it is the
            // speed at impact.
            EngineLoop.Frame();
            float speed = car.GetComponent<RCC_CarControllerV3>().speed;
            // The collision is delivered by calling OnCollisionEnter on the car, with a Collision
            // built from the victim's object.
            EngineLoop.Call(car, "OnCollisionEnter", new Collision(victim.gameObject));
            return speed;
        }

        [Fact]
        public void RammingAnEnemyAtSpeedDamagesAndStunsItUntilItPatrolsAgain()
        {
            Load();
            GetIn();
            EnemyControl enemy = PatrolEnemy();
            Parameter health = enemy.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            Input.SetAxis("Vertical", 1f);
            Play.RunUntil(() => rcc.speed >= 20f, 3f);

            float speed = Ram(enemy);
            Input.SetAxis("Vertical", 0f);
            // The car's Damage range 20..60 by where the speed lies in the ram range 10..40.
            Assert.Equal(100f - (20f + 40f * (speed - 10f) / 30f), health.Current, 3);
            // While stunned, the enemy's rigidbody is left to physics and its own movement is
            // switched off.
            Assert.False(enemy.GetComponent<Rigidbody>().isKinematic);
            Assert.False(enemy.GetComponent<EnemyMoveControl>().enabled);
            EngineLoop.RunSeconds(0.5f);
            Assert.False(enemy.GetComponent<EnemyPatrol>().enabled);
            EngineLoop.RunSeconds(2f);
            Assert.True(enemy.GetComponent<EnemyMoveControl>().enabled);
            // By 2.5 s after the ram, both movement and patrol are back on.
            Assert.True(enemy.GetComponent<EnemyPatrol>().enabled);

            // Above the ram range the damage is the most the car does.
            float left = health.Current;
            Input.SetAxis("Vertical", 1f);
            Play.RunUntil(() => rcc.speed >= 45f, 5f);
            Assert.True(Ram(enemy) >= 45f);
            // At 45, above the 40 top of the ram range, the damage stays at the 60 maximum.
            Assert.Equal(left - 60f, health.Current, 3);
            NoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoRamBelowTheMinimumSpeedNorOnAFriend(bool friend)
        {
            Load();
            GetIn();
            Component victim = friend ? player : PatrolEnemy();
            Parameter health = victim.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            // An enemy met below 10 km/h; the driver who jumped out of the car rolling at 30.
            Input.SetAxis("Vertical", 1f);
            // The enemy is met from just 8 km/h up; the car carrying the friend is first brought
            // to 30 before he gets out.
            Play.RunUntil(() => rcc.speed >= (friend ? 30f : 8f), 5f);
            Input.SetAxis("Vertical", 0f);
            if (friend) Commands.Run("click PlayerCarScreen.GetOutCarClick");

            // The enemy is hit at 8 to 9.9 km/h, under the 10 minimum. The empty car rolls into
            // its friend at 25 to 30.
            Assert.InRange(Ram(victim), friend ? 25f : 8f, friend ? 30f : 9.9f);
            // Neither case deals any damage.
            Assert.Equal(100f, health.Current);
            NoErrors();
        }
    }
}
