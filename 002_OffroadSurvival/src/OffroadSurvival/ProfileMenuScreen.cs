/*
 * Menu screen whose back button returns to the previous screen and whose label Init can replace.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class ProfileMenuScreen : GUIScreen
    {
        [SerializeField]
        private Button backButton;

        public void BackButton()
        {
            GUIController.Instance.ShowLastScreen();
        }

        public void Init(string buttonText)
        {
            // Writes to the first Text component found under the back button.
            backButton.GetComponentInChildren<Text>().text = buttonText;
        }
    }
}
