using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// The order of storyMissions is the order of the story.
    /// </summary>
    public class AllMissionsConfig : ScriptableObject
    {
        public MissionInfo[] storyMissions;
        public MissionInfo[] otherMissions;
    }
}
