/*
 * Plain data that pairs an enemy with a timeForRespawn value.
 */
using UnityEngine;

namespace OffroadSurvival
{
    internal class ApplicantForRespawn {
        public EnemyControl enemy;
        public float timeForRespawn;
    }
}
