using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// One interval field serves both decrements, unlike ThirstBuffConfig's two intervals.
    /// </summary>
    public class FatiqueBuffConfig : BuffData
    {
        public float decrementStamina;
        public float decrementHealth;
        public float intervalSec;
    }
}
