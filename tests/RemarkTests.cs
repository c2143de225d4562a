/*
 * Each test starts Level1 through the shared play helpers, raises remark events on the overlay
 * screen with a value and reads back the text shown. Remark gives the current text, or null when
 * none is shown, and RemarkPanel gives its placement. The tests cover localized text and placement
 * at a target, per-remark and global cooldowns, a low-value threshold, and a remark held while the
 * game is paused.
 */
using Host;
using OffroadSurvival;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>The player's remarks in Level1: shown at their target, kept apart by cooldowns, held over a pause.</summary>
    public class RemarkTests : GameTest
    {
        static OverlayScreen Overlay { get { return LevelScene.Screen<OverlayScreen>(); } }

        // After the story (no story remark every 5 s), past the remarks' 10 s cooldowns counted from the start.
        static void BeginAfterTheStory()
        {
            // Seven missions tagged storyMission1 to storyMission7, all Finished, are saved before
            // Begin loads the level.
            var data = new GameData();
            data.missionData.missions = new MissionData[7];
            for (int i = 0; i < 7; i++) data.missionData.missions[i] = new MissionData { tag = "storyMission" + (i + 1), state = MissionState.Finished };
            Save(data);
            Begin(10f);
        }

        [Fact]
        public void ARaisedRemarkShowsItsLocalizedTextAtItsTargetThenHides()
        {
            BeginAfterTheStory();
            Transform trader = GameObject.Find("Trader").transform;

            // Passing the trader transform places the remark panel at the trader's screen point.
            // By 2.6 s later the remark is gone.
            Overlay.RaiseEvent(RemarkEvents.LowHealth, 20f, -1, trader);
            EngineLoop.Frame();
            Assert.Equal("I am badly hurt.", Remark());
            Assert.Equal(Camera.main.WorldToScreenPoint(trader.position), RemarkPanel.position);
            EngineLoop.RunSeconds(2.6f);
            Assert.Null(Remark());
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void RemarksKeepTheirOwnAndTheGlobalGapAndStayQuietAboveTheirLowValue()
        {
            BeginAfterTheStory();
            // LowHunger, raised one second after LowHealth showed, stays hidden by the global gap
            // and is not replayed later.
            Overlay.RaiseEvent(RemarkEvents.LowHealth, 20f);
            EngineLoop.RunSeconds(1f);
            Overlay.RaiseEvent(RemarkEvents.LowHunger, 10f);
            EngineLoop.RunSeconds(1.6f);
            Assert.Null(Remark());

            // LowHealth is blocked by its own cooldown. LowHunger at 50 is above its low value, so
            // it stays quiet, but at 10 it shows at once.
            Overlay.RaiseEvent(RemarkEvents.LowHealth, 20f);
            Overlay.RaiseEvent(RemarkEvents.LowHunger, 50f);
            Assert.Null(Remark());
            Overlay.RaiseEvent(RemarkEvents.LowHunger, 10f);
            Assert.Equal("I am starving.", Remark());
        }

        [Fact]
        public void ARemarkRaisedDuringThePauseShowsWhenTheGameGoesOn()
        {
            BeginAfterTheStory();
            // Escape pauses the game. The thirst remark raised during the pause stays hidden and
            // appears as soon as the second Escape resumes play, with no extra frame.
            Commands.Run("key Escape");
            Assert.True(GUIController.Instance.IsGamePaused);
            Overlay.RaiseEvent(RemarkEvents.LowThrist, 10f);
            EngineLoop.RunSeconds(1f);
            Assert.Null(Remark());

            Commands.Run("key Escape");
            Assert.False(GUIController.Instance.IsGamePaused);
            Assert.Equal("I am so thirsty.", Remark());
        }
    }
}
