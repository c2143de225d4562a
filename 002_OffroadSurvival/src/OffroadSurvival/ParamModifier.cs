/*
 * Serializable description of one parameter change: which parameter, which value level, the
 * amount, and whether the modifier kind is Absolute or Relative.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum ParamModifierType
    {
        Absolute,
        Relative
    }

    [System.Serializable]
    public struct ParamModifier
    {
        public ParameterType paramType;
        public ParamModifierType modifierType;
        public ParamValueLevel paramLevel;
        public float paramValue;
    }
}
