/*
 * A screen whose back button hides the current screen through GUIController.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class YouHaveRespawnScreen : GUIScreen
    {
        public void BackClick()
        {
            GUIController.Instance.HideCurrentScreen();
        }
    }
}
