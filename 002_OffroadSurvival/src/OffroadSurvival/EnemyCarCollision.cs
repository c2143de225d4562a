/*
 * Caches the enemy's EnemyControl and EnemyMoveControl in Awake. The only handler with a body is
 * OnCollisionExit, which sets refuseStarted and zeroes timeForRefuse.
 */
using UnityEngine;
using OffroadSurvival;

namespace OffroadSurvival {
    public class EnemyCarCollision : MonoBehaviour
    {
        private const float MAX_TIME_TO_REFUSE = 3f;

        private EnemyControl currentEnemy;
        private EnemyMoveControl moveControl;

        private bool refuseStarted = false;
        private float timeForRefuse;

        void Awake()
        {
            currentEnemy = GetComponent<EnemyControl>();
            moveControl = GetComponent<EnemyMoveControl>();
        }

        void Update()
        {
        }

        void OnCollisionEnter(Collision collision)
        {
        }

        void OnCollisionExit(Collision collision)
        {
            // Any collision ending, with any collider, sets this flag and restarts the timer at
            // zero.
            refuseStarted = true;
            timeForRefuse = 0;
        }

        private void CarHit(bool withKick, Vector3 hitVector)
        {
        }

        private void Refuse()
        {
        }
    }
}
