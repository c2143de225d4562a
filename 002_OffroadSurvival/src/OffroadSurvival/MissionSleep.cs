/*
 * Sleep mission step. While it is active, it registers with the current player as a sleep
 * listener, and the next sleep reports full progress; Deactivate hides it and unregisters.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionSleep : MissionHelper, IPlayerSleepListener
    {
        private System.Action<float> onUpdateProgress;

        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);
            this.onUpdateProgress = onUpdateProgress;
            LevelManager.Instance.CurrentPlayer.AddSleepListener(this);
        }

        // Деактивируем задание, нужно переопределить в наследниках
        public override void Deactivate()
        {
            gameObject.SetActive(false);
            LevelManager.Instance.CurrentPlayer.RemoveSleepListener(this);
        }

        /// <summary>
        /// Does nothing until Activate has stored a callback.
        /// </summary>
        public void OnSleep()
        {
            if (onUpdateProgress != null)
            {
                onUpdateProgress.Invoke(1f);
            }
        }
    }
}
