using UnityEngine;

namespace OffroadSurvival
{
    /// <summary>
    /// Base of every screen. Show and Hide switch the screen's GameObject; the listener is the game
    /// object that handles the screen's input.
    /// </summary>
    public class GUIScreen : MonoBehaviour
    {
        [SerializeField]
        private bool isPausedGame;

        [SerializeField]
        private bool cancelAvaliable;

        protected IGuiListener gameListener;

        public bool IsShowed { get { return gameObject.activeSelf; } }

        public bool IsPausedGame { get { return isPausedGame; } }

        public bool CancelAvaliable { get { return cancelAvaliable; } }

        public void Show()
        {
            gameObject.SetActive(true);
            OnShow();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        public void SetGuiListener(IGuiListener listener)
        {
            gameListener = listener;
            UpdateListener();
        }

        public void ClearListener()
        {
            gameListener = null;
            UpdateListener();
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void UpdateListener()
        {
        }
    }
}
