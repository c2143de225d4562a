using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Each car value is its base plus the car's power times its koeff.
    /// </summary>
    public class CarConfig : ScriptableObject
    {
        public float baseEngineTorque;
        public float koeffPowerEngine;
        public float baseBreakTorque;
        public float koeffPowerBreak;
        public float baseMaxSpeed;
        public float koeffPowerMaxSpeed;
        public float fuelConsumptionBySec;
        public float modsWearBySec;
    }
}
