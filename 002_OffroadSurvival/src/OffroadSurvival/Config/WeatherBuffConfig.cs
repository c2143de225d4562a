using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Below minHeatTemp the player freezes; from warmTemp up it is hot.
    /// </summary>
    public class WeatherBuffConfig : BuffData
    {
        public float changeTempValue;
        public float decrementHealth;
        public float intervalTemperatureSec;
        public float intervalHealthSec;
        public float minHeatTemp;
        public float warmTemp;
    }
}
