using System;
using System.IO;
using System.Reflection;
using Host;
using TalroDor.VSRATE;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class RateUsTests : GameTest
    {
        [Fact]
        public void Scratch()
        {
            typeof(RateUsManager).GetField("self", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(StarsManager).GetField("onNewratingEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Boot.RegisterScenes();
            SceneManager.LoadScene("menu");
            EngineLoop.RunFrames(5);
            SceneManager.LoadScene("menu");
            EngineLoop.RunFrames(5);
            Commands.Run("click ButtonShowRatingWindows.OnClicked");
            Commands.Run("click StarsManager.OnClicked 3");
            Assert.True(GameObject.Find("ButtonRateUs") != null);
        }
    }
}
