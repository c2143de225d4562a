/*
 * A drop zone and display for the installed car mods. It fills its child slots from a
 * CarModSystem. Drops on itself are forwarded to a listener, and the listener's result is reported
 * back to the dragged item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace OffroadSurvival {
	public class GUICarMods : MonoBehaviour, IDropHandler {

        private GUICarModItem[] items;

        private IDropListener dropListener;
        private CarModSystem carModSystem;

        public CarModSystem CarModSystem { get { return carModSystem; } }

        private void Awake() {
            // Only slots on objects that are active at Awake are collected.
            items = GetComponentsInChildren<GUICarModItem>();
        }

        private void OnEnable() {
        }

        private void OnDisable()
        {
        }

        public void SetDropListener(IDropListener listener) {
            dropListener = listener;
        }

        public void ClearListener() {
            dropListener = null;
        }

        public void SetCarModSystem(CarModSystem carModSystem) {
            this.carModSystem = carModSystem;
        }

        /// <summary>
        /// SetCarModSystem must run first. A slot is activated when its mod exists; an empty slot
        /// keeps its current active state and is cleared.
        /// </summary>
        public void UpdateMods() {
            foreach (var item in items) {
                var modItem = carModSystem.FoundItem(item.CarModType);
                if (modItem != null) {
                    item.gameObject.SetActive(true);
                    item.Init(modItem.Icon, modItem);
                } else {
                    item.Init(null, null);
                }
            }
        }
        
        public void OnDrop(PointerEventData eventData)
		{
            if (dropListener != null) {
                // Without a listener, drops are ignored and the dragged item is not notified.
                bool success = dropListener.OnDrop(eventData.pointerDrag, gameObject);
                IDragItem item = eventData.pointerDrag.GetComponent<IDragItem>();
                if (item != null) {
                    item.OnFinishDrag(success);
                }
            }
		}
    }

}
