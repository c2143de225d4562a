/*
 * Click handler that forwards to the static RateUsManager.SendEmail call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class ButtonSendEmail : MonoBehaviour
    {
        public void OnClikedSendEmail()
        {
            RateUsManager.SendEmail();
        }
    }
}
