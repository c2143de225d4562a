/*
 * Lets an NPC offer one mission at a time. It reserves a mission with MissionManager and shows the
 * interaction zone and a head label. On interaction it activates the mission, drops the offer and
 * schedules the next one after giveMissionIntervalMin minutes. Offers are withdrawn while its
 * EnemyControl is out of Patrol or dead. For a bring quest, the NPC becomes immortal and shows an
 * accept zone until DeactivateBringQuest restores it.
 */
using System;
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionGiver : MonoBehaviour
    {
        [SerializeField] private MissionGiverZone interactionZone = default;
        [SerializeField] private MissionAcceptZone acceptZone = default;
        [SerializeField] private GameObject npcLabelPrefab = default;
        [SerializeField] private Transform npcLabelTransform = default;
        [SerializeField] private MissionInfo[] curMissions = default;
        [SerializeField] private float giveMissionIntervalMin = default;

        public Transform headTransform;

        private GameObject npcHeadLabel;
        private MissionInfo curMissionInfo;

        public MissionInfo[] CurMissions
        {
            get => curMissions;
            set => curMissions = value;
        }

        void Start()
        {
            // Both zones start hidden; AssignMission shows the interaction zone only once a
            // mission is reserved.
            interactionZone.gameObject.SetActive(false);

            if (acceptZone != null)
            {
                acceptZone.gameObject.SetActive(false);
            }

            AssignMission();
            
            EnemyControl enemyControl = GetComponent<EnemyControl>();
            if (enemyControl != null)
            {
                enemyControl.AddDeathEvent((EnemyControl control) => { ReleaseMission(); });
                enemyControl.AddChangeStateEvent(OnChangeEnemyState);
            }
        }

        public void AssignMission()
        {
            // An earlier reservation is released first, with its label.
            ReleaseMission();

            // Without configured missions, any mission may be reserved. Otherwise the first one
            // whose tag MissionManager accepts is taken, in array order. If none is available, the
            // NPC stays without an offer or label.
            if (curMissions == null || curMissions.Length == 0)
            {
                curMissionInfo = MissionManager.Instance.AssignRandomMission();
            }
            else
            {
                foreach (MissionInfo missionInfo in curMissions)
                {
                    if (MissionManager.Instance.AssignMission(missionInfo.tag))
                    {
                        curMissionInfo = missionInfo;
                        break;
                    }
                }
            }

            if (curMissionInfo == null)
            {
                return;
            }

            interactionZone.gameObject.SetActive(true);
            interactionZone.InitInteraction(GiveMission, curMissionInfo);
            if (acceptZone != null)
                acceptZone.gameObject.SetActive(false);

            if (npcLabelPrefab != null)
            {
                // The label is parented with worldPositionStays false and then placed at
                // npcLabelTransform's world pose; ReleaseMission destroys it.
                npcHeadLabel = Instantiate(npcLabelPrefab);
                npcHeadLabel.transform.SetParent(transform, false);
                npcHeadLabel.transform.position = npcLabelTransform.position;
                npcHeadLabel.transform.rotation = npcLabelTransform.rotation;
            }
        }

        /// <summary>
        /// Also drops a scheduled offer, so none comes while the NPC is away from Patrol or dead.
        /// </summary>
        public void ReleaseMission()
        {
            CancelInvoke();
            if (curMissionInfo == null)
                return;

            MissionManager.Instance.ReleaseMission(curMissionInfo.tag);
            curMissionInfo = null;

            interactionZone.gameObject.SetActive(false);
            interactionZone.ClearInteraction();

            if (npcHeadLabel != null)
            {
                Destroy(npcHeadLabel);
            }
        }

        private void GiveMission()
        {
            if (curMissionInfo != null)
            {
                MissionManager.Instance.ActivateMission(curMissionInfo.tag);

                // Activation comes before release, and a new offer is scheduled
                // giveMissionIntervalMin minutes later, unless a bring quest now waits on this NPC:
                // its end schedules the offer (DeactivateBringQuest).
                ReleaseMission();
                if (acceptZone == null || !acceptZone.gameObject.activeSelf)
                    ScheduleNextAssignMission();
            }
        }

        private void ScheduleNextAssignMission()
        {
            CancelInvoke();
            // Example: giveMissionIntervalMin 3 reschedules AssignMission in 180 seconds. The
            // CancelInvoke first leaves at most one pending invoke.
            Invoke(nameof(AssignMission), giveMissionIntervalMin * 60);
        }

        private void OnChangeEnemyState(EnemyStateType oldState, EnemyStateType newState)
        {
            // Leaving Patrol withdraws the offer and returning to it re-offers, so missions only
            // appear while the NPC is calm. Patrol to Patrol (the end of a stun) does both.
            if (oldState == EnemyStateType.Patrol)
                ReleaseMission();
            if(newState == EnemyStateType.Patrol)
                AssignMission();
        }

        /// <summary>
        /// acceptZone must be assigned for this and for DeactivateBringQuest. Any current offer is
        /// withdrawn while the bring quest waits on this NPC.
        /// </summary>
        public void ActivateForBringQuest(Action onAcceptInteract)
        {
            EnemyControl enemyControl = GetComponent<EnemyControl>();
            if (enemyControl != null)
            {
                enemyControl.IsImmortal = true;
            }
            ReleaseMission();

            acceptZone.gameObject.SetActive(true);
            acceptZone.InitInteraction(onAcceptInteract);
        }

        /// <summary>
        /// Undoes ActivateForBringQuest, schedules the next ordinary offer and closes the player's
        /// open screen.
        /// </summary>
        public void DeactivateBringQuest()
        {
            EnemyControl enemyControl = GetComponent<EnemyControl>();
            if (enemyControl != null)
            {
                enemyControl.IsImmortal = false;
            }

            acceptZone.gameObject.SetActive(false);
            acceptZone.ClearInteraction();
            
            ScheduleNextAssignMission();
            LevelManager.Instance.CurrentLevel.Player.OnCloseScreen();
        }
    }
}
