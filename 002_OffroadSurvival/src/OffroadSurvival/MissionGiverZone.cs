/*
 * Holds the callback and the mission offered at this spot. MissionGiver sets both through
 * InitInteraction and clears them together, and ActivateInteract runs the callback if one is set.
 * CurrentMissionInfo exposes what is offered.
 */
using System;
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionGiverZone : MonoBehaviour
    {
        private Action onInteract;
        private MissionInfo currentMissionInfo;

        public MissionInfo CurrentMissionInfo => currentMissionInfo;
        
        public void InitInteraction(Action onInteract, MissionInfo currentMission)
        {
            this.onInteract = onInteract;
            currentMissionInfo = currentMission;
        }

        public void ClearInteraction()
        {
            onInteract = null;
            currentMissionInfo = null;
        }

        public void ActivateInteract()
        {
            onInteract?.Invoke();
        }
    }
}
