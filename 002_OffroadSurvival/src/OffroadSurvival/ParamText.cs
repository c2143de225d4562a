/*
 * Serializable pairing of a UI Text with the ParameterType it shows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct ParamText
    {
        public Text paramText;
        public ParameterType type;
    }
}
