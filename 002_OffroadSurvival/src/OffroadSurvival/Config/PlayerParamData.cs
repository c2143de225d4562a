/*
 * Serializable record of one parameter's type with its max, min and current level values.
 */
using UnityEngine;

namespace OffroadSurvival.Config
{
    [System.Serializable]
    public struct PlayerParamData
    {
        public ParameterType type;
        public float maxLevel;
        public float minLevel;
        public float currentLevel;
    }
}
