/*
 * Wires the privacy, Facebook and VK buttons to open URLs built from the app's bundle identifier.
 * Start reads the identifier first, since every URL builder uses it, then attaches one click
 * listener per button. The share links point at the Play Store page for that identifier and append
 * the title and description, URL-escaped, only when they are set; the privacy page is chosen from
 * the identifier's first ten characters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALRABEX.Utilites
{
    public class GMSocialButtons : MonoBehaviour
    {
        [Tooltip("Ссылка на приложение для iOS")]
        public string ios_identifier;
        [Tooltip("Заголовок приложения")]
        public string title;
        [Tooltip("Описание приложения")]
        public string description;
        [Header("Button refs")]
        public Button facebookButton;
        public Button vkButton;
        public Button privacyButton;

        [HideInInspector]
        public bool active = true;

        public static GMSocialButtons instance;

        private string bundle;
        private string privacyButtonURL;
        private const string IOS_URL_CONSTANT_PART = "https://itunes.apple.com/ru/app/id";
        private const string ANDROID_URL_CONSTANT_PART = "https://play.google.com/store/apps/details?id=";


        private void Start()
        {
            bundle = Application.identifier;
            active = true;

            SetUpButton(privacyButton, GetPrivacyURL());
            SetUpButton(facebookButton, GetFacebookURL());
            SetUpButton(vkButton, GetVkURL());
        }

        private void SetUpButton(Button button, string url)
        {
            // The lambda captures url, so each button opens the address computed for it in Start;
            // later changes to title or description have no effect.
            button.onClick.AddListener(() => Application.OpenURL(url));
        }

        private string GetVkURL()
        {
            string path = "http://vkontakte.ru/share.php?";
            // The Play Store address is used on every platform, with bundle as the only identifier
            // inserted.
            path += "url=" + ANDROID_URL_CONSTANT_PART + bundle;
            if (!string.IsNullOrEmpty(title))
            {
                path += "&title=" + System.Uri.EscapeDataString(title);
            }
            if (!string.IsNullOrEmpty(description))
            {
                path += "&description=" + System.Uri.EscapeDataString(description);
            }
            return path;
        }

        private string GetFacebookURL()
        {
            string path = "http://m.facebook.com/sharer.php?u=";
            path += ANDROID_URL_CONSTANT_PART + bundle;
            return path;
        }

        private string GetPrivacyURL()
        {
            // Identifiers shorter than ten characters are compared whole; for example
            // "com.gmpublisher.offroad" gives the key "com.gmpubl".
            string key = bundle.Length >= 10 ? bundle.Substring(0, 10) : bundle;
            switch (key)
            {
                case "com.gmpubl":
                    return "http://site-alpha.example/privacy/";
                
                case "com.gamema":
                    return "http://site-bravo.example/privacy/";
                
                case "com.wildan":
                    return "http://site-charlie.example/privacy/";
                case "com.blocky":
                    return "http://site-delta.example/privacy/";

                case "com.games3":
                    return "http://site-echo.example/privacy/";

                case "com.jackpo":
                    return "http://site-foxtrot.example/privacy/";

                case "com.kudrin":
                    return "http://site-echo.example/privacy/";

                case "com.pocket":
                // Both prefixes map to the same privacy page.
                case "com.mypock":
                    return "http://site-golf.example/privacy/";

                // An unmatched prefix logs a warning and returns an empty string, which the
                // privacy button still opens on click.
                default:
                    Debug.LogWarning("VelneTix.Utilites.GMSocialButtons: Unknown account");
                    return string.Empty;
            }
        }
    }
}
