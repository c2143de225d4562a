using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// The ranges a generated car mod's durability and power are rolled in.
    /// </summary>
    [System.Serializable]
    public class CarModItemConfig : ItemConfig
    {
        public CarModType modType;
        public float minDurability;
        public float maxDurability;
        public float minPower;
        public float maxPower;
    }
}
