/*
 * Checks three components on objects built in the test. PoolManager hands out inactive copies and
 * grows only when allowed, CombineMeshes merges child meshes by material, and EnableNearPlayer
 * plays particles only within range of the player and away from home. Fields are set through Boot
 * before each object is activated, so the components' start-up code sees them; time then advances
 * through EngineLoop.
 */
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SmallComponentsTests : GameTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PoolHandsOutFreeObjectsAndGrowsOnlyWhenAllowed(bool canGrow)
        {
            var bullet = new GameObject("Bullet");
            // A pool of 2 copies of the bullet object, with canGrow taken from the row.
            PoolManager pool = Boot.Add<PoolManager>("Pool", null, ("pooledObject", bullet), ("pooledAmount", 2), ("canGrow", canGrow));
            EngineLoop.Frame();

            // A handed-out copy is inactive, and activating it marks it as taken. With both copies
            // active, the third request gets null unless growth is allowed, in which case it gets
            // a new object that is already active. Deactivating the first copy returns it to the
            // pool, so the next request hands it out again.
            GameObject first = pool.GetPooledObject();
            Assert.False(first.activeSelf);
            first.SetActive(true);
            GameObject second = pool.GetPooledObject();
            Assert.NotSame(first, second);
            second.SetActive(true);

            GameObject third = pool.GetPooledObject();
            Assert.Equal(canGrow, third != null);
            if (canGrow) Assert.True(third.activeSelf);
            first.SetActive(false);
            Assert.Same(first, pool.GetPooledObject());
            Assert.Same(pool, PoolManager.current);
        }

        [Fact]
        public void CombineMeshesMakesOneMeshPerMaterialAndHidesTheOriginals()
        {
            Material rock = new Material((Shader)null) { name = "rock" }, moss = new Material((Shader)null) { name = "moss" };
            var rocks = new GameObject("Rocks");
            rocks.SetActive(false);
            // Three pieces use rock, moss and rock. The expectation is two enabled "Combined mesh"
            // renderers, ordered rock then moss, with every original piece's renderer disabled.
            foreach (Material material in new[] { rock, moss, rock })
            {
                var piece = new GameObject("Piece");
                piece.transform.SetParent(rocks.transform, false);
                piece.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                piece.AddComponent<MeshRenderer>().material = material;
            }
            rocks.AddComponent<CombineMeshes>();
            rocks.SetActive(true);
            EngineLoop.Frame();

            MeshRenderer[] renderers = rocks.GetComponentsInChildren<MeshRenderer>();
            Assert.All(renderers.Where(r => r.name == "Piece"), r => Assert.False(r.enabled));
            Assert.Equal(new[] { rock, moss }, renderers.Where(r => r.name == "Combined mesh" && r.enabled).Select(r => r.sharedMaterial));
        }

        [Fact]
        public void ParticlesPlayOnlyNearThePlayerAndStopAtHomeWhenOffByHome()
        {
            Level level = LevelScene.Load();
            var smoke = new GameObject("ChimneySmoke");
            smoke.SetActive(false);
            ParticleSystem particles = new GameObject("Particles").AddComponent<ParticleSystem>();
            particles.transform.SetParent(smoke.transform, false);
            EnableNearPlayer near = smoke.AddComponent<EnableNearPlayer>();
            // Checks every 0.5 s within 10 units. Placed 3 units from the player, the smoke plays
            // after 0.6 s, which covers one check.
            Boot.Set(near, "checkPeriodSec", 0.5f);
            Boot.Set(near, "appearDistance", 10f);
            Boot.Set(near, "offByHome", true);
            smoke.transform.position = level.PlayerTransform.position + new Vector3(3, 0, 0);
            smoke.SetActive(true);

            EngineLoop.RunSeconds(0.6f);
            Assert.True(particles.isPlaying);
            Collider home = GameObject.Find("HomeZone").GetComponent<Collider>(), detector = level.Player.transform.Find("ZoneDetector").GetComponent<Collider>();
            // Entering the home trigger stops the particles because offByHome is set, and leaving
            // starts them again. Moving 30 units away stops them.
            EngineLoop.BeginTrigger(home, detector);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(level.Player.IsHome);
            Assert.False(particles.isPlaying);
            EngineLoop.EndTrigger(home, detector);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(particles.isPlaying);
            smoke.transform.position = level.PlayerTransform.position + new Vector3(30, 0, 0);
            EngineLoop.RunSeconds(0.6f);
            Assert.False(particles.isPlaying);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
