/*
 * Keeps this object hidden until a chosen mission finishes. When the game starts with story mode
 * active and that mission not yet finished, Start hides the object and subscribes to mission
 * events. OnMissionFinished then shows the object again and unsubscribes. If the mission is not
 * found, is already finished, or story mode is off, the object simply stays visible.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class CheckForCompleteMission : MonoBehaviour, IMissionEvents {
        [SerializeField]
        private Config.MissionInfo needCompletedMission = null;

        public void OnMissionActivated(Config.MissionInfo info)
        {
        }

        public void OnMissionFinished(Config.MissionInfo info)
        {
            // This is a direct interface call from the mission manager, so it still arrives while
            // the object is inactive.
            if (info == needCompletedMission)
            {
                gameObject.SetActive(true);
                MissionManager.Instance.RemoveMissionEventListener(this);
            }
        }

        private void Start()
        {
            Mission mission = MissionManager.Instance.FindMission(needCompletedMission);
            if (mission != null 
                && mission.CurrentState != MissionState.Finished
                && MissionManager.Instance.IsStoryActivated)
            {
                MissionManager.Instance.AddMissionEventListener(this);
                gameObject.SetActive(false);
            }
        }
    }
}
