/*
 * Chase state of an enemy: on start it takes the receiver from the child SightZone as its target,
 * switches to running and registers as listener of both zones. Every half second it sends the
 * mover toward the target's current position. Losing sight returns the enemy to Patrol, and the
 * attack zone reporting a receiver in reach moves it to Attack. OnFinish unregisters both
 * listeners, so a finished state gets no more callbacks.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class EnemyChase : EnemyState, ISightListener, IAttackListener
    {
        private const float UPDATE_TARGET_TIME = 0.5f;

        private EnemyMoveControl moveControl;
        private EnemyAnimationControl animControl;
        private SightZone sightZone;
        private AttackZone attackZone;

        private IDamageReceiver targetPlayer;

        private EnemyControl selfControl;

        private float timeOffset;

        private EnemyChase()
        {
            stateType = EnemyStateType.Chase;
        }

        private void Awake()
        {
            moveControl = GetComponent<EnemyMoveControl>();
            animControl = GetComponent<EnemyAnimationControl>();
            selfControl = GetComponent<EnemyControl>();
            sightZone = GetComponentInChildren<SightZone>();
            attackZone = GetComponentInChildren<AttackZone>();
        }

        protected override void OnStart()
        {
            if (sightZone != null)
            {
                sightZone.SetSightListener(this);
                // The target is read only here. If the sight zone is empty at this moment,
                // targetPlayer stays null and the next UpdateTarget falls back to Patrol.
                targetPlayer = sightZone.DamageReceiver;
                moveControl.SetRunState();
                animControl.ApplyChaseTrigger();
            }

            if (attackZone != null)
            {
                attackZone.SetAttackListener(this);
            }
        }

        protected override void OnFinish()
        {
            if (sightZone != null)
            {
                sightZone.ClearSightListener();
            }

            if (attackZone != null)
            {
                attackZone.ClearAttackListener();
            }
        }

        private void Update()
        {
            // timeOffset is not reset in OnStart, so the first retarget after entering Chase may
            // come sooner than 0.5 s.
            timeOffset += Time.deltaTime;

            if (timeOffset >= UPDATE_TARGET_TIME)
            {
                timeOffset = 0;
                UpdateTarget();
            }
        }

        public void OnPlayerNotice()
        {
        }

        public void OnPlayerLost()
        {
            if (selfControl != null)
            {
                selfControl.ChangeState(EnemyStateType.Patrol);
            }
        }

        private void UpdateTarget()
        {
            if (moveControl != null && targetPlayer != null)
            {
                moveControl.SetDestination(targetPlayer.TargetTransform.position, false);
            }
            else
            {
                OnPlayerLost();
            }
        }

        public void OnPlayerNear()
        {
            if (selfControl != null)
            {
                selfControl.ChangeState(EnemyStateType.Attack);
            }
        }

        public void OnPlayerFar()
        {
        }
    }
}
