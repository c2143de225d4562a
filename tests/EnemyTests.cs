/*
 * Tests Level1's enemies by simulating collider contact and reading their state. State reports the
 * StateType of the first enabled EnemyState component, or null when none is enabled, as happens
 * while paused. Enter loads the level and runs 1.1 seconds. ZoneEnemy is the patrol zone's first
 * enemy, including inactive ones. Place creates a separate enemy, with its fields set before it
 * wakes. Triggers are started and ended between SightZone, AttackZone, the player's Weapon or the
 * car's Ram and a body. The checks cover state changes, the battle flag and music log, attack
 * timing, the zone's spawning and distance culling, loot and the removal of bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Enemies in Level1: patrol, chase and attack, the patrol zone's spawns and culling, damage, death and loot.</summary>
    public class EnemyTests : GameTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EnemyPatrolsChasesWhatItSeesAndHitsItOnItsCooldown(bool car)
        {
            // With car set, the player gets in first, and the enemy's target becomes the car.
            Level level = Enter();
            EnemyControl enemy = ZoneEnemy();
            if (car)
            {
                EngineLoop.BeginTrigger(LevelScene.Car.GetComponent<Collider>(), level.Player.GetComponent<CapsuleCollider>());
                EngineLoop.Frame();
                CarTests.Interact("Get in");
                Assert.True(LevelScene.Car.IsActived);
            }
            else
            {
                // It walks to one of the zone's three points, stays a while, then on to a neighbouring one.
                List<int> reached = Round(enemy, 2);
                // Two points, and their indices differ by 1: for example 0 then 1, or 2 then 1.
                // Going from 0 to 2 would fail.
                Assert.Equal(2, reached.Count);
                Assert.Equal(1, Math.Abs(reached[0] - reached[1]));
            }
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            Component target = car ? LevelScene.Car : (Component)level.Player;
            Collider body = target.GetComponent<Collider>();
            ParametersSystem targetParams = target.GetComponent<ParametersSystem>();
            GameObject bar = enemy.transform.Find("HealthBar").gameObject;
            // Within 3 frames of the sight trigger, the enemy must be chasing, the battle flag
            // set, battleMusic logged and the health bar shown.
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), body);
            string log = Logged(() => EngineLoop.RunFrames(3));
            Assert.Equal(EnemyStateType.Chase, State(enemy));
            Assert.True(level.BattleManager.IsBattleNow);
            Assert.Contains("Music: battleMusic", log);
            Assert.True(bar.activeSelf);

            // Runs up to 1000 frames until the enemy is within 1 m of its target.
            for (int f = 0; f < 1000 && Vector3.Distance(enemy.transform.position, target.transform.position) > 1f; f++) EngineLoop.Frame();
            Assert.True(Vector3.Distance(enemy.transform.position, target.transform.position) <= 1f);
            Collider reach = enemy.transform.Find("AttackZone").GetComponent<Collider>();
            // Entering the AttackZone switches the enemy to Attack, and animator layer 0 plays its
            // Attack state.
            EngineLoop.BeginTrigger(reach, body);
            EngineLoop.RunFrames(3);
            Assert.Equal(EnemyStateType.Attack, State(enemy));
            Animator animator = enemy.GetComponent<Animator>();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"));

            // A swing hits halfway; the next comes after the swing's end and the 1.5 s cooldown.
            Func<float> health = () => targetParams.FindParam(ParameterType.HealthLevel).Current;
            float before = health();
            // The first hit must land within 1 second and take 5 to 10 health.
            Play.RunUntil(() => health() < before, 1f);
            Assert.InRange(before - health(), 5f, 10f);
            float hitAt = Time.time;
            before = health();
            // 0.6 seconds after a hit the enemy waits out its cooldown. The next hit falls 2.4 to
            // 2.6 seconds later, which fits a swing of about 1 second: 0.5 + 1.5 + 0.5.
            EngineLoop.RunSeconds(0.6f);
            Assert.True(animator.GetBool("waitAttack"));
            Play.RunUntil(() => health() < before, 3f);
            Assert.InRange(Time.time - hitAt, 2.4f, 2.6f);

            // Leaving reach returns the enemy to Chase. Leaving sight brings back Patrol within a
            // second, ends the battle, logs backMusic and hides the bar.
            EngineLoop.EndTrigger(reach, body);
            EngineLoop.RunFrames(3);
            Assert.Equal(EnemyStateType.Chase, State(enemy));
            EngineLoop.EndTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), body);
            log = Logged(() => EngineLoop.RunSeconds(1));
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            Assert.False(level.BattleManager.IsBattleNow);
            Assert.Contains("Music: backMusic", log);
            Assert.False(bar.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>The zone's points that the enemy reaches in turn, up to the given count, within 50 s.</summary>
        static List<int> Round(EnemyControl enemy, int count)
        {
            // Up to 2500 frames, which is 50 seconds at 0.02 seconds per frame. FirstOrDefault
            // with -1 reports no point within 1.05 m. A point is recorded only if it differs from
            // the last one, so waiting at a point counts once, while going A, B, A counts three
            // times.
            var reached = new List<int>();
            for (int f = 0; f < 2500 && reached.Count < count; f++)
            {
                EngineLoop.Frame();
                int near = Enumerable.Range(0, 3).FirstOrDefault(i => Vector3.Distance(Zone.transform.Find("P" + i).position, enemy.transform.position) < 1.05f, -1);
                if (near >= 0 && (reached.Count == 0 || reached[reached.Count - 1] != near)) reached.Add(near);
            }
            return reached;
        }

        [Fact]
        public void EnemyThatLosesWhatItChasedFromAPointGoesOnWithItsRound()
        {
            Level level = Enter();
            EnemyControl enemy = ZoneEnemy();
            // After one point, the enemy chases for a second and loses its target. It must then go
            // on to reach two more points rather than stall.
            Assert.Single(Round(enemy, 1));
            EngineLoop.RunFrames(5);
            See(enemy);
            EngineLoop.RunSeconds(1);
            EngineLoop.EndTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), level.Player.GetComponent<CapsuleCollider>());
            EngineLoop.RunFrames(3);
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            // Its new path is still pending while the chase's is followed; it waits for the new end point.
            Assert.Equal(2, Round(enemy, 2).Count);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void RamThatMissesGivesTheEnemyBackToItsAgent()
        {
            Level level = Enter();
            EnemyControl enemy = ZoneEnemy();
            CarTests.GetIn();
            // Full throttle until the car reaches a speed of 20 or more within 3 seconds, then
            // release.
            Input.SetAxis("Vertical", 1f);
            Play.RunUntil(() => LevelScene.Car.GetComponent<RCC_CarControllerV3>().speed >= 20f, 3f);
            Input.SetAxis("Vertical", 0f);
            // The Ram trigger meets the enemy, but no collision follows.
            Collider ram = LevelScene.Car.transform.Find("Ram").GetComponent<Collider>(), body = enemy.GetComponent<Collider>();
            EngineLoop.BeginTrigger(ram, body);
            EngineLoop.Frame();
            EngineLoop.EndTrigger(ram, body);
            Rigidbody rigidbody = enemy.GetComponent<Rigidbody>();
            // Right after the ram contact, physics moves the body. By 0.6 seconds it is kinematic
            // again, and during the next 0.5 seconds it moves, back under its agent.
            Assert.False(rigidbody.isKinematic);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(rigidbody.isKinematic);
            Vector3 at = enemy.transform.position;
            EngineLoop.RunSeconds(0.5f);
            Assert.NotEqual(at, enemy.transform.position);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PatrolZoneWithAHighSpawnChanceRuns()
        {
            // The prefab's field is set before Enter loads the level.
            Boot.Set(Resources.Load<GameObject>("Prefabs/EnemyPatrolZone").GetComponent<EnemyPatrolZone>(), "spawnEnemyChance", 0.99f);
            Enter();
            Assert.True(ZoneEnemy().gameObject.activeSelf);
            Assert.Equal(EnemyStateType.Patrol, State(ZoneEnemy()));
        }

        [Fact]
        public void PatrolZonePausesItsEnemyPast50mAndHidesItPast80m()
        {
            // The zone's slots all filled by its placed enemy.
            Boot.Set(Resources.Load<GameObject>("Prefabs/EnemyPatrolZone").GetComponent<EnemyPatrolZone>(), "maxCountEnemies", 1);
            Level level = Enter();
            EnemyControl enemy = ZoneEnemy();
            Transform player = level.Player.transform;
            Assert.True(enemy.gameObject.activeSelf);
            Assert.Equal(EnemyStateType.Patrol, State(enemy));

            // At 60 m, which is past 50 m but within 80 m, the enemy is paused with no state and
            // its animator at speed 0, and it stays put for 2 seconds.
            Vector3 at = enemy.transform.position;
            player.position = at + new Vector3(0, 0, -60);
            EngineLoop.RunSeconds(1);
            Assert.True(enemy.IsPaused);
            Assert.Null(State(enemy));
            Assert.Equal(0f, enemy.GetComponent<Animator>().speed);
            at = enemy.transform.position;
            EngineLoop.RunSeconds(2);
            Assert.Equal(at, enemy.transform.position);

            // At 90 m it is deactivated. Back at 2 m it wakes and patrols, and the zone still
            // holds exactly one enemy, so no spawn took place.
            player.position = at + new Vector3(0, 0, -90);
            EngineLoop.RunSeconds(1);
            Assert.False(enemy.gameObject.activeSelf);
            player.position = at + new Vector3(0, 0, -2);
            EngineLoop.RunSeconds(2);
            Assert.True(enemy.gameObject.activeSelf);
            Assert.False(enemy.IsPaused);
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            Assert.Single(Zone.GetComponentsInChildren<EnemyControl>(true));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PatrolZoneSpawnsItsMissingEnemiesOnTheGroundAndReplacesTheDeadAfterItsInterval()
        {
            // Two slots, one placed enemy; the dead respawn after 6 s.
            Boot.Set(Resources.Load<GameObject>("Prefabs/EnemyPatrolZone").GetComponent<EnemyPatrolZone>(), "respawnIntervalMin", 0.1f);
            Enter();
            // Waits up to 3 seconds for the zone to hold two enemies, counting inactive ones.
            // Index 1 comes after the placed enemy.
            Play.RunUntil(() => Zone.GetComponentsInChildren<EnemyControl>(true).Length == 2, 3f);
            EnemyControl spawned = Zone.GetComponentsInChildren<EnemyControl>(true)[1];
            AssertOnTheGroundAndPatrolling(spawned);

            // The dead body stays for 5 seconds and is gone within 3 seconds more. The last child
            // is then a new enemy, different from the placed one.
            Kill(spawned);
            EngineLoop.RunSeconds(5);
            Assert.True(spawned != null);
            Play.RunUntil(() => spawned == null, 3f);
            Assert.True(spawned == null);
            EnemyControl replacement = Zone.GetComponentsInChildren<EnemyControl>(true).Last();
            Assert.NotSame(ZoneEnemy(), replacement);
            AssertOnTheGroundAndPatrolling(replacement);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>The zone's line down from 50 m above a point within its radius met the terrain; the agent patrols from there.</summary>
        static void AssertOnTheGroundAndPatrolling(EnemyControl enemy)
        {
            Vector3 at = enemy.transform.position, offset = at - Zone.transform.position;
            // Its height is 0 and it stands within 15 m horizontally of the zone's centre. Within
            // 3 frames it is patrolling and its agent has a path.
            Assert.Equal(0f, at.y);
            Assert.True(new Vector2(offset.x, offset.z).magnitude <= 15f);
            EngineLoop.RunFrames(3);
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            Assert.True(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath);
        }

        [Fact]
        public void KilledEnemyLeavesLootWithACarPartToRobAndItsBodyGoesAfterThreeMinutes()
        {
            Level level = Enter();
            // A hostile enemy placed 2 m along z from the player.
            EnemyControl enemy = Place(level.Player.transform.position + new Vector3(0, 0, 2), false);
            bool robbed = false;
            enemy.AddRobbedEvent(e => robbed = true);
            Kill(enemy);
            Assert.False(enemy.IsActived);
            // Death deactivates the enemy and disables every collider on it.
            Assert.All(enemy.GetComponents<Collider>(), c => Assert.False(c.enabled));

            ItemContainer loot = enemy.transform.Find("Loot").GetComponent<ItemContainer>();
            Assert.True(loot.gameObject.activeSelf);
            // The loot holds exactly one car part, and its durability and first changed parameter
            // fall within the config ranges for its mod type. A consumed item is there too.
            CarModItem part = loot.GetSockets().Select(s => s.CurrentItem).OfType<CarModItem>().Single();
            var config = Resources.Load<OffroadSurvival.Config.AllItemsConfig>("Configs/AllItemsConfig").carModItems.items.Single(c => c.modType == part.ModType);
            Assert.InRange(part.Durability, config.minDurability, config.maxDurability);
            Assert.InRange(part.ChangedParams[0].paramValue, config.minPower, config.maxPower);
            Assert.Contains(loot.GetSockets(), s => s.CurrentItem is ConsumedItem);

            EngineLoop.BeginTrigger(loot.GetComponent<Collider>(), level.Player.GetComponent<CapsuleCollider>());
            EngineLoop.Frame();
            CarTests.Interact("Search");
            Assert.True(LevelScene.Screen<ItemsScreen>().IsShowed);
            Commands.Run("click ItemsScreen.TakeAll");
            Commands.Run("click ItemsScreen.BackButtonClick");
            // Taking everything and closing the screen fires the robbed event and removes the
            // loot. The player then holds one of that part.
            Assert.True(robbed);
            Assert.True(loot == null);
            Assert.Equal(1, level.Player.GetComponentInChildren<PlayerInventory>().GetComponent<ItemContainer>().GetItemsCount(part));

            // The body is still there at 179 seconds and gone by 181 seconds.
            EngineLoop.RunSeconds(179);
            Assert.True(enemy != null);
            EngineLoop.RunSeconds(2);
            Assert.True(enemy == null);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void NeutralEnemyTurnsHostileOnlyWhenHurtAndImmortalOrDeadOnesTakeNoDamage()
        {
            Level level = Enter();
            EnemyControl enemy = Place(level.Player.transform.position + new Vector3(0, 0, 2), true);
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), level.Player.GetComponent<CapsuleCollider>());
            EngineLoop.RunFrames(3);
            // A neutral enemy keeps patrolling when it sees the player.
            Assert.Equal(EnemyStateType.Patrol, State(enemy));
            Parameter health = enemy.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            ParticleSystem blood = enemy.transform.Find("Blood").GetComponent<ParticleSystem>();

            enemy.IsImmortal = true;
            Hit(enemy, 1);
            // While immortal, a blow leaves health at 100, draws no blood and does not change its
            // state.
            Assert.Equal(100f, health.Current);
            Assert.False(blood.isPlaying);
            Assert.Equal(EnemyStateType.Patrol, State(enemy));

            enemy.IsImmortal = false;
            // Once mortal, a single blow hurts it, makes it bleed, starts a chase and starts a
            // battle.
            Hit(enemy, 1);
            Assert.True(health.Current < 100f);
            Assert.True(blood.isPlaying);
            Assert.Equal(EnemyStateType.Chase, State(enemy));
            Assert.True(level.BattleManager.IsBattleNow);

            Kill(enemy);
            Assert.False(level.BattleManager.IsBattleNow);
            blood.Stop();
            // Damage to the dead enemy does not restart the blood, which was stopped by hand, and
            // does not bring back the battle.
            enemy.ReceiveDamage(10f);
            EngineLoop.RunFrames(2);
            Assert.False(blood.isPlaying);
            Assert.False(level.BattleManager.IsBattleNow);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void BattleMusicPlaysFromTheFirstEnemyInBattleUntilTheLastLeaves()
        {
            Level level = Enter();
            Vector3 at = level.Player.transform.position;
            EnemyControl first = Place(at + new Vector3(0, 0, 3), false), second = Place(at + new Vector3(3, 0, 0), false);
            string log = Logged(() =>
            {
                See(first);
                See(second);
            });
            // Two enemies that both see the player log battleMusic only once.
            Assert.Single(log.Split('\n'), line => line.Contains("Music: battleMusic"));
            // Killing one enemy keeps the battle going. Only the last kill ends it and logs
            // backMusic.
            log = Logged(() => Kill(first));
            Assert.True(level.BattleManager.IsBattleNow);
            Assert.DoesNotContain("Music: backMusic", log);
            log = Logged(() => Kill(second));
            Assert.False(level.BattleManager.IsBattleNow);
            Assert.Contains("Music: backMusic", log);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void PausedGameFreezesEnemiesAndTheZoneWakesThemOnlyOnResume()
        {
            Level level = Enter();
            EnemyControl enemy = ZoneEnemy();
            See(enemy);
            // Escape opens the pause screen. For 2 seconds the enemy has no state, does not move
            // and its animator stays at speed 0. An enemy placed during the pause starts paused.
            Commands.Run("key Escape");
            Assert.True(LevelScene.Screen<PauseScreen>().IsShowed);
            Vector3 at = enemy.transform.position;
            EngineLoop.RunSeconds(2);
            Assert.True(enemy.IsPaused);
            Assert.Null(State(enemy));
            Assert.Equal(at, enemy.transform.position);
            Assert.Equal(0f, enemy.GetComponent<Animator>().speed);
            EnemyControl late = Place(level.Player.transform.position + new Vector3(0, 0, 3), false);
            Assert.True(late.IsPaused);

            Commands.Run("key Escape");
            // A second Escape resumes the game. Within a second the enemy chases again and is
            // closer to the player than when it froze, and the late enemy patrols.
            Assert.False(GUIController.Instance.IsGamePaused);
            EngineLoop.RunSeconds(1);
            Assert.False(enemy.IsPaused);
            Assert.Equal(EnemyStateType.Chase, State(enemy));
            Assert.True(Vector3.Distance(enemy.transform.position, level.Player.transform.position) < Vector3.Distance(at, level.Player.transform.position));
            Assert.Equal(EnemyStateType.Patrol, State(late));
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>The enemy's sight meets the player, and it takes a few frames to react.</summary>
        static void See(EnemyControl enemy)
        {
            EngineLoop.BeginTrigger(enemy.transform.Find("SightZone").GetComponent<Collider>(), LevelScene.Player.GetComponent<CapsuleCollider>());
            EngineLoop.RunFrames(3);
            Assert.Equal(EnemyStateType.Chase, State(enemy));
        }

        /// <summary>An enemy placed in the level outside any patrol zone, set up before it wakes.</summary>
        static EnemyControl Place(Vector3 position, bool neutral)
        {
            var holder = new GameObject("Enemies");
            // Unity runs an instantiated child's Awake only once its parent becomes active, so
            // neutralNpc is set before the enemy wakes. Two frames then run after activation.
            holder.SetActive(false);
            EnemyControl enemy = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemy"), holder.transform).GetComponent<EnemyControl>();
            enemy.transform.position = position;
            Boot.Set(enemy, "neutralNpc", neutral);
            holder.SetActive(true);
            EngineLoop.RunFrames(2);
            return enemy;
        }

        /// <summary>The player's blows (taps of the attack button) with the enemy in the weapon's reach.</summary>
        static void Hit(EnemyControl enemy, int blows)
        {
            Collider weapon = LevelScene.Player.transform.Find("Weapon").GetComponent<Collider>(), body = enemy.GetComponent<Collider>();
            EngineLoop.BeginTrigger(weapon, body);
            // Swings are taken only while the enemy is still active, so the loop stops at its
            // death.
            for (int i = 0; i < blows && enemy.IsActived; i++) Play.Swing();
            EngineLoop.EndTrigger(weapon, body);
            EngineLoop.Frame();
        }

        /// <summary>The last blow, on an enemy with 1 health left.</summary>
        static void Kill(EnemyControl enemy)
        {
            // Setting health to 1 means a single blow kills.
            enemy.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel).Current = 1f;
            Hit(enemy, 1);
            Assert.False(enemy.IsActived);
        }

        /// <summary>The Level1 enemy patrols around (30,0,0) and the player starts at (5,0,-15).</summary>
        static Level Enter()
        {
            Level level = LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            EngineLoop.RunSeconds(1.1f);
            return level;
        }

        static EnemyPatrolZone Zone { get { return LevelScene.Find<EnemyPatrolZone>("EnemyPatrolZone"); } }

        static EnemyControl ZoneEnemy()
        {
            // true includes inactive children, so the enemy is found even while culled.
            return Zone.GetComponentInChildren<EnemyControl>(true);
        }

        static EnemyStateType? State(EnemyControl enemy)
        {
            return enemy.GetComponents<EnemyState>().FirstOrDefault(s => s.enabled)?.StateType;
        }
    }
}
