using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A MissionInfo asset that adds the car mod types to equip.
    /// </summary>
    public class EquipCarMissionInfo : MissionInfo
    {
        public CarModType[] needEquipMods;
    }
}
