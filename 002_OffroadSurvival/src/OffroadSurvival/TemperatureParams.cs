/*
 * Three temperature states, with Cold as 0, plus a serializable text and color pair.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum TemperatureState
    {
        Cold,
        Warm,
        Hot
    }

    [System.Serializable]
    public struct TemperatureParams
    {
        public string text;
        public Color color;
    }
}
