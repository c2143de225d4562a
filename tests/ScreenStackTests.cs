/*
 * Builds two pausing LoadingScreens and a GUIController whose currentScreens field holds them.
 * After one frame, a listener is registered that logs every pause and resume notice. The tests
 * push, pop, hide and show screens, then check which screen is visible, whether the game is
 * paused, and that overlapping pausing screens give exactly one pause and one resume notice.
 */
using System.Collections.Generic;
using Host;
using OffroadSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreenStackTests : GameTest
    {
        sealed class PauseListener : IGUIGlobalListener
        {
            public readonly List<string> Notices = new List<string>();
            public void OnPausedGame() { Notices.Add("paused"); }
            public void OnResumeGame() { Notices.Add("resumed"); }
        }

        /// <summary>
        /// The object is inactive while the private isPausedGame flag is set, so any push of this
        /// screen pauses the game.
        /// </summary>
        static LoadingScreen Screen(string name)
        {
            var screenObject = new GameObject(name);
            screenObject.SetActive(false);
            var screen = screenObject.AddComponent<LoadingScreen>();
            Boot.Set(screen, "isPausedGame", true);
            return screen;
        }

        readonly LoadingScreen lower, upper;
        readonly GUIController gui;
        readonly PauseListener listener = new PauseListener();

        public ScreenStackTests()
        {
            lower = Screen("Lower");
            upper = Screen("Upper");
            gui = Boot.Add<GUIController>("GUIController", null, ("currentScreens", new GUIScreen[] { lower, upper }));
            // One frame runs the controller's start-up before the listener is added.
            EngineLoop.Frame();
            gui.AddGlobalListener(listener);
        }

        [Fact]
        public void StackedPausingScreensPauseOnceAndShowTheScreenBeneathWhenPopped()
        {
            // Both screens pause, yet only one "paused" notice comes, and the upper screen hides
            // the lower one.
            gui.PushScreen(lower, true);
            gui.PushScreen(upper, false);
            Assert.False(lower.IsShowed);
            Assert.Equal(new[] { "paused" }, listener.Notices);

            // The first pop brings back the lower screen with the game still paused. The second
            // pop hides it and resumes, and the third pop on the empty stack adds no notice.
            gui.ShowLastScreen();
            Assert.True(lower.IsShowed);
            Assert.False(upper.IsShowed);
            Assert.True(gui.IsGamePaused);
            gui.ShowLastScreen();
            gui.ShowLastScreen();

            Assert.False(lower.IsShowed);
            Assert.False(gui.IsGamePaused);
            Assert.Equal(new[] { "paused", "resumed" }, listener.Notices);
        }

        [Fact]
        public void HidingPausingScreensByTypeOrUnderAScreenShownWithHideAllGivesBackTheirPauseOnce()
        {
            gui.PushScreen(lower, true);
            gui.PushScreen(upper, true);
            // Two hides by type still leave the game paused. The following pop releases it, again
            // with a single pair of notices.
            gui.HideScreen<LoadingScreen>();
            gui.HideScreen<LoadingScreen>();
            Assert.True(gui.IsGamePaused);
            gui.ShowLastScreen();
            Assert.Equal(new[] { "paused", "resumed" }, listener.Notices);

            gui.PushScreen(lower, true);
            // Showing another screen with true hides the pausing screen beneath it and gives back
            // its pause.
            gui.ShowScreen(new GameObject("Hud").AddComponent<GUIScreen>(), true);
            Assert.False(lower.IsShowed);
            Assert.False(gui.IsGamePaused);
            Assert.Equal(new[] { "paused", "resumed", "paused", "resumed" }, listener.Notices);
        }
    }
}
