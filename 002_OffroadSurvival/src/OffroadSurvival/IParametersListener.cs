using UnityEngine;

namespace OffroadSurvival
{
    public interface IParametersListener
    {
        /// <summary>
        /// Despite their names, the values belong to whichever ParameterType is passed, not only
        /// health.
        /// </summary>
        void OnParamChanged(ParameterType type, float oldHealth, float newHealth, ChangeReason reason);
    }
}
