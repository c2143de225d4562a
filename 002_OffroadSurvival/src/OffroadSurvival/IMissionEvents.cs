/*
 * Callbacks that receive a MissionInfo when a mission is activated or finished.
 */
using UnityEngine;
using OffroadSurvival.Config;

namespace OffroadSurvival
{
    public interface IMissionEvents
    {
        void OnMissionActivated(MissionInfo info);
        void OnMissionFinished(MissionInfo info);
    }
}
