/*
 * Detects active receivers from enemyTeams, tagged "Player" or "PlayerObject", inside this
 * trigger. It calls OnPlayerNotice when one first appears and OnPlayerLost when none remains.
 * FixedUpdate runs before each physics step: it judges the receiver left by the previous step's
 * OnTriggerStay, then clears it. DamageReceiver is therefore null as soon as a step passes without
 * the receiver inside.
 */
using System.Collections;
using UnityEngine;
using System;

namespace OffroadSurvival
{
    class SightZone : MonoBehaviour
    {
        [SerializeField] private DamageReceiverTeam[] enemyTeams = default;

        private IDamageReceiver damageReceiver;
        private bool enemyFound;
        private ISightListener listener;

        public IDamageReceiver DamageReceiver => damageReceiver;

        private void OnTriggerStay(Collider collider)
        {
            if (collider.CompareTag("PlayerObject") || collider.CompareTag("Player"))
            {
                IDamageReceiver receiver = collider.gameObject.GetComponent<IDamageReceiver>();

                if (receiver != null)
                    if (CheckForEnemies(receiver) && receiver.IsActived)
                    {
                        damageReceiver = receiver;
                        if (!enemyFound && listener != null)
                        {
                            listener.OnPlayerNotice();
                        }

                        enemyFound = true;
                    }
            }
        }

        private void FixedUpdate()
        {
            if (enemyFound && damageReceiver == null)
            {
                enemyFound = false;

                if (listener != null)
                {
                    listener.OnPlayerLost();
                }
            }

            damageReceiver = null;
        }

        private bool CheckForEnemies(IDamageReceiver curReceiver)
        {
            // An empty enemyTeams makes FindIndex return -1 for every receiver, so nothing is ever
            // seen.
            int index = Array.FindIndex(enemyTeams, (DamageReceiverTeam curEnemy) => { return curEnemy == curReceiver.Team; });
            
            return index != -1;
        }

        public void SetSightListener(ISightListener listener)
        {
            this.listener = listener;
            StartCoroutine(DefferUpdateListener());
        }

        public void ClearSightListener()
        {
            listener = null;
        }

        /// <summary>
        /// One frame later, a newly set listener is told of a receiver already in sight.
        /// OnTriggerStay would not report it again, because enemyFound is already true.
        /// </summary>
        private IEnumerator DefferUpdateListener()
        {
            yield return null;
            if (enemyFound && damageReceiver != null && listener != null)
                listener.OnPlayerNotice();
        }
    }
}
