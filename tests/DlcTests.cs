/*
 * Tests how a level bundle is downloaded, stored and loaded. The download tests write a profile
 * with a started game, press Continue on the start menu and pick up the DLCDownloader.
 * BundleServer's HTTP mode holds each response at half until Finish, so the tests can check the
 * loading screen's progress, the file under dlc/level1, the SUCCESS_DLC_DOWNLOADED preference and
 * the level that ends up loaded. Other tests write that file and preference by hand, then load
 * from them through Continue or SampleLoadScene, or check that an unknown or absent pack is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DLCSystem;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Serves the level bundle from this machine at OFFROAD_DLC_URL (DLCManagerCreator's URL) while it lives:
    /// a folder behind a file:// URL, or an HttpListener on 127.0.0.1 that sends half the file, then waits
    /// for the test to let it finish or break the connection.
    /// </summary>
    public sealed class BundleServer : IDisposable
    {
        /// <summary>
        /// The bundle's content: a JSON object listing one scene path.
        /// </summary>
        public const string Scenes = "{\"scenes\": [\"Assets/Scenes/Level1.unity\"]}";
        /// <summary>
        /// Padded with spaces to 2000 ASCII characters, which is 2000 bytes in UTF-8. The tests
        /// expect the first half to show as "50% " and as 1 of 2 kb.
        /// </summary>
        public static readonly string Bundle = Scenes.PadRight(2000);
        readonly HttpListener listener;
        /// <summary>
        /// Holds the serving thread after the first half until Finish or Dispose sets it. Once set
        /// it stays set, so any later request is served whole.
        /// </summary>
        readonly ManualResetEventSlim gate = new ManualResetEventSlim();
        bool fail;

        /// <summary>
        /// The environment variable is process-wide. Dispose clears it again.
        /// </summary>
        BundleServer(string url, HttpListener listener = null)
        {
            this.listener = listener;
            Environment.SetEnvironmentVariable("OFFROAD_DLC_URL", url);
        }

        public static BundleServer Files(string dataPath)
        {
            string root = Path.Combine(dataPath, "server");
            Directory.CreateDirectory(Path.Combine(root, "OffroadSurvival"));
            File.WriteAllText(Path.Combine(root, "OffroadSurvival", "level1_Android"), Scenes);
            return new BundleServer("file://" + root);
        }

        public static BundleServer Http()
        {
            // Binding port 0 lets the OS choose a free loopback port. The probe is stopped again
            // so that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            var server = new BundleServer(url, listener);
            // A background thread does not keep the test process alive while it sits blocked in
            // GetContext.
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        void Serve()
        {
            // The loop ends only through an exception. Closing the listener in Dispose makes
            // GetContext or the writes throw one of the three caught types, and the thread then
            // ends quietly.
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(Bundle);
                    // The full 2000-byte length is announced, but only 1000 bytes are written and
                    // flushed, so the client sees half the file.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length / 2);
                    context.Response.OutputStream.Flush();
                    gate.Wait();
                    // Abort breaks the connection partway through the body, which the tests expect
                    // to raise the downloader's onError.
                    if (fail) context.Response.Abort();
                    else
                    {
                        context.Response.OutputStream.Write(body, body.Length / 2, body.Length - body.Length / 2);
                        context.Response.Close();
                    }
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        /// <summary>Sends the rest of the file, or breaks the connection halfway.</summary>
        public void Finish(bool breakConnection = false)
        {
            // fail is written before the gate opens, so the thread reads the new value once it
            // wakes.
            fail = breakConnection;
            gate.Set();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OFFROAD_DLC_URL", null);
            // Opening the gate releases a thread held partway through a response before the
            // listener closes.
            gate.Set();
            listener?.Close();
        }

        /// <summary>Runs frames as the host's `wait` does until the condition holds; the download goes on meanwhile.</summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            // The 20 second limit is measured in real time. Each round runs 0.02 seconds of game
            // time and sleeps 2 ms, giving the transfer time to move on.
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for " + what);
                Commands.Run("wait 0.02");
                Thread.Sleep(2);
            }
        }
    }

    public class DlcTests : GameTest
    {
        /// <summary>
        /// Where the downloaded bundle is stored, and where PlaceBundle writes one.
        /// </summary>
        string DlcFile { get { return Path.Combine(DataPath, "dlc", "level1"); } }

        /// <summary>The menu of a started game whose level is in no bundle yet; Continue goes to the loading scene.</summary>
        void StartMenu(bool startedGame = true)
        {
            // The profile is the JSON of a GameData with only gameStarted set.
            File.WriteAllText(Path.Combine(DataPath, "MainProfile.json"), JsonUtility.ToJson(new GameData { gameStarted = startedGame }));
            MenuTests.StartMenu(false);
        }

        DLCDownloader Continue()
        {
            StartMenu();
            Commands.Run("click StartMenuScreen.ContinueGameButtonClick");
            // Continue leads to the downloader, which is found by type.
            return UnityEngine.Object.FindObjectOfType<DLCDownloader>();
        }

        /// <summary>
        /// The loading screen's slider value.
        /// </summary>
        static float Progress { get { return LoadingScreen.Instance.GetComponentInChildren<Slider>().value; } }

        [Fact]
        public void MissingBundleIsDownloadedWithProgressStoredMarkedAndLoaded()
        {
            using (BundleServer server = BundleServer.Http())
            {
                DLCDownloader downloader = Continue();
                // At the halfway point, the slider reads 0.5 and the bytes label reads 1 of 2 kb.
                // The preference is still 0.
                BundleServer.WaitFor(() => downloader.progressText.text == "50% ", "half the download");
                Assert.Equal(0.5f, Progress);
                Assert.Equal("Recieved : 1 / 2 kb", downloader.bytesText.text);
                Assert.Equal(0, PlayerPrefs.GetInt(CheckForDownloadDlc.SUCCESS_DLC_DOWNLOADED, 0));

                // After the second half arrives, the stored file equals the padded bundle, the
                // preference becomes 1 and Level1 is the current level.
                server.Finish();
                BundleServer.WaitFor(() => LevelManager.Instance.CurrentLevel != null, "the level");
                Assert.Equal(BundleServer.Bundle, File.ReadAllText(DlcFile));
                Assert.Equal(1, PlayerPrefs.GetInt(CheckForDownloadDlc.SUCCESS_DLC_DOWNLOADED, 0));
                Assert.Equal(LevelIds.Level1, LevelManager.Instance.CurrentLevel.LevelId);
                Assert.Empty(EngineLoop.Errors);
            }
        }

        [Fact]
        public void CancelledDownloadStopsAndShowsTheDownloadButtonAgain()
        {
            using (BundleServer server = BundleServer.Http())
            {
                DLCDownloader downloader = Continue();
                BundleServer.WaitFor(() => downloader.progressText.text == "50% ", "half the download");
                Assert.False(downloader.downloadButton.activeSelf);

                Commands.Run("click DLCDownloader.CancelDownload");
                // The download button comes back as soon as Cancel is clicked.
                Assert.True(downloader.downloadButton.activeSelf);
                // .NET's WebClient ends a cancelled transfer only when the body stops coming.
                server.Finish();
                // The cancel then shows "Canceled" with "0 %", leaves no file, and a second later
                // still has no DLC loaded and the preference at 0.
                BundleServer.WaitFor(() => downloader.bytesText.text == "Canceled", "the cancel");
                Assert.Equal("0 %", downloader.progressText.text);
                Assert.False(File.Exists(DlcFile));
                Commands.Run("wait 1");
                Assert.False(DLCManager.Instance.IsDLCLoaded("level1"));
                Assert.Equal(0, PlayerPrefs.GetInt(CheckForDownloadDlc.SUCCESS_DLC_DOWNLOADED, 0));
            }
        }

        [Fact]
        public void FailedDownloadDeletesThePartialFileAndOffersTheDownloadAgain()
        {
            using (BundleServer server = BundleServer.Http())
            {
                DLCDownloader downloader = Continue();
                int errors = 0;
                // Counts how many times onError fires.
                downloader.onError.AddListener(() => errors++);
                BundleServer.WaitFor(() => downloader.progressText.text == "50% ", "half the download");
                // The partial file exists while the transfer is halfway.
                Assert.True(File.Exists(DlcFile));

                server.Finish(breakConnection: true);
                // After the connection breaks, the partial file is gone and the download button is
                // back.
                BundleServer.WaitFor(() => errors > 0, "the error");
                Assert.False(File.Exists(DlcFile));
                Assert.True(downloader.downloadButton.activeSelf);
                Assert.False(DLCManager.Instance.IsDLCLoaded("level1"));
            }
        }

        /// <summary>A bundle downloaded before, as the loading scene left it.</summary>
        void PlaceBundle(string scenes)
        {
            // Writes a bundle with the given scene list and sets the preference to 1. The test
            // that loads from it runs without any server.
            Directory.CreateDirectory(Path.GetDirectoryName(DlcFile));
            File.WriteAllText(DlcFile, "{\"scenes\": [" + scenes + "]}");
            PlayerPrefs.SetInt(CheckForDownloadDlc.SUCCESS_DLC_DOWNLOADED, 1);
        }

        [Fact]
        public void LevelLoadsFromTheDownloadedBundleWithProgressAndIsInitialised()
        {
            PlaceBundle("\"Assets/Scenes/Level1.unity\"");
            StartMenu();

            Commands.Run("click StartMenuScreen.ContinueGameButtonClick");
            var shown = new List<float>();
            // For up to 30 frames, the slider is sampled whenever the loading scene and its screen
            // exist. With zeros dropped and values rounded, the samples must be exactly 0.25, 0.5
            // and 0.65, each once and in that order.
            for (int i = 0; i < 30 && LevelManager.Instance.CurrentLevel == null; i++)
            {
                if (SceneManager.GetActiveScene().name == "loadingScene" && LoadingScreen.Instance != null) shown.Add(Progress);
                EngineLoop.Frame();
            }

            Assert.Equal(LevelIds.Level1, LevelManager.Instance.CurrentLevel.LevelId);
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { 0.25, 0.5, 0.65 }, shown.Where(v => v > 0f).Select(v => Math.Round(v, 2)));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void SampleLoadSceneLoadsTheSceneWhosePathHoldsTheName()
        {
            PlaceBundle("\"Assets/Scenes/Other.unity\", \"Assets/Scenes/Level1.unity\"");
            StartMenu(false);
            // SampleLoadScene is added with bundle level1 and scene name Level1. The bundle lists
            // another scene first, so the scene has to be picked by name.
            Boot.Add<SampleLoadScene>("SampleLoadScene", null, ("bundleName", "level1"), ("sceneName", "Level1"));

            Commands.Run("click SampleLoadScene.StartLoadScene");
            Commands.Run("wait 0.2");

            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Level"));
            // The scene and its Level object load, but LevelManager gets no current level along
            // this path.
            Assert.Null(LevelManager.Instance.CurrentLevel);
        }

        [Theory]
        [InlineData("level9", true)]
        [InlineData("level1", false)]
        public void UnknownOrMissingPackIsNotLoaded(string pack, bool placed)
        {
            // level9 is placed but has an unknown name, and level1 is never placed.
            // LoadSceneFromDLC must return false in both cases, after one frame has run.
            if (placed) PlaceBundle("\"Assets/Scenes/Level1.unity\"");
            Boot.BuildCommon();
            EngineLoop.Frame();

            Assert.False(DLCManager.Instance.LoadSceneFromDLC(pack, "Level1"));
        }
    }
}
