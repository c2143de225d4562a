using UnityEngine;

namespace OffroadSurvival
{
    // Класс для состояния атаки, чтобы убирать флаг isDamageStay, когда покидаем эту анимацию
    public class AttackState : StateMachineBehaviour
    {

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            PlayerMoveControl control = animator.gameObject.GetComponent<PlayerMoveControl>();
            if (control != null)
            {
                control.SetStayState(false);
            }        
        }
    }
}
