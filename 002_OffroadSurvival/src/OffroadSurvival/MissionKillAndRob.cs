/*
 * Tracks a rob-enemies mission step. While it is active, each listed enemy's robbed event raises a
 * counter, and the counter divided by the list length is reported to the owning mission as
 * progress. Activate restores saved progress by hiding enemies from the front of the array;
 * Deactivate unsubscribes from the enemies and detaches them.
 */
using UnityEngine;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class MissionKillAndRob : MissionHelper
    {
        [SerializeField]
        private EnemyControl[] enemiesToRob;

        private System.Action<float> onUpdateProgress;
        private int enemyDeactivatedCount;

        private void Awake()
        {
        }

        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);
            this.onUpdateProgress = onUpdateProgress;

            foreach (EnemyControl enemy in enemiesToRob)
            {
                enemy.AddRobbedEvent(OnEnemyRobbed);
            }

            // Если миссия была сохранена, то отключаем врагов, которые уже были обокрадены
            enemyDeactivatedCount = (int)(progress * enemiesToRob.Length);
            // Saved progress maps to enemies by array position: progress 0.5 with 4 enemies hides
            // indices 0 and 1.
            for (int i = 0; i < enemyDeactivatedCount; i++)
            {
                enemiesToRob[i].gameObject.SetActive(false);
            }
        }

        // Деактивируем задание, нужно переопределить в наследниках
        public override void Deactivate()
        {
            foreach (EnemyControl enemy in enemiesToRob)
            {
                enemy.RemoveRobbedEvent(OnEnemyRobbed);
                // Отсоединяем врагов, чтобы при перезагрузке не были уничтожены
                enemy.gameObject.transform.SetParent(null, true);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Counts any robbed enemy without checking which one it is; the third of 4 reports 0.75.
        /// </summary>
        private void OnEnemyRobbed(EnemyControl enemy)
        {
            enemyDeactivatedCount++;
            float progress = (float)enemyDeactivatedCount / enemiesToRob.Length;
            if (onUpdateProgress != null)
            {
                onUpdateProgress.Invoke(progress);
            }
        }
    }
}
