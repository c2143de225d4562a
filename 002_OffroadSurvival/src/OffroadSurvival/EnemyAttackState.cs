/*
 * Animator state behaviour for the attack state. Entering the state plays the attack sound through
 * EnemySounds, and leaving it tells EnemyAttack that the attack animation finished. Either call is
 * skipped if its component is missing.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class EnemyAttackState : StateMachineBehaviour  {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            EnemyAttack attackControl = animator.gameObject.GetComponent<EnemyAttack>();
            if (attackControl != null) {
                attackControl.OnAnimationAttackFinished();    
            }
        }

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            EnemySounds sounds = animator.gameObject.GetComponent<EnemySounds>();
            if (sounds != null) {
                sounds.PlayAttackSound();
            }
        }
    }
}
