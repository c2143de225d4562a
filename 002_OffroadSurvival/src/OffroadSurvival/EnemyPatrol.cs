/*
 * Patrol state for an enemy: it alternates walking and idling in a patrol zone until the sight
 * zone reports the player, then asks EnemyControl to switch to Chase if aggro is enabled. Update
 * advances a timer and calls NextAction when the current interval runs out or a walk's path
 * completes. NextAction chooses by mode: onlyStay idles forever, random mode alternates walks to
 * random points with idles, and point mode walks the zone's patrol points in order. The setters
 * let other code assign a zone and resume a route at a given point and direction.
 */
using UnityEngine;

namespace OffroadSurvival
{
    /// <summary> Behavior of patrolling enemy </summary>
    public class EnemyPatrol : EnemyState, ISightListener
    {
        [SerializeField]
        private EnemyPatrolZone patrolZone;
        [SerializeField]
        private float minInterval = 5.0f;
        [SerializeField]
        private float maxInterval = 15.0f;
        [SerializeField]
        private bool onlyStay;

        // Patrol params
        private bool patrolByPoints;
        private EnemyControl selfControl;
        private EnemyMoveControl moveControl;
        private EnemyAnimationControl animControl;
        private EnemySounds sounds;
        private SightZone sightZone;
        private bool enableAggroBehavior = true;

        // State params
        private bool isIdle = true;
        /// <summary>
        /// Seconds the current walk or idle may last; float.MaxValue means only a completed path
        /// can end it.
        /// </summary>
        private float currentActionInterval = 0.0f;
        /// <summary>
        /// Seconds spent in the current action, reset each time NextAction runs from Update.
        /// </summary>
        private float timeOffset;
        private int nextPointIndex = 0;
        private bool patrolForward = true;

        public EnemyPatrolZone PatrolZone { set { patrolZone = value; } }
        public bool IsPatrolByPoints { set { patrolByPoints = value; } }
        public int NextPatrolIndex { set { nextPointIndex = value; } }
        public bool IsPatrolForward { set { patrolForward = value; } }

        /// <summary>
        /// stateType is set in the constructor so StateType is correct from the moment the
        /// component is created.
        /// </summary>
        private EnemyPatrol()
        {
            stateType = EnemyStateType.Patrol;
        }

        private void Awake()
        {
            moveControl = GetComponent<EnemyMoveControl>();
            animControl = GetComponent<EnemyAnimationControl>();
            selfControl = GetComponent<EnemyControl>();
            sightZone = GetComponentInChildren<SightZone>();
            sounds = GetComponentInChildren<EnemySounds>();
        }

        protected override void OnStart()
        {
            // The state listens for sight events only while it is active; OnFinish removes the
            // listener.
            if (sightZone != null)
                sightZone.SetSightListener(this);
            timeOffset = 0.0f;
            moveControl.SetWalkSpeed();
            animControl.ApplyPatrolTrigger();
            NextAction();
            if (sounds != null)
                sounds.SetIdleState(true);
        }

        protected override void OnFinish()
        {
            if (sightZone != null)
                sightZone.ClearSightListener();
            if (sounds != null)
                sounds.SetIdleState(false);
        }

        public void OnClear()
        {
        }

        public void SetAggroBehaviorState(bool enableAggro)
        {
            enableAggroBehavior = enableAggro;
        }

        private void Update()
        {
            timeOffset += Time.deltaTime;
            if (timeOffset >= currentActionInterval)
            {
                timeOffset = 0.0f;
                NextAction();
            }

            // A walk also ends as soon as the move controller reports the path as complete,
            // without waiting for the interval.
            if (!isIdle && moveControl.IsPathCompleted)
            {
                timeOffset = 0.0f;
                NextAction();
            }
        }

        private void NextAction()
        {
            if (onlyStay)
            {
                // float.MaxValue keeps the timer from ever firing, and because the enemy stays
                // idle, the path check never fires either.
                currentActionInterval = float.MaxValue;
                StayIdle();
            }
            else if (!patrolByPoints)
            {
                // In random mode each phase lasts a random time between minInterval and
                // maxInterval (5 to 15 seconds by default), and the phases alternate between
                // walking and idling.
                currentActionInterval = Random.Range(minInterval, maxInterval);
                if (isIdle)
                    GoToNextRandomPoint();
                else
                    StayIdle();
            }
            else
            {
                if (isIdle)
                {
                    // In point mode walking has no time limit, so it ends only when the path
                    // completes; the idle that follows uses a random interval.
                    currentActionInterval = float.MaxValue;
                    GoToNextPatrolPoint();
                }
                else
                {
                    currentActionInterval = Random.Range(minInterval, maxInterval);
                    StayIdle();
                }
            }
        }

        private void GoToNextRandomPoint()
        {
            isIdle = false;
            Vector3 point;
            // Without a patrol zone the destination is the enemy's own position.
            if (patrolZone != null)
                point = patrolZone.FoundRandomPoint();
            else
                point = gameObject.transform.position;
            moveControl.SetDestination(point, true);
            animControl.SetIdleStatus(isIdle);
        }

        private void GoToNextPatrolPoint()
        {
            isIdle = false;
            Vector3 point;
            if (patrolZone != null)
                nextPointIndex = patrolZone.GetPatrolPoint(nextPointIndex, ref patrolForward, out point);
            else
            {
                point = gameObject.transform.position;
                nextPointIndex = 0;
            }
            moveControl.SetDestination(point, true);
            animControl.SetIdleStatus(isIdle);
        }

        private void StayIdle()
        {
            isIdle = true;
            moveControl.Stop();
            animControl.SetIdleStatus(isIdle);
        }

        public void OnPlayerNotice()
        {
            // Chase is requested only when an EnemyControl exists and aggro has not been turned
            // off through SetAggroBehaviorState.
            if (selfControl != null && enableAggroBehavior)
                selfControl.ChangeState(EnemyStateType.Chase);
        }

        public void OnPlayerLost()
        {
        }
    }
}
