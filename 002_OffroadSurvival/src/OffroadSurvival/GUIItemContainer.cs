/*
 * Builds and refreshes a grid of GUIInventorySocket objects for an ItemContainer and forwards
 * drops on it to a drop listener. SetItemContainer sizes the grid and creates one GUI socket per
 * model socket, UpdateContainer fills them, ToSelect moves the highlight, and OnDrop hands the
 * dragged object to the listener and reports the result back to the dragged item. Disabling the
 * object destroys all GUI sockets, and only another SetItemContainer call rebuilds them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIItemContainer : MonoBehaviour, IDropHandler
    {
        [SerializeField]
        private GameObject guiItemPrefab;

        private ItemContainer currentContainer;
        private IDropListener dropListener;
        private List<GUIInventorySocket> items = new List<GUIInventorySocket>();

        public List<GUIInventorySocket> Items { get { return items; } }

        public ItemContainer CurrentContainer { get { return currentContainer; } }

        private void OnEnable()
        {

        }

        private void OnDisable()
        {
            ClearItems();
        }

        public void SetItemContainer(ItemContainer itemContainer, Action<GUIInventorySocket> onItemClick)
        {
            currentContainer = itemContainer;
            GridLayoutGroup group = GetComponent<GridLayoutGroup>();
            if (group != null)
            {
                // The constraint count is the ceiling of the square root of the socket count, so
                // 10 sockets give 4.
                float columns = Mathf.Ceil(Mathf.Sqrt(currentContainer.GetSockets().Length));
                group.constraintCount = (int)columns;
            }
            ClearItems();

            for (int i = 0; i < currentContainer.GetSockets().Length; i++)
            {
                GameObject go = GameObject.Instantiate(guiItemPrefab);
                go.transform.SetParent(this.transform, false);
                GUIInventorySocket socket = go.GetComponent<GUIInventorySocket>();
                // Each socket is created empty, with its list position as its index;
                // UpdateContainer then fills it.
                socket.Init(i, null, 0, null, this, onItemClick);
                items.Add(socket);
            }

            UpdateContainer();

        }

        public void UpdateContainer()
        {
            int index = 0;
            // Items are packed forward, skipping empty sockets and items that are invisible in the
            // inventory. For model sockets [A, empty, B invisible, C], GUI slot 0 shows A, slot 1
            // shows C, and the rest are emptied. A GUI slot's SocketIndex is therefore its place
            // in the grid, not the model socket of its item.
            foreach (InventorySocket socket in currentContainer.GetSockets())
            {
                if (socket.CurrentItem != null && !socket.CurrentItem.IsInvisibleForInventory)
                {
                    GUIInventorySocket guiSocket = items[index++];
                    guiSocket.UpdateInfo(socket.Count, socket.CurrentItem);
                }
            }

            for(int i = index; i < items.Count; i++)
            {
                items[i].UpdateInfo(0, null);
            }
        }

        public void SetDropListener(IDropListener listener)
        {
            dropListener = listener;
        }

        public void ClearListener()
        {
            dropListener = null;
        }

        private void ClearItems()
        {
            foreach (var item in items)
            {
                // Destroy takes effect at the end of the frame, but the list is emptied at once.
                Destroy(item.gameObject);
            }
            items.Clear();
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (dropListener != null)
            {
                // Drops onto a container with ReceiveItemsDisabled set are ignored, and the
                // dragged item is not told.
                if(!currentContainer.ReceiveItemsDisabled)
                {
                    bool dropResult = dropListener.OnDrop(eventData.pointerDrag, this.gameObject);
                    IDragItem dragItem = eventData.pointerDrag.GetComponent<IDragItem>();
                    if (dragItem != null)
                    {
                        dragItem.OnFinishDrag(dropResult);
                    }
                }
            }
        }

        public void ToSelect(GUIInventorySocket item)
        {
            // Passing null, or a socket not in this grid, clears every highlight.
            foreach(GUIInventorySocket socket in items)
            {
                socket.SetSelectState(socket == item);
            }
        }
    }
}
