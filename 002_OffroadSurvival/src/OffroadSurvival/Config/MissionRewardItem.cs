using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Serializable struct, so reward arrays are edited inline on MissionInfo.
    /// </summary>
    [System.Serializable]
    public struct MissionRewardItem
    {
        public GameObject item;
        public int count;
    }
}
