using UnityEngine;

namespace OffroadSurvival.Config
{
    public class MissionInfo : ScriptableObject
    {
        public string tag;
        public MissionType type;
        public MissionRewardItem[] rewardItems;
        /// <summary>
        /// Another MissionInfo asset, so missions can chain through this reference.
        /// </summary>
        public MissionInfo nextMission;
        public bool partialMission;
    }
}
