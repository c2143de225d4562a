using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A class, not a struct: the cheat screen's toggles write isOn into the instance the overlay reads.
    /// </summary>
    [System.Serializable]
    public class RemarkInfo
    {
        public RemarkEvents remarkType;
        public string[] remarkTexts;
        public float minTimeSpawnSec;
        public bool isGlobalMinTimeSpawnEnabled;
        public float lowValue;
        public bool isOn;
    }
}
