/*
 * Reach-a-place mission step. Activate shows the trigger object, stores the progress callback and
 * plays any particle systems under the optional effect object. Full progress is reported at once
 * when the trigger is entered by the player car with the player inside, or by the player on foot.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionReach : MissionHelper
    {
        [SerializeField]
        private GameObject effect;

        private System.Action<float> onUpdateProgress;

        private void Awake()
        {
        }

        /// <summary>
        /// Активация задачи 
        /// </summary>
        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);

            this.onUpdateProgress = onUpdateProgress;

            if (effect != null)
            {
                effect.SetActive(true);

                ParticleSystem[] parts = effect.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem part in parts)
                {
                    part.Play();
                }
            }
        }

        // Деактивируем задание, нужно переопределить в наследниках
        public override void Deactivate()
        {
            gameObject.SetActive(false);
        }

        private void OnTriggerEnter(Collider collider)
        {
            // Если игрок в машине
            PlayerCarControl playerCar = collider.gameObject.GetComponent<PlayerCarControl>();
            // A car without the player inside does not count; that collider then falls through to
            // the on-foot check, which needs a PlayerControl on the same object.
            if (playerCar && playerCar.PlayerInCar)
            {
                onUpdateProgress.Invoke(1);
                return;
            }

            // Если игрок - ногами по земле
            if (collider.gameObject.GetComponent<PlayerControl>() != null)
            {
                onUpdateProgress.Invoke(1);
                return;
            }
        }
    }
}
