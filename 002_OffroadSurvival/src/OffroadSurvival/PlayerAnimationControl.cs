/*
 * Feeds the movement speeds of the PlayerMoveControl on the same object into Animator parameters
 * every frame. It also exposes calls for attack, death, respawn and pausing.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerAnimationControl : MonoBehaviour
    {
        private const float DEF_WALK_FACTOR = 2.5f;
        private const float DEF_RUN_FACTOR = 6.0f;
    
        private Animator animator;
        private PlayerMoveControl moveControl;
        private bool isAttack = false;
    
        private void Awake()
        {
            // Both components are fetched once, so they must be on this GameObject before Awake
            // runs.
            animator = GetComponent<Animator>();
            moveControl = GetComponent<PlayerMoveControl>();
        }

        private void Start()
        {
            
        }

        private void Update()
        {
            animator.SetFloat("moveSpeed", moveControl.CurrentSpeed);
            animator.SetFloat("complexMoveSpeed", moveControl.ComplexMoveSpeed);
        }

        public void SetAttackState( bool isAttack )
        {
            this.isAttack = isAttack;
            animator.SetBool("isAttack", isAttack);
        }
        
        public void Death()
        {
            animator.SetTrigger("Death");
        }
        
        public void Respawn()
        {
            // Animator.Play switches to the named state at once, skipping any transition out of
            // the current state.
            animator.Play("Idle/Walk");
        }

        /// <summary>
        /// Speed 0 freezes the Animator in place; ResumeAnimations restores normal playback at
        /// speed 1.
        /// </summary>
        public void StopAnimations() 
            => animator.speed = 0.0f;
        public void ResumeAnimations() 
            => animator.speed = 1.0f;
    }
}
