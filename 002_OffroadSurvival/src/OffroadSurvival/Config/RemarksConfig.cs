using UnityEngine;

namespace OffroadSurvival.Config
{
    public class RemarksConfig : ScriptableObject
    {
        public RemarkInfo[] remarks;
        /// <summary>
        /// Seconds, one value for the whole list rather than one per remark.
        /// </summary>
        public float globalMinTimeSpawnSec;
    }
}
