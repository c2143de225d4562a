/*
 * Reads the vertical and horizontal input axes every frame, zeroes small horizontal values and
 * forwards both to PlayerControl, which passes them on to the move component.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerInputControl : MonoBehaviour
    {
        /// <summary>
        /// Horizontal values with a magnitude below 0.3 count as zero, so 0.2 becomes 0 while -0.5
        /// passes unchanged; the vertical axis has no dead zone.
        /// </summary>
        private const float ROTATE_DEAD_ZONE = 0.3f;

        private PlayerControl playerControl;

        private float moveDirect;
        private float rotateFactor;


        private void Awake()
        {
            playerControl = GetComponent<PlayerControl>();
        }

        private void Update()
        {
            moveDirect = CnControls.CnInputManager.GetAxis("Vertical");
            rotateFactor = CnControls.CnInputManager.GetAxis("Horizontal");
            if (Mathf.Abs(rotateFactor) < ROTATE_DEAD_ZONE)
            {
                rotateFactor = 0.0f;
            }
            if (playerControl != null)
            {
                playerControl.UpdateMoveInputs(moveDirect);
                playerControl.UpdateRotateInputs(rotateFactor);
            }
        }

        /// <summary>
        /// Zeroes both axes, ends any attack and pushes the zeros through at once instead of
        /// waiting for the next Update.
        /// </summary>
        public void ResetInput()
        {
            moveDirect = 0.0f;
            rotateFactor = 0.0f;
            playerControl.StopAttack();
            playerControl.UpdateMoveInputs(moveDirect);
            playerControl.UpdateRotateInputs(rotateFactor);
        }

        public void ChangeAttackButton(bool isAttack)
        {
            if (isAttack)
            {
                playerControl.StartAttack();
            }
            else
            {
                playerControl.StopAttack();
            }
        }
    }
}
