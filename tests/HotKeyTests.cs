using System.Collections.Generic;
using OffroadSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HotKeyTests : GameTest
    {
        sealed class PauseListener : IGUIGlobalListener
        {
            public readonly List<string> Notices = new List<string>();
            public void OnPausedGame() { Notices.Add("paused"); }
            public void OnResumeGame() { Notices.Add("resumed"); }
        }

        /// <summary>
        /// True while the level's screen of type T is shown.
        /// </summary>
        static bool Shown<T>() where T : GUIScreen { return LevelScene.Screen<T>().IsShowed; }

        [Fact]
        public void HotKeysOpenTheirScreensAndCloseOnlyWhatTheyMay()
        {
            LevelScene.Load();
            var listener = new PauseListener();
            GUIController.Instance.AddGlobalListener(listener);

            Run("key I");
            Assert.True(Shown<MissionScreen>());
            Assert.False(Shown<PlayerInventoryScreen>());
            Run("key J");
            Assert.False(Shown<MissionScreen>());

            string look = Run("key Escape", "key I", "key J", "look");
            Assert.True(Shown<PauseScreen>());
            Assert.False(Shown<PlayerInventoryScreen>() || Shown<MissionScreen>());
            foreach (string key in new[] { "MoveForwardKey: W", "TurnLeftKey: A", "MoveBackKey: S", "TurnRightKey: D", "InventoryKey: I", "QuestsKey: J", "BrakeCarKey: B" })
                Assert.Contains(key, look);
            Run("click PauseScreen.BackClick");
            Assert.False(Shown<PauseScreen>());
            Assert.False(GUIController.Instance.IsGamePaused);

            Run("key I");
            Assert.True(Shown<PlayerInventoryScreen>());
            Run("key J", "key I");
            Assert.False(Shown<PlayerInventoryScreen>());
            Run("key J", "key Escape");
            Assert.False(Shown<MissionScreen>());
            // Seven notices in all, alternating and starting with "resumed".
            Assert.Equal(new[] { "resumed", "paused", "resumed", "paused", "resumed", "paused", "resumed" }, listener.Notices);

            LevelScene.Player.ReceiveDamage(1000f);
            Run("wait 5.1", "key Escape", "key I");
            Assert.True(Shown<DeathScreen>());
            Assert.False(Shown<PlayerInventoryScreen>());
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
