/*
 * Translates enemy behaviour calls into Animator parameters on the same GameObject. These are a
 * speed float, a walk flag, bool flags for waiting to attack and being stunned, and chase, patrol,
 * attack and death triggers that reset one another. The Animator is fetched in Awake, so no method
 * works before Awake has run.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class EnemyAnimationControl : MonoBehaviour
    {
        private Animator animator;


        private bool isWalkState = true;

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void SetMoveSpeed(float moveSpeed, bool isWalk)
        {
            animator.SetFloat("animSpeed", moveSpeed);
            // The walk flag is set for any speed above 0.001 in either direction; for example,
            // 0.0005 leaves it false.
            animator.SetBool("toWalk", Mathf.Abs(moveSpeed) > 0.001f);
        }

        public void SetIdleStatus(bool isIdle)
        {
        }

        public void SetWaitForAttackStatus(bool isWaitAttack)
        {
            animator.SetBool("waitAttack", isWaitAttack);
        }

        public void ApplyChaseTrigger()
        {
            animator.SetBool("waitAttack", false);
            animator.SetTrigger("Chase");
            // Clearing the other triggers stops one that was set earlier but not yet consumed from
            // firing a transition after this one.
            animator.ResetTrigger("Patrol");
            animator.ResetTrigger("Attack");
            isWalkState = false;
        }

        public void ApplyPatrolTrigger()
        {
            animator.SetBool("waitAttack", false);
            animator.SetTrigger("Patrol");
            animator.ResetTrigger("Chase");
            animator.ResetTrigger("Attack");
            isWalkState = true;
        }

        public void ApplyAttackTrigger()
        {
            animator.SetTrigger("Attack");
            animator.ResetTrigger("Patrol");
            animator.ResetTrigger("Chase");
        }

        public void ApplyDeathTrigger() {
            animator.SetTrigger("Death");
            animator.ResetTrigger("Patrol");
            animator.ResetTrigger("Chase");
            animator.ResetTrigger("Attack");
        }

        public void ApplyStun() {
            animator.SetTrigger("Stun");
            animator.SetBool("isStunned", true);
        }

        public void ReleaseStun() {
            // The trigger is reset too, in case the stun transition never consumed it.
            animator.ResetTrigger("Stun");
            animator.SetBool("isStunned", false);
        }

        public void StopAnimations() {
            animator.speed = 0f;
        }

        public void ResumeAnimations() {
            // Sets speed back to 1, not to whatever speed was in use before StopAnimations.
            animator.speed = 1f;
        }
    }
}
