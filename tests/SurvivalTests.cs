/*
 * Starts Level1 through the shared play helpers and follows hunger, thirst, temperature and health
 * over simulated time. The tests check the HUD bars and labels, death by cold, hunger or thirst
 * with its reason, the home and heat zones with their remarks, music and warmth, and sleep. Param
 * gives a parameter's value, RunUntil runs until a condition holds, and Detector and Body are the
 * player colliders passed to triggers. The class registers itself as a sleep listener and counts
 * OnSleep calls in slept.
 */
using OffroadSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host;
using static Tests.Play;

namespace Tests
{
    /// <summary>The player's survival in Level1: hunger, thirst and cold, the home and heat zones, sleep.</summary>
    public class SurvivalTests : GameTest, IPlayerSleepListener
    {
        int slept;
        void IPlayerSleepListener.OnSleep() { slept++; }

        static float Bar(string name) { return LevelScene.Screen<PlayerScreen>().transform.Find("Bars/" + name).GetComponent<Slider>().value; }
        static float Health { get { return Param(ParameterType.HealthLevel).Current; } }

        [Fact]
        public void HungerThirstAndWarmthRunDownTheHudFollowsAndTheColdKills()
        {
            PlayerControl player = Begin(4.1f);
            // Hunger and thirst fall one point about every two seconds: 99 after 2.1 s in the buff
            // test, 98 after 4.1 s here. The bars and labels show the same values.
            Assert.Equal((98f, 98f, 38f), (Param(ParameterType.HungryLevel).Current, Param(ParameterType.ThirstLevel).Current, Param(ParameterType.Temperature).Current));
            Assert.Equal((98f, 98f, 38f), (Bar("HungerBar"), Bar("ThirstBar"), Bar("TemperatureBar")));
            Assert.Equal(("98/100", "Warm"), (Text<PlayerScreen>("Bars/HungerBar/Hunger"), Text<PlayerScreen>("Bars/TemperatureBar/Temperature")));

            // One tick takes 20.5 to 19.5, so the label turns from Warm to Cold and the snow
            // overlay appears.
            Param(ParameterType.Temperature).Current = 20.5f;
            RunUntil(() => Param(ParameterType.Temperature).Current < 20f, 2.1f);
            Assert.Equal(19.5f, Param(ParameterType.Temperature).Current);
            Assert.Equal("Cold", Text<PlayerScreen>("Bars/TemperatureBar/Temperature"));
            Assert.True(LevelScene.Screen<OverlayScreen>().transform.Find("SnowImage").gameObject.activeSelf);
            // The cold then costs 2 health per tick, 100 to 98, with the health label following.
            RunUntil(() => Health < 100f, 3.1f);
            Assert.Equal((98f, "98/100"), (Health, Text<PlayerScreen>("Bars/HealthBar/Health")));

            // With health at 1, the next cold tick kills the player. The death screen gives the
            // reason after about five seconds.
            Param(ParameterType.HealthLevel).Current = 1f;
            RunUntil(() => !player.IsActived, 3.1f);
            Assert.False(player.IsActived);
            EngineLoop.RunSeconds(5.1f);
            Assert.Equal("You froze to death.", Text<DeathScreen>("Reason"));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void ABuffTheConfigHasNoEntryForIsLeftOutAndTheOthersRun()
        {
            var config = Resources.Load<OffroadSurvival.Config.BuffsConfig>("Configs/BuffsConfig");
            // Keeps only the first two buffs in the loaded config. The start still runs without
            // errors, and hunger and thirst still fall.
            config.buffs = new[] { config.buffs[0], config.buffs[1] };
            Begin(2.1f);
            Assert.Equal((99f, 99f), (Param(ParameterType.HungryLevel).Current, Param(ParameterType.ThirstLevel).Current));
            Assert.Empty(EngineLoop.Errors);
        }

        [Theory]
        [InlineData(ParameterType.HungryLevel, "You starved to death.")]
        [InlineData(ParameterType.ThirstLevel, "You died of thirst.")]
        public void WithNothingLeftToEatOrDrinkHealthRunsOut(ParameterType type, string reason)
        {
            PlayerControl player = Begin(1f);
            // With the parameter at 0, health drops 5 per tick, 8 to 3, and the next tick kills.
            Param(type).Current = 0f;
            Param(ParameterType.HealthLevel).Current = 8f;
            RunUntil(() => Health < 8f, 2.1f);
            Assert.Equal(3f, Health);
            RunUntil(() => !player.IsActived, 2.1f);
            EngineLoop.RunSeconds(5.1f);
            Assert.Equal(reason, Text<DeathScreen>("Reason"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheColdCostsHealthOnlyOutsideHome(bool home)
        {
            Begin(1f);
            // At 5 degrees, health falls within 3.2 s outside, but stays at 100 inside the home
            // trigger.
            if (home) EngineLoop.BeginTrigger(LevelScene.Find<BoxCollider>("HomeZone"), Detector);
            Param(ParameterType.Temperature).Current = 5f;
            EngineLoop.RunSeconds(3.2f);
            Assert.Equal(home, Health == 100f);
        }

        [Fact]
        public void HomeAndHeatZonesChangeRemarksMusicSleepAndWarmthAndAPlaceZoneNamesThePlace()
        {
            PlayerControl player = Begin(1f);
            Collider home = LevelScene.Find<BoxCollider>("HomeZone");
            var blizzard = Get<AudioSource>(LevelScene.Level, "blizzardSound");
            GameObject sleep = LevelScene.Screen<PlayerScreen>().transform.Find("SleepButton").gameObject;
            Assert.False(sleep.activeSelf);

            AfterStoryRemark();
            EngineLoop.BeginTrigger(home, Detector);
            EngineLoop.RunFrames(2);
            Assert.True(player.IsHome);
            // Inside home, the blizzard is at 0.25 volume instead of 0.5 outside, and the sleep
            // button shows. Warmth gains 2 over 4.1 s, and the heat zone below does the same.
            Assert.Equal(("Warm at last.", 0.25f, true), (Remark(), blizzard.volume, sleep.activeSelf));
            float warmth = Param(ParameterType.Temperature).Current;
            EngineLoop.RunSeconds(4.1f);
            Assert.Equal(warmth + 2f, Param(ParameterType.Temperature).Current);

            AfterStoryRemark();
            EngineLoop.EndTrigger(home, Detector);
            EngineLoop.RunFrames(2);
            Assert.False(player.IsHome);
            Assert.Equal(("Brr, it is cold out here.", 0.5f, false), (Remark(), blizzard.volume, sleep.activeSelf));

            AfterStoryRemark();
            EngineLoop.BeginTrigger(LevelScene.Find<SphereCollider>("HeatZone"), Detector);
            EngineLoop.RunFrames(2);
            Assert.True(player.IsHeat);
            Assert.Equal("A fire, good.", Remark());
            Assert.Equal("sfx_fire", SoundManager.GetSoundAudio(Get<int>(player.GetComponent<PlayerSounds>(), "heatSoundId")).clip.name);
            warmth = Param(ParameterType.Temperature).Current;
            EngineLoop.RunSeconds(4.1f);
            Assert.Equal(warmth + 2f, Param(ParameterType.Temperature).Current);

            AfterStoryRemark();
            // This zone is triggered by the body collider, not the zone detector, and its remark
            // is placed at the player's head.
            EngineLoop.BeginTrigger(LevelScene.Find<BoxCollider>("RaiseEventZone"), Body);
            EngineLoop.RunFrames(2);
            Assert.Equal("The traders' camp.", Remark());
            Assert.Equal(Camera.main.WorldToScreenPoint(player.HeadTransform.position), RemarkPanel.position);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Rows: with hunger at 50, sleep heals health from 50 to 70. With hunger at 0.9, health
        /// stays at 50.
        /// </summary>
        [Theory]
        [InlineData(50f, 70f)]
        [InlineData(0.9f, 50f)]
        public void SleepAtHomeDarkensTheScreenHealsWhenFedAndTellsTheSleepListeners(float hunger, float health)
        {
            PlayerControl player = Begin(1f);
            EngineLoop.BeginTrigger(LevelScene.Find<BoxCollider>("HomeZone"), Detector);
            player.AddSleepListener(this);
            GameObject black = LevelScene.Screen<OverlayTopScreen>().transform.Find("BlackImage").gameObject;
            AfterStoryRemark(false);
            Param(ParameterType.HungryLevel).Current = hunger;
            Param(ParameterType.HealthLevel).Current = 50f;

            // The black image shows at once and is about half faded after 1 s, with health and the
            // listener count unchanged. By 2.1 s health has changed and the listener has been
            // called once. By 4.1 s the image is gone and the rested remark shows.
            Commands.Run("click PlayerScreen.OnSleepClick");
            Assert.True(black.activeSelf);
            EngineLoop.RunSeconds(1f);
            Assert.InRange(black.GetComponent<Image>().color.a, 0.4f, 0.6f);
            Assert.Equal((50f, 0), (Health, slept));
            EngineLoop.RunSeconds(1.1f);
            Assert.Equal((health, 1), (Health, slept));
            EngineLoop.RunSeconds(2f);
            Assert.False(black.activeSelf);
            Assert.Equal("I feel rested.", Remark());
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
