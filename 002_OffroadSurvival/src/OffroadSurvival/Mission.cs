/*
 * Holds the state of one mission and saves every state change. A mission starts Disabled.
 * ActivateMission makes it Actived. FinishMission makes it Finished on success or Disabled on
 * failure, and then deactivates it. Each of these state changes is written to the data manager
 * under the mission's tag. Subclasses hook OnMissionActivated and OnMissionDeactivated to attach
 * and detach their own listeners.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class Mission {

        protected Config.MissionInfo info;
        protected MissionState state;
        protected bool isStory;

        public Mission(Config.MissionInfo info, bool isStory)
        {
            this.info = info;
            this.state = MissionState.Disabled;
            this.isStory = isStory;
        }

        public bool IsStory
        {
            get
            {
                return isStory;
            }
        }

        public Config.MissionInfo Info
        {
            get
            {
                return info;
            }
        }

        public MissionState CurrentState
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// A plain flag with no logic in this class.
        /// </summary>
        public bool AssignedNpc
        {
            get;set;
        }

        public void ActivateMission()
        {
            Debug.Log("Activate mission " + info.tag);
            state = MissionState.Actived;
            DataManager.Instance.UpdateMissionState(info.tag, state);
            
            // The state is saved before the subclass hook runs.
            OnMissionActivated();
        }

        /// <summary>
        /// Runs only the hook and a log; the state is left unchanged.
        /// </summary>
        public void DeactivateMission()
        {
            OnMissionDeactivated();
            Debug.Log("Deactivate mission " + info.tag);
        }

        protected virtual void OnMissionActivated()
        {
            
        }

        protected virtual void OnMissionDeactivated()
        {

        }

        public void FinishMission(bool isSuccess)
        {
            if (isSuccess)
            {
                state = MissionState.Finished;
                DataManager.Instance.UpdateMissionState(info.tag, state);
                Debug.Log("Mission " + info.tag + " finished successed!");
            }
            else
            {
                // A failed mission goes back to Disabled rather than to a separate failed state,
                // so it can be activated again.
                state = MissionState.Disabled;
                DataManager.Instance.UpdateMissionState(info.tag, state);
                Debug.Log("Mission " + info.tag + " failed!");
            }

            // Deactivation always follows, on success and on failure.
            DeactivateMission();
        }

        /// <summary>
        /// The default has no zone: it returns false with the origin and radius 0.
        /// </summary>
        public virtual bool GetMissionZone(out Vector3 location, out float radius)
        {
            location = Vector3.zero;
            radius = 0.0f;
            return false;
        }

        /// <summary>
        /// Only the state is restored and saved here; subclasses add any further fields.
        /// </summary>
        public virtual void LoadFromData(MissionData data)
        {
            this.state = data.state;
        }

        public virtual void SaveToData(MissionData data)
        {
            data.state = state;
        }
    }
}
