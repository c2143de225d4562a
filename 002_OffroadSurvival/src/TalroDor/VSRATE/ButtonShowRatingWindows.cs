/*
 * Button that toggles the rating windows on click and rewrites its label every frame to match
 * their current visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class ButtonShowRatingWindows : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the inspector, because Update dereferences it every frame.
        /// </summary>
        public Text text;

        // Update is called once per frame
        void Update()
        {
            SetText();
        }

        public void OnClicked()
        {
            // Passes the negation of the current visibility, so each click flips the windows
            // between shown and hidden.
            RateUsManager.ShowRateUs( ! RateUsManager.RateUsIsVisible() );
        }

        void SetText() 
        {
            if( RateUsManager.RateUsIsVisible() ) 
            {
                text.text = "Hide Rating Windows";
            }
            else
            {
                text.text = "Show Rating Windows";
            }
        }
    }
}
