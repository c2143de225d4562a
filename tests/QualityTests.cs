/*
 * Checks that a device memory figure, given through an environment variable, sets the quality tier
 * and texture limit when the menu boots, and that a later menu load sets the camera and fog
 * distances for that tier. It also checks that terrain swaps to its high-quality shader when
 * OpenGL ES 3 is reported. The tests change process-wide state: an environment variable and the
 * static render settings. The class's own Dispose therefore puts both back before calling the
 * shared teardown.
 */
using System;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class QualityTests : GameTest, IDisposable
    {
        /// <summary>
        /// The explicit interface method clears the memory variable and turns fog off, then calls
        /// the inherited Dispose. Without this, the next test would boot with the last memory
        /// figure and fog state.
        /// </summary>
        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("OFFROAD_DEVICE_MEMORY_MB", null);
            RenderSettings.fog = false;
            Dispose();
        }

        /// <summary>
        /// The rows trace the thresholds: 1024 MB gives Low, 1600 MB still gives Middle and 1601 MB
        /// gives High. In the last row fog is off and the distances stay at the 1 and 2 seeded
        /// below, so distances are written only when fog is on.
        /// </summary>
        [Theory]
        [InlineData(1024, true, DevicePowerLevel.Low, 2, 60f, 35f, 55f)]
        [InlineData(1600, true, DevicePowerLevel.Middle, 1, 80f, 55f, 75f)]
        [InlineData(1601, true, DevicePowerLevel.High, 0, 100f, 65f, 95f)]
        [InlineData(1601, false, DevicePowerLevel.High, 0, 100f, 1f, 2f)]
        public void DeviceMemorySetsTheTierAndEachSceneLoadItsDistances(int memoryMb, bool fog, DevicePowerLevel tier, int textureLimit, float farClip, float fogStart, float fogEnd)
        {
            Environment.SetEnvironmentVariable("OFFROAD_DEVICE_MEMORY_MB", memoryMb.ToString());
            RenderSettings.fog = fog;
            // Seeds known fog distances so the fog-off row can show that they were left alone.
            RenderSettings.fogStartDistance = 1f;
            RenderSettings.fogEndDistance = 2f;
            Boot.RegisterScenes();
            SceneManager.LoadScene("menu");
            EngineLoop.RunFrames(5);

            Assert.Equal(tier, QualityManager.Instance.DeviceLevel);
            Assert.Equal(textureLimit, QualitySettings.masterTextureLimit);

            // The distances are checked only after this second menu load and two more frames.
            GameManager.Instance.LoadMenu();
            EngineLoop.RunFrames(2);

            Assert.Equal(farClip, Camera.main.farClipPlane);
            Assert.Equal(fogStart, RenderSettings.fogStartDistance);
            Assert.Equal(fogEnd, RenderSettings.fogEndDistance);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void TerrainGetsTheHighQualityShaderWhereOpenGles3IsSupported()
        {
            // The shaders are bare named objects, used only for identity in Assert.Same.
            Shader low = Blank<Shader>("TerrainLow"), high = Blank<Shader>("TerrainHigh");
            var terrain = new GameObject("Terrain");
            // The object stays inactive while Boot.Set fills both serialized shader fields, so the
            // component's start-up code sees them when it is activated.
            terrain.SetActive(false);
            terrain.AddComponent<MeshRenderer>().material = new Material(low);
            TerrainShaderChanger changer = terrain.AddComponent<TerrainShaderChanger>();
            Boot.Set(changer, "lowQualityShader", low);
            Boot.Set(changer, "highQualityShader", high);
            terrain.SetActive(true);
            EngineLoop.Frame();

            Assert.True(QualityManager.Instance.OpenGLES3Support);
            Assert.Same(high, terrain.GetComponent<MeshRenderer>().material.shader);
        }

        /// <summary>
        /// Creates the object through its non-public parameterless constructor (the true argument
        /// lets Activator reach it) and names it, for assets that need no content.
        /// </summary>
        static T Blank<T>(string name) where T : UnityEngine.Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }
    }
}
