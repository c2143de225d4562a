/*
 * Enums listing the three value levels Min, Max and Current, and the parameter kinds; values
 * follow declaration order, so HealthLevel is 0 and ColdResist is 10.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum ParamValueLevel
    {
        Min,
        Max,
        Current
    }

    public enum ParameterType
    {
        HealthLevel,
        HungryLevel,
        ThirstLevel,
        Stamina,
        Damage,
        Defense,
        Temperature,
        Fuel,
        Power,
        Durability,
        ColdResist,
    }
}
