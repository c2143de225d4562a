using System.Collections.Generic;
using Host;
using OffroadSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreenStackTests : GameTest, IGUIGlobalListener
    {
        readonly List<string> notices = new List<string>();
        public void OnPausedGame() { notices.Add("paused"); }
        public void OnResumeGame() { notices.Add("resumed"); }

        [Fact]
        public void PushedPausingScreenShowsAndPausesUntilPopped()
        {
            var screenObject = new GameObject("Loading");
            screenObject.SetActive(false);
            var screen = screenObject.AddComponent<LoadingScreen>();
            Boot.Set(screen, "isPausedGame", true);
            GUIController gui = Boot.Add<GUIController>("GUIController", null, ("currentScreens", new GUIScreen[] { screen }));
            EngineLoop.Frame();
            gui.AddGlobalListener(this);

            gui.PushScreen<LoadingScreen>(true);
            Assert.True(screen.IsShowed);
            Assert.True(gui.IsGamePaused);
            gui.ShowLastScreen();

            Assert.False(screen.IsShowed);
            Assert.Equal(new[] { "paused", "resumed" }, notices);
        }
    }
}
