/*
 * Tracks a kill-enemies mission step. Activate subscribes to each listed enemy's death event,
 * hides the enemies already counted in the saved progress, and turns on and plays every particle
 * system under the effect objects. Each death raises a counter, and its ratio to the list length
 * goes to the owning mission as progress. Deactivate unsubscribes, detaches the enemies and hides
 * the object and its effects.
 */
using UnityEngine;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class MissionKillEnemies : MissionHelper
    {
        [SerializeField]
        private EnemyControl[] enemiesToKill;

        [SerializeField]
        private GameObject[] effects;

        private System.Action<float> onUpdateProgress;
        private int enemyDeactivatedCount;

        private void Awake()
        {
        }

        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);

            this.onUpdateProgress = onUpdateProgress;

            foreach (EnemyControl enemy in enemiesToKill)
            {
                enemy.AddDeathEvent(OnEnemyDeath);
            }

            // Если миссия была сохранена, то отключаем врагов, которые уже были убиты
            enemyDeactivatedCount = (int)(progress * enemiesToKill.Length);
            // Enemies are hidden from the front of the array by saved progress, with the count
            // truncated to an int: 0.75 with 4 enemies hides indices 0, 1 and 2.
            for (int i = 0; i < enemyDeactivatedCount; i++)
            {
                enemiesToKill[i].gameObject.SetActive(false);
            }

            if (effects.Length > 0)
            {
                foreach (GameObject effect in effects)
                {
                    effect.SetActive(true);

                    ParticleSystem[] parts = effect.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem part in parts)
                    {
                        part.Play();
                    }
                }
            }
        }

        // Деактивируем задание, нужно переопределить в наследниках
        public override void Deactivate()
        {
            foreach (EnemyControl enemy in enemiesToKill)
            {
                enemy.RemoveDeathEvent(OnEnemyDeath);
                // Отсоединяем врагов, чтобы при перезагрузке не были уничтожены
                enemy.gameObject.transform.SetParent(null, true);
            }

            gameObject.SetActive(false);
            foreach (GameObject effect in effects)
            {
                effect.SetActive(false);
            }
        }

        /// <summary>
        /// Progress is deaths divided by list length; with 5 enemies the second death reports 0.4
        /// and the fifth reports 1.
        /// </summary>
        private void OnEnemyDeath(EnemyControl enemy)
        {
            enemyDeactivatedCount++;
            float progress = (float)enemyDeactivatedCount / enemiesToKill.Length;
            if (onUpdateProgress != null)
            {
                onUpdateProgress.Invoke(progress);
            }
        }
    }
}
