/*
 * Shows a remark when something that can take buffs enters this trigger, anchored at the player's
 * remark transform.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class RaiseEventZone : MonoBehaviour
    {

        [SerializeField] private RemarkEvents remarksEvent;

        private void OnTriggerEnter(Collider collider)
        {
            // Entering objects without an IBuffReceiver component are ignored.
            IBuffReceiver buffTarget = collider.gameObject.GetComponent<IBuffReceiver>();
            if (buffTarget != null)
            {
                GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(remarksEvent, -1f, -1, LevelManager.Instance.CurrentLevel.RemarksPlayerTransform);
            }
        }
    }
}
