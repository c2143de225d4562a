/*
 * Keeps a list of damageable targets currently inside this weapon's trigger, and exposes the first
 * one through TopVictim. A target is added on trigger enter only when it is active, belongs to one
 * of the enemy teams, is not the owner object and is not already listed. It is removed on trigger
 * exit or when it raises OnDeactivated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OffroadSurvival
{
    public class WeaponControl : MonoBehaviour
    {
        [SerializeField] private GameObject selfGameObj;
        [SerializeField] private DamageReceiverTeam[] enemyTeams;
        private List<IDamageReceiver> victims = new List<IDamageReceiver>();

        /// <summary>
        /// First returns the earliest entry still present, because the list keeps entry order.
        /// </summary>
        public IDamageReceiver TopVictim => victims.Count > 0 ? victims.First() : null;


        private void OnTriggerEnter(Collider collider)
        {
            var possibleVictim = collider.GetComponent<IDamageReceiver>();
            if (possibleVictim != null &&
                possibleVictim.IsActived &&
                CheckForEnemies(possibleVictim) &&
                collider.gameObject != selfGameObj && 
                !victims.Contains(possibleVictim))
            {
                // The subscription lets a target that deactivates while still inside drop out
                // without a trigger exit.
                possibleVictim.OnDeactivated += OnDeactivated;
                victims.Add(possibleVictim);
            }

        }

        private void OnTriggerExit(Collider collider)
        {
            var possibleVictim = collider.GetComponent<IDamageReceiver>();
            if (possibleVictim != null &&
                collider.gameObject != selfGameObj && 
                victims.Contains(possibleVictim))
            {
                possibleVictim.OnDeactivated -= OnDeactivated;
                victims.Remove(possibleVictim);
            }
        }

        private bool CheckForEnemies(IDamageReceiver curReceiver)
        {
            // Matches the receiver's team against the Inspector list; an empty list treats nothing
            // as an enemy.
            int index = System.Array.FindIndex(enemyTeams, curEnemy => curEnemy == curReceiver.Team);
            return index != -1;
        }

        private void OnDeactivated(IDamageReceiver victim )
        {
            victims.Remove(victim);
        }

    }

}
