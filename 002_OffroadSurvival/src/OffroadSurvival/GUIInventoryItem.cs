/*
 * Makes an inventory icon draggable and clickable: a drag lifts it out of its socket and puts it
 * back at the same parent, local position and sibling index, and a click reports its socket
 * through the callback given to Init. GUIItemContainer.OnDrop calls OnFinishDrag with the drop
 * result and the EventSystem then calls OnEndDrag; both restore the same saved state, so running
 * both leaves the icon in place.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIInventoryItem : MonoBehaviour, IDragItem, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        [SerializeField]
        private Image currentIcon;

        private Vector3 startPosition;
        private Transform startParent;
        private bool isDragSuccesses;
        private GUIInventorySocket parentSocket;
        private int startSiblingIndex = -1;

        private System.Action<GUIInventorySocket> onItemClick;

        public GUIInventorySocket ParentSocket { get { return parentSocket; } }

        public void Init(Sprite sprite, GUIInventorySocket parentSocket, System.Action<GUIInventorySocket> onItemClick)
        {
            currentIcon.sprite = sprite;
            this.onItemClick = onItemClick;
            this.parentSocket = parentSocket;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            startPosition = transform.localPosition;
            startParent = transform.parent;
            // The sibling index is kept so the icon returns to its place in the socket's child
            // order.
            startSiblingIndex = transform.GetSiblingIndex();
            // Raycasts are off while dragging so the drop target beneath the pointer receives
            // them.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            transform.SetParent(GUIController.Instance.transform, true);
            isDragSuccesses = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            transform.SetParent(startParent);
            transform.localPosition = startPosition;
            transform.SetSiblingIndex(startSiblingIndex);
        }

        public void OnFinishDrag(bool success)
        {
            // The result is stored, but the icon is restored either way.
            isDragSuccesses = success;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            transform.SetParent(startParent);
            transform.localPosition = startPosition;
            transform.SetSiblingIndex(startSiblingIndex);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onItemClick != null)
            {
                onItemClick(this.parentSocket);
            }
        }
    }
}
