/*
 * Reports whether an active receiver from one of enemyTeams, tagged "Player" or "PlayerObject", is
 * inside this trigger. It tells the current listener when such a receiver first appears and again
 * when it goes. Unity runs FixedUpdate before each physics step and OnTriggerStay after it. So
 * FixedUpdate first judges the receiver stored by the previous step, then clears it for the step
 * about to run. DamageReceiver therefore holds the receiver seen in the most recent step, or null.
 */
using System.Collections;
using UnityEngine;
using System;

namespace OffroadSurvival
{
    class AttackZone : MonoBehaviour
    {
        [SerializeField] private DamageReceiverTeam[] enemyTeams = default;

        private IDamageReceiver damageReceiver;
        private bool enemyFound;
        private IAttackListener listener;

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
                            listener.OnPlayerNear();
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
                    listener.OnPlayerFar();
                }
            }

            damageReceiver = null;
        }

        private bool CheckForEnemies(IDamageReceiver curReceiver)
        {
            // FindIndex returns -1 when no team matches, so an empty enemyTeams rejects every
            // receiver.
            int index = System.Array.FindIndex(enemyTeams, (DamageReceiverTeam curEnemy) => { return curEnemy == curReceiver.Team; });
            
            return index != -1;
        }

        public void SetAttackListener(IAttackListener listener)
        {
            this.listener = listener;
            StartCoroutine(DefferUpdateListener());
        }

        public void ClearAttackListener()
        {
            listener = null;
        }

        /// <summary>
        /// One frame later, a listener set while a receiver is already inside still gets
        /// OnPlayerNear. OnTriggerStay would not call it again, because enemyFound is already true.
        /// </summary>
        private IEnumerator DefferUpdateListener()
        {
            yield return null;
            if (enemyFound && damageReceiver != null && listener != null)
                listener.OnPlayerNear();
        }
    }
}
