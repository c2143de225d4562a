/*
 * Fifteen level ids numbered from 0, so the integer value of Level1 is 0 and that of Level15 is
 * 14, each one below its level number.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum LevelIds 
    {
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8,
        Level9,
        Level10,
        Level11,
        Level12,
        Level13,
        Level14,
        Level15
    }
}
