/*
 * Two reasons an enemy is gone: RunAway, which is 0, or Death, which is 1.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum LeftEnemyReason
    {
        RunAway,
        Death
    }
}
