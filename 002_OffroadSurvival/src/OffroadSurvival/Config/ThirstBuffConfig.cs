using UnityEngine;

namespace OffroadSurvival.Config
{
    public class ThirstBuffConfig : BuffData
    {
        public float decrementThirst;
        public float decrementHealth;
        /// <summary>
        /// Thirst and health each keep their own interval, unlike the other buffs.
        /// </summary>
        public float intervalThirstSec;
        public float intervalHealthSec;
    }
}
