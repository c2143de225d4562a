/*
 * Receives a parameter change with its old value, its new value and the reason.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IParametersListener
    {
        void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason);
    }
}
