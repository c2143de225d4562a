using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace TalroDor.VSRATE
{
    public class RateUsManager : MonoBehaviour
    {
        public bool isAmazon;
        public GameObject buttonRateUs;
        public GameObject buttonWriteUs;
        public Button closeRateUs;
        public GameObject panel;

        private static RateUsManager self;
        private static bool playerRatedUs;
        private const string RATE_US = "RateUs";
        public string iD_iOS = "YOUR_IOS_APP_ID"; // default value
        public string bundleIdAndroid = "com.example.app"; // default value
        public string amazonID = "YOUR_AMAZON_ID"; // default value
        public float numberOfStarsToAcceptReview = 3.5f; // default value

        public string email = "me@example.com"; // default value
        public string subject = "My Subject";
        public string body = "My Body\r\nFull of non-escaped chars";
        public string url_ios
        {
            get
            {
                return "https://itunes.apple.com/us/app/id" + iD_iOS;
            }
        }
        public string url_android
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=" + bundleIdAndroid;
            }
        }
        public string url_amazon
        {
            get
            {
                return "https://www.amazon.fr/dp/" + amazonID;
            }
        }
        public string URL_STORE
        {
            get
            {
                string url = string.Empty;
#if UNITY_ANDROID || (!UNITY_IOS && !UNITY_ANDROID && UNITY_EDITOR)
            url = url_android;
            if (isAmazon)
            {
                url = url_amazon;
            }
#elif UNITY_IOS
        url = url_ios;
#endif
                return url;
            }
        }

        private RateUsData rateUsData;

        public static bool PlayerRatedUs
        {
            get
            {
                return playerRatedUs;
            }
        }

        private void CheckPlayerRatedUs()
        {
            playerRatedUs = PlayerPrefs.GetInt(RATE_US, 0) == 1 ? true : false;
            buttonRateUs.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                SavePlayerRateUs();
            });
            buttonWriteUs.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                SavePlayerRateUs();
            });
        }

        public void SavePlayerRateUs()
        {
            playerRatedUs = true;
            PlayerPrefs.SetInt(RATE_US, 1);
            PlayerPrefs.Save();
            closeRateUs.onClick.Invoke();
        }

        public static void ShowRateUsMessage()
        {
            if (!playerRatedUs)
                ShowRateUs(true);
        }

        public void ShowForcedRateUsMessage(bool show)
        {
            ShowRateUs(show);
        }
        void Start()
        {
            rateUsData = Resources.Load("RateUsData") as RateUsData;
            iD_iOS = rateUsData.Get_iD_iOS();
            bundleIdAndroid = rateUsData.Get_Bundle_ID_Android();
            email = rateUsData.Get_E_Mail();
            CheckPlayerRatedUs();
            self = this;
            StarsManager.onNewratingEvent += onNewratingEvent;
            buttonRateUs.SetActive(false);
            buttonWriteUs.SetActive(false);
            panel.SetActive(false);
        }

        void OnDestroy()
        {
            StarsManager.onNewratingEvent -= onNewratingEvent;
        }

        void onNewratingEvent(int starIndex)
        {
            if (panel == null)
            {
                panel = GameObject.Find("RateUsCanvas").transform.Find("Panel").gameObject;
            }
            if (closeRateUs == null)
            {
                closeRateUs = panel.transform.Find("ButtonClose").gameObject.GetComponent<Button>();
            }
            panel.SetActive(true);
            float rating = starIndex + 1;
            if (buttonWriteUs == null)
            {
                buttonWriteUs = panel.transform.Find("ButtonEmail").gameObject;
            }
            if (buttonRateUs == null)
            {
                buttonRateUs = panel.transform.Find("ButtonRateUs").gameObject;
            }
            buttonRateUs.SetActive(rating >= numberOfStarsToAcceptReview);
            buttonWriteUs.SetActive(rating < numberOfStarsToAcceptReview);
        }

        public static void ShowRateUs(bool show)
        {
            self.panel.SetActive(show);
        }

        public static void ShowRateUsWindows()
        {
            ShowRateUs(true); 
        }

        public static void HideRateUsWindows()
        {
            ShowRateUs(false);
        }

        public static bool RateUsIsVisible()
        {
            return self.panel.activeInHierarchy;
        }

        public static void OpenRateUsURL()
        {
            Application.OpenURL(self.URL_STORE);
        }

        public static void SendEmail()
        {
            string email = "mailto:" + MyEscapeURL(self.email) + "?subject=" + MyEscapeURL(self.subject) + "&body=" + MyEscapeURL(self.body);
            print("url to open : " + email);
            Application.OpenURL(email);

        }

        static string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }
    }
}
