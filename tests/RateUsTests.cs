/*
 * Drives the rate-us canvas in the menu scene. The show button toggles the panel and its label, a
 * star click picks the email or store button, and pressing that button opens a URL and stores the
 * rating in PlayerPrefs and in RateUsManager. A further test builds social and store link buttons
 * from the app identifier environment variable. Run sends command lines and returns the captured
 * output, in which each opened address appears as an "OpenURL:" line.
 */
using System;
using System.Reflection;
using Host;
using OffroadSurvival;
using TalroDor.VSRATE;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VALRABEX.Utilites;
using Xunit;

namespace Tests
{
    public class RateUsTests : GameTest
    {
        public RateUsTests()
        {
            // These non-public statics outlive scene loads, so each test clears them before the
            // menu loads. Otherwise a rating or event subscriber left by an earlier test would
            // carry over.
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(RateUsManager).GetField("self", statics).SetValue(null, null);
            typeof(RateUsManager).GetField("playerRatedUs", statics).SetValue(null, false);
            typeof(StarsManager).GetField("onNewratingEvent", statics).SetValue(null, null);
            Boot.RegisterScenes();
            SceneManager.LoadScene("menu");
            EngineLoop.RunFrames(5);
        }

        /// <summary>
        /// The helpers look up UI by hierarchy path; a missing path ends in a
        /// NullReferenceException rather than a failed assertion.
        /// </summary>
        static Transform Canvas { get { return GameObject.Find("RateUsCanvas").transform; } }
        static Transform Panel { get { return Canvas.Find("Panel"); } }
        static bool Shown(string button) { return Panel.Find(button).gameObject.activeSelf; }
        static string Label { get { return Canvas.Find("ButtonShowRatingWindows/Text").GetComponent<Text>().text; } }

        /// <summary>
        /// The star argument is an index: with 2, the image Star3 is filled and Star4 is clear, and
        /// email is offered. With 3, Star4 is filled, Star5 is clear, and the store button is
        /// offered instead.
        /// </summary>
        [Theory]
        [InlineData(2, "ButtonEmail", "ButtonRateUs", "ButtonSendEmail.OnClikedSendEmail", "mailto:support%40example.com?subject=Offroad%20Survival&body=")]
        [InlineData(3, "ButtonRateUs", "ButtonEmail", "ButtonRateUs.OnClikedRateUs", "https://play.google.com/store/apps/details?id=com.example.offroadsurvival")]
        public void RatingOffersStoreFromThreeAndAHalfStarsElseMailAndRemembersIt(int star, string shown, string hidden, string handler, string url)
        {
            Run("click ButtonShowRatingWindows.OnClicked", "click StarsManager.OnClicked " + star);

            Assert.True(Shown(shown));
            Assert.False(Shown(hidden));
            Assert.Equal(1f, Panel.Find("Stars/Star" + (star + 1)).GetComponent<Image>().color.a);
            Assert.Equal(0f, Panel.Find("Stars/Star" + (star + 2)).GetComponent<Image>().color.a);
            // Picking stars alone does not record the rating; the RateUs pref stays 0 until one of
            // the offered buttons is pressed.
            Assert.Equal(0, PlayerPrefs.GetInt("RateUs", 0));

            // A user's click runs both the handler wired in the inspector and the listener the code adds.
            string output = Run("click " + handler, "press " + shown);

            // Appending the newline makes the match cover the whole address, not just a prefix of
            // it.
            Assert.Contains("OpenURL: " + url + Environment.NewLine, output);
            Assert.Equal(1, PlayerPrefs.GetInt("RateUs", 0));
            Assert.True(RateUsManager.PlayerRatedUs);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void CloseHidesThePanelAndTheShowButtonTogglesItWithItsLabel()
        {
            Assert.False(Panel.gameObject.activeSelf);
            Assert.Equal("Show Rating Windows", Label);

            Run("click ButtonShowRatingWindows.OnClicked");
            Assert.True(RateUsManager.RateUsIsVisible());
            Assert.Equal("Hide Rating Windows", Label);

            Run("click ButtonClose.OnClickedClose");
            Assert.False(RateUsManager.RateUsIsVisible());
            Assert.Equal("Show Rating Windows", Label);

            // Two show clicks in a row open and then close the panel again.
            Run("click ButtonShowRatingWindows.OnClicked", "click ButtonShowRatingWindows.OnClicked");
            Assert.False(RateUsManager.RateUsIsVisible());
        }

        [Fact]
        public void StarsStillRateAfterReturningToTheMenu()
        {
            // The menu is loaded a second time before rating, so the stars on the reloaded canvas
            // must still respond. Any "Error" text in the output fails the test.
            GameManager.Instance.LoadMenu();
            EngineLoop.RunFrames(5);

            string output = Run("click ButtonShowRatingWindows.OnClicked", "click StarsManager.OnClicked 4");

            Assert.DoesNotContain("Error", output);
            Assert.True(Shown("ButtonRateUs"));
            Assert.False(Shown("ButtonEmail"));
        }

        /// <summary>
        /// With the first identifier, the privacy link and publisher search are filled in. With the
        /// other, both come out empty, so those parts depend on the identifier.
        /// </summary>
        [Theory]
        [InlineData("com.gmpublishing.offroad", "http://site-alpha.example/privacy/", "Bluefin+Labs")]
        [InlineData("com.example.offroadsurvival", "", "")]
        public void SocialAndStoreLinksAreBuiltFromTheAppIdentifier(string appId, string privacy, string publisher)
        {
            Environment.SetEnvironmentVariable("OFFROAD_APP_ID", appId);
            // The finally block clears the identifier even when an assertion fails.
            try
            {
                var social = new GameObject("Social");
                // Inactive until the facebookButton, vkButton and privacyButton fields are set
                // (each name lowercased plus "Button"), so the component's start-up sees all three
                // buttons.
                social.SetActive(false);
                GMSocialButtons buttons = social.AddComponent<GMSocialButtons>();
                buttons.title = "Offroad";
                foreach (string name in new[] { "Facebook", "Vk", "Privacy" })
                {
                    var button = new GameObject(name, typeof(RectTransform)).AddComponent<Button>();
                    button.transform.SetParent(social.transform, false);
                    Boot.Set(buttons, name.ToLower() + "Button", button);
                }
                social.SetActive(true);
                Boot.Add<URLButton>("Links", null);
                EngineLoop.Frame();

                string output = Run("press Privacy", "press Facebook", "press Vk", "click URLButton.FreeGamesBtn", "click URLButton.RateUs");

                // store is the store page address built from the identifier. It is expected inside
                // both share links.
                string store = "https://play.google.com/store/apps/details?id=" + appId, n = Environment.NewLine;
                Assert.Contains("OpenURL: " + privacy + n, output);
                Assert.Contains("OpenURL: http://m.facebook.com/sharer.php?u=" + store + n, output);
                Assert.Contains("OpenURL: http://vkontakte.ru/share.php?url=" + store + "&title=Offroad" + n, output);
                Assert.Contains("OpenURL: market://search?q=pub:" + publisher + n, output);
                Assert.Contains("OpenURL: market://details?id=" + appId + n, output);
                Assert.Empty(EngineLoop.Errors);
            }
            finally { Environment.SetEnvironmentVariable("OFFROAD_APP_ID", null); }
        }
    }
}
