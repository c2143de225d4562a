/*
 * Attack state of an enemy: it stops movement, starts the attack animation and keeps turning
 * toward the receiver reported by the child AttackZone. It hands control back to Chase as soon as
 * that zone reports none. After each attack animation ends, a cooldown of attackCooldownSec
 * seconds keeps the animator in its waiting status before the next attack.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class EnemyAttack : EnemyState
    {
        [SerializeField] private float attackCooldownSec = default;

        private EnemyMoveControl moveControl;
        private EnemyAnimationControl animControl;
        private AttackZone attackZone;
        private EnemyControl selfControl;

        private float timeOffset;
        private bool isCooldown;

        public IDamageReceiver CurrentTarget => attackZone.DamageReceiver;

        private EnemyAttack()
        {
            stateType = EnemyStateType.Attack;
        }

        private void Awake()
        {
            moveControl = GetComponent<EnemyMoveControl>();
            animControl = GetComponent<EnemyAnimationControl>();
            selfControl = GetComponent<EnemyControl>();
            attackZone = GetComponentInChildren<AttackZone>();
        }

        protected override void OnStart()
        {
            if (attackZone != null)
            {
                moveControl.Stop();

                isCooldown = false;
                animControl.SetWaitForAttackStatus(false);
                animControl.ApplyAttackTrigger();

                // The zone may already be empty when the state starts, and the enemy then returns
                // to Chase at once.
                if (attackZone.DamageReceiver == null)
                {
                    selfControl.ChangeState(EnemyStateType.Chase);
                }
            }
        }

        protected override void OnFinish()
        {
            animControl.SetWaitForAttackStatus(false);
        }

        private void Update()
        {
            if (attackZone.DamageReceiver != null)
            {
                Vector3 direcition = attackZone.DamageReceiver.TargetTransform.position - transform.position;
                // Zeroing the height keeps the enemy upright, so it turns only around the vertical
                // axis. Slerp covers the fraction Time.deltaTime * 3 of the remaining angle each
                // frame, about 5% at 60 fps, so the turn eases in instead of snapping.
                direcition.y = 0;
                Quaternion lookRotation = Quaternion.LookRotation(direcition);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 3);
            }
            else
            {
                selfControl.ChangeState(EnemyStateType.Chase);
            }


            // Example: with attackCooldownSec = 1.5 and frames of 0.02 s, the waiting status
            // clears after about 75 frames. The count starts from the reset that
            // OnAnimationAttackFinished made.
            if (isCooldown)
            {
                timeOffset += Time.deltaTime;
                if (timeOffset >= attackCooldownSec)
                {
                    isCooldown = false;
                    animControl.SetWaitForAttackStatus(false);
                }
            }
        }

        public void OnPlayerNear()
        {
        }

        public void OnPlayerFar()
        {
            if (selfControl != null)
            {
                animControl.SetWaitForAttackStatus(false);
                selfControl.ChangeState(EnemyStateType.Chase);
            }
        }

        /// <summary>
        /// Nothing happens while this component is disabled, so no cooldown starts then.
        /// </summary>
        public void OnAnimationAttackFinished()
        {
            if (enabled)
            {
                isCooldown = true;
                timeOffset = 0f;
                animControl.SetWaitForAttackStatus(true);
            }
        }
    }
}
