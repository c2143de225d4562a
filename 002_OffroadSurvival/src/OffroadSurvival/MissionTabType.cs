/*
 * Three mission tab kinds; Story is 0 and therefore the default value.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum MissionTabType
    {
        Story,
        Other,
        Completed
    }
}
