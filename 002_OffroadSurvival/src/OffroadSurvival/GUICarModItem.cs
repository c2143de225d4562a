/*
 * A slot for one car mod type. Init shows the installed mod's icon, durability and Power change,
 * or an empty slot. The slot can be dragged with the pointer. Dragging lifts it to the
 * GUIController's transform, and when the drag ends it always returns to its start parent and
 * position. The drop itself is handled by whatever receives OnDrop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace OffroadSurvival {

	public class GUICarModItem : MonoBehaviour, IDragItem, IBeginDragHandler, IDragHandler, IEndDragHandler {

        [SerializeField] Image itemIcon;
        [SerializeField] CarModType type;
        [SerializeField] Text durabilityText;
        [SerializeField] Text powerText;
        [SerializeField] Text typeName;
        [SerializeField] Image filledBack;

        private CarModItem currentItem;

        private Vector3 startPosition;
        private Transform startParent;
        private bool successDragged = false;

        public CarModType CarModType { get { return type; } }
        public CarModItem CurrentItem { get { return currentItem; } }
        public bool SuccessDragged { set { successDragged = value; } }

        public void Init(Sprite icon, CarModItem currentItem) {
            itemIcon.sprite = icon;
            this.currentItem = currentItem;
            if (typeName != null) {
                typeName.text = type.ToString();
            }
            filledBack.gameObject.SetActive(currentItem != null);
            // Without an item, the icon is made fully transparent rather than hidden.
            itemIcon.color = currentItem != null ? Color.white : Color.clear;

            if (durabilityText != null) {
                if (currentItem != null) {
                    // Formatted as a whole number, so a durability of 73.6 shows as 74.
                    durabilityText.text = currentItem.Durability.ToString("0");
                } else {
                    durabilityText.text = "-";
                }
            }
            if (powerText != null) {
                if (currentItem != null) {
                    var changedPowerParam = currentItem.ChangedParams;
                    powerText.text = "-";
                    foreach (var p in changedPowerParam) {
                        // If several Power entries exist the last one is shown; with none the text
                        // shows "-".
                        if (p.paramType == ParameterType.Power) {
                            powerText.text = p.paramValue.ToString("0");
                        }
                    }
                } else {
                    powerText.text = "-";
                }
            }
        }

        public void Clear() {
            if (durabilityText != null) {
                durabilityText.text = "-";
            }
            if (powerText != null) {
                powerText.text = "-";
            }
        }

		public void OnBeginDrag(PointerEventData eventData)
		{
			startPosition = transform.position;
			startParent = transform.parent;
			// Turning off raycast blocking lets the pointer reach drop targets under the dragged
			// slot, such as GUICarMods.
			GetComponent<CanvasGroup>().blocksRaycasts = false;
			// Reparenting to the controller while keeping the world position draws the slot above
			// other UI as it follows the pointer.
			transform.SetParent(GUIController.Instance.transform, true);
			successDragged = false;
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			transform.position = eventData.position;
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			GetComponent<CanvasGroup>().blocksRaycasts = true;
            Debug.Log("End drag. Current parent: " + transform.parent.name);
			// The slot snaps back whether or not the drop succeeded.
			transform.SetParent(startParent);
			transform.position = startPosition;
            // An empty slot also resets its texts to dashes.
            if (currentItem == null) {
                Clear();
            }
  		}

        public void OnFinishDrag(bool success) {
        }
	}
}
