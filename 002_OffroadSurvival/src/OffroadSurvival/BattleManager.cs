/*
 * Tracks which enemies are currently fighting the player and switches music around the fight.
 * AddEnemyToBattle starts the battle music when the first new enemy joins. LeftEnemyFromBattle
 * removes an enemy and, once none remain, plays a victory sound unless an enemy ran away during
 * this battle. It then hands music back to the current level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
    public class BattleManager: MonoBehaviour
    {
        [SerializeField]
        private AudioClip battleMusic;
        [SerializeField]
        private float battleMusicVolume = 1;
        [SerializeField]
        private AudioClip victorySound;
        [SerializeField]
        private float victorySoundVolume = 1;

        /// <summary>
        /// Holds each enemy at most once, and its count alone decides IsBattleNow.
        /// </summary>
        private List<EnemyControl> enemies = new List<EnemyControl>();
        /// <summary>
        /// Cleared at battle start and set by any RunAway leave, so one escape suppresses the
        /// victory sound for the whole battle.
        /// </summary>
        private bool isRunAwayExist;

        public bool IsBattleNow
        {
            get { return enemies.Count > 0; }
        }

        public void AddEnemyToBattle(EnemyControl enemyControl)
        {
            if(!enemies.Contains(enemyControl))
            {
                if(enemies.Count == 0)
                {
                    OnStartBattle();
                }

                enemies.Add(enemyControl);
            }
        }

        public void LeftEnemyFromBattle(EnemyControl enemyControl, LeftEnemyReason reason)
        {
            bool result = enemies.Remove(enemyControl);

            if(reason == LeftEnemyReason.RunAway)
            {
                isRunAwayExist = true;
            }

            // Only a call that actually removed an enemy can end the battle, so a repeated leave
            // for the same enemy does not replay the finish.
            if(result && enemies.Count == 0)
            {
                OnFinishBattle();
            }
        }

        private void OnStartBattle()
        {
            isRunAwayExist = false;
            SoundManager.PlayMusic(battleMusic, battleMusicVolume, true, true, 2, 2);
        }

        private void OnFinishBattle()
        {
            if(isRunAwayExist)
            {

            }
            else if(victorySound != null)
            {
                SoundManager.PlaySound(victorySound, victorySoundVolume);
            }

            LevelManager.Instance.CurrentLevel.StartBackMusic();
        }
    }
}
