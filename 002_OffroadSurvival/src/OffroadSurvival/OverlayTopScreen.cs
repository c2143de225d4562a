/*
 * Provides a full-screen black fade and a transparent blocker that stops clicks reaching the
 * interface underneath.
 */
using System;
using UnityEngine;

namespace OffroadSurvival
{
    public class OverlayTopScreen : GUIScreen, IGUIGlobalListener
    {
        [SerializeField]
        private RectTransform       blackImage;
        [SerializeField]
        private GameObject          transparentRaycastImage;

        public void OnPausedGame()
        {
        }

        public void OnResumeGame()
        {
        }

        void Start()
        {
            GUIController.Instance.AddGlobalListener(this);
        }

        /// <summary>
        /// Fades to black over 2 seconds and runs fullBlackEvent at full black. It then fades back
        /// over 2 seconds and finally raises the AfterSleep remark.
        /// </summary>
        public void ShowBlackScreen(Action fullBlackEvent)
        {
            blackImage.gameObject.SetActive(true);
            LeanTween.alpha(blackImage, 1, 2).setOnComplete(() =>
            {
                if (fullBlackEvent != null)
                {
                    fullBlackEvent();
                }
                LeanTween.alpha(blackImage, 0, 2).setOnComplete(() =>
                 {
                     blackImage.gameObject.SetActive(false);
                     GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.AfterSleep, -1f);
                 });
            });
        }

        /// <summary>
        /// Passing false activates the transparent image, which catches input and so disables
        /// interaction.
        /// </summary>
        public void InteractableTurnOn(bool on)
        {
            transparentRaycastImage.SetActive(!on);
        }
    }
}
