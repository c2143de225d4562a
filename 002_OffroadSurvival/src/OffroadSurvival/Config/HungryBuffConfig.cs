using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// One interval field serves both decrements, as in FatiqueBuffConfig.
    /// </summary>
    public class HungryBuffConfig : BuffData
    {
        public float decrementHungry;
        public float decrementHealth;
        public float intervalSec;
    }
}
