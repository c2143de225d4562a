using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A MissionInfo asset that adds the prefab of the item to find.
    /// </summary>
    public class FindItemMissionInfo : MissionInfo
    {
        public GameObject itemPrefab;
    }
}
