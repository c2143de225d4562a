/*
 * Animator state behaviour that, when its state is exited, returns the animated enemy to patrol
 * through EnemyControl.EnablePatrol.
 */
using UnityEngine;

using OffroadSurvival;

public class EnemyEnablePatrolState : StateMachineBehaviour {
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		EnemyControl enemyControl = animator.gameObject.GetComponent<EnemyControl>();
		if (enemyControl != null) {
			enemyControl.EnablePatrol();
		}
	}
}
