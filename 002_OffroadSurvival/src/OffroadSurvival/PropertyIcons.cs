/*
 * Serializable pairing of a ParameterType with a Sprite used as a GUI icon.
 */
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct PropertyIcons
    {
        public ParameterType paramType;
        public Sprite guiIcon;
    }
}
