using OffroadSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelSceneTests : GameTest
    {
        [Fact]
        public void Level1LoadsSpawnsThePlayerAndShowsTheHud()
        {
            Level level = LevelScene.Load();
            Assert.NotNull(level);
            Assert.Equal(LevelIds.Level1, level.LevelId);
            Assert.NotNull(level.Player);
            Assert.Equal(new Vector3(5, 0, -15), level.Player.transform.position);
            Assert.NotNull(LevelScene.Car);

            EngineLoop.RunSeconds(3);
            PlayerScreen hud = LevelScene.Screen<PlayerScreen>();
            Assert.True(hud.IsShowed);
            Parameter health = level.Player.GetComponent<ParametersSystem>().FindParam(ParameterType.HealthLevel);
            Assert.Equal(health.Current, hud.transform.Find("Bars/HealthBar").GetComponent<Slider>().value);
            Assert.Equal("100/100", hud.transform.Find("Bars/HealthBar/Health").GetComponent<Text>().text);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
