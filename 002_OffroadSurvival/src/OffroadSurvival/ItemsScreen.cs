/*
 * Drives the two-sided inventory screen: the player's container on the left and an opened
 * container on the right, which may be an enemy, a level box or a car. Init binds both GUI
 * containers, sets the avatar and chooses the car panel or the take-all button. Items move through
 * MoveItem, which is reached by drag-and-drop (OnDrop), a double click (OnItemClick) or TakeAll. A
 * single click selects an item and shows its tooltip. Consume and destroy act on the last clicked
 * socket and hand the work to the game listener. Items with a non-empty UniqueTag can never go to
 * the right side, be consumed or be destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using OffroadSurvival.Config;
using System.Collections.Generic;

namespace OffroadSurvival
{
    public class ItemsScreen : GUIScreen, IDropListener
    {
        [SerializeField] private GUIItemContainer leftGUIItemContainer;
        [SerializeField] private GUIItemContainer rightGUIItemContainer;
        [SerializeField] private GUICarAddPanel carAdditivePanel;
        [SerializeField] private Button takeAllButton;
        [SerializeField] private Button buttonConsume;
        [SerializeField] private Button buttonDestroy;
        [SerializeField] private Image interactAvaImage;
        [SerializeField] private GUIItemTooltip itemTooltip;

        [SerializeField] private AudioClip inventoryOpenSound;
        [SerializeField] private float inventoryOpenSoundVolume = 1f;
        [SerializeField] private AudioClip itemsPickupSound;
        [SerializeField] private float itemsPickupSoundVolume = 1f;
        [SerializeField] private AudioClip itemsReceivedSound;
        [SerializeField] private float itemsReceivedSoundVolume = 1f;
        [SerializeField] private AudioClip itemsDestorySound;
        [SerializeField] private float itemsDestorySoundVolume = 1f;

        /// <summary>
        /// Holds the game listener cast to IItemsScreen. It is null when there is no listener or
        /// the listener does not implement the interface, and the consume, destroy and close
        /// actions then skip it.
        /// </summary>
        private IItemsScreen itemsScreenListener;

        /// <summary>
        /// Last click's socket, item and time, used to spot a double click: the same socket holding
        /// the same item, clicked again within doubleClickCut seconds.
        /// </summary>
        private GUIInventorySocket lastClickedSocket;
        private Item lastClickedItem;
        private float lastClickTime;
        private float doubleClickCut = 0.2f;

        protected override void UpdateListener()
        {
            if (gameListener != null)
            {
                itemsScreenListener = gameListener as IItemsScreen;
            }
            else
            {
                itemsScreenListener = null;
            }
        }

        private void Start()
        {
            // Makes this screen the drop handler for both sides, so OnDrop decides every drag
            // between them.
            leftGUIItemContainer.SetDropListener(this);
            rightGUIItemContainer.SetDropListener(this);
        }

        protected override void OnShow()
        {
            SoundManager.PlaySound(inventoryOpenSound, inventoryOpenSoundVolume);
        }

        protected override void OnHide()
        {
            ClearSelect();
        }

        /// <summary>
        /// Both containers take OnItemClick as their click callback, and each is redrawn right
        /// after it is bound.
        /// </summary>
        public void Init(ItemContainer leftContainer, ItemContainer rightContainer)
        {
            leftGUIItemContainer.SetItemContainer(leftContainer, OnItemClick);
            leftGUIItemContainer.UpdateContainer();
            rightGUIItemContainer.SetItemContainer(rightContainer, OnItemClick);
            rightGUIItemContainer.UpdateContainer();

            // The avatar comes from an IItemsParentObject on the right container's owner. It is
            // cleared when there is no owner or no such component.
            if (rightContainer.MainControlObject != null)
            {
                var iip = rightContainer.MainControlObject.GetComponent<IItemsParentObject>();
                if (iip != null)
                    interactAvaImage.sprite = iip.AvatarImage;
                else
                    interactAvaImage.sprite = null;
            }
            else
            {
                interactAvaImage.sprite = null;
            }

            // A car container shows the car panel in place of the take-all button, and the panel
            // is only initialized when it is shown.
            var isActive = rightGUIItemContainer.CurrentContainer.ContainerType == ItemContainerType.Car;
            carAdditivePanel.gameObject.SetActive(isActive);
            takeAllButton.gameObject.SetActive(!isActive);
            if (carAdditivePanel.gameObject.activeSelf)
            {
                carAdditivePanel.Init(rightGUIItemContainer);
            }
            itemTooltip.gameObject.SetActive(false);

            // The analytics event is skipped in debug mode. The first matching component sets the
            // type, and the type stays empty if none of the three is found.
            if (rightContainer.MainControlObject != null)
            {
                if (!GameManager.Instance.IsDebug)
                {
                    string objecttype = string.Empty;
                    if (rightContainer.MainControlObject.GetComponent<EnemyControl>() != null)
                        objecttype = "Enemy";
                    else if (rightContainer.MainControlObject.GetComponent<LevelItemContainer>() != null)
                        objecttype = "LevelBox";
                    else if (rightContainer.MainControlObject.GetComponent<PlayerCarControl>() != null)
                        objecttype = "Carrier";

                    Analytics.CustomEvent("OpenContainer", new Dictionary<string, object>
                    {
                        {"containerType", objecttype},
                        {"containerName", rightContainer.MainControlObject.name}
                    });
                }
            }
        }

        /// <summary>
        /// Ends the interaction on both containers before notifying the listener and returning to
        /// the previous screen.
        /// </summary>
        public void BackButtonClick()
        {
            rightGUIItemContainer.CurrentContainer.OnFinishInteraction();
            leftGUIItemContainer.CurrentContainer.OnFinishInteraction();

            if (itemsScreenListener != null)
            {
                itemsScreenListener.OnCloseScreen();
            }

            GUIController.Instance.ShowLastScreen();
        }

        /// <summary>
        /// The destination container pulls count items from the source through
        /// ReplaceItemFromContainer. Both views are then redrawn and a sound is picked by
        /// direction: received when moving to the right, pickup when moving to the left.
        /// </summary>
        private void MoveItem(Item item, int count, GUIItemContainer source, GUIItemContainer dest)
        {
            ClearSelect();
            itemTooltip.HideTooltip();
            var sourceContainer = source.CurrentContainer;
            var destContainer = dest.CurrentContainer;
            destContainer.ReplaceItemFromContainer(item, sourceContainer, count);
            source.UpdateContainer();
            dest.UpdateContainer();

            if (dest == rightGUIItemContainer)
            {
                SoundManager.PlaySound(itemsReceivedSound, itemsReceivedSoundVolume);
            }
            else
            {
                SoundManager.PlaySound(itemsPickupSound, itemsPickupSoundVolume);
            }
        }

        /// <summary>
        /// Returns true only when a move happens. It returns false when the dragged object is not
        /// an inventory item, the target has no GUIItemContainer, the item is dropped on its own
        /// side, or a unique item is dropped on the right.
        /// </summary>
        public bool OnDrop(GameObject dropObject, GameObject receiveContainer)
        {
            var itemControl = dropObject.GetComponent<GUIInventoryItem>();
            if (itemControl == null)
            {
                return false;
            }

            var socket = itemControl.ParentSocket;
            var destContainer = receiveContainer.GetComponent<GUIItemContainer>();
            // The whole stack in the socket is moved, not a single unit.
            if (socket.ParentContainer != destContainer && destContainer != null)
            {
                if (destContainer == rightGUIItemContainer && !string.IsNullOrEmpty(socket.CurrentItem.UniqueTag))
                {
                    return false;
                }

                MoveItem(socket.CurrentItem, socket.CountItems, socket.ParentContainer, destContainer);
                return true;
            }

            return false;
        }

        public void TakeAll()
        {
            // FindAll builds a separate list of occupied sockets, so the loop walks a fixed
            // snapshot while MoveItem redraws both containers.
            var list = rightGUIItemContainer.Items.FindAll(x => x.CurrentItem != null);
            for (var i = list.Count - 1; i >= 0; i--)
            {
                MoveItem(list[i].CurrentItem, list[i].CountItems, rightGUIItemContainer, leftGUIItemContainer);
            }
        }

        /// <summary>
        /// Every click first clears the old selection and selects the clicked socket. The target
        /// side is always the opposite one.
        /// </summary>
        private void OnItemClick(GUIInventorySocket item)
        {
            ClearSelect();
            item.ParentContainer.ToSelect(item);
            var isLeftItem = item.ParentContainer == leftGUIItemContainer;
            GUIItemContainer dst = isLeftItem ? rightGUIItemContainer : leftGUIItemContainer;
            // Example: clicks on the same socket at 10.00 s and 10.15 s differ by 0.15 s, under
            // 0.2 s, so the item moves. The first of those clicks still went through the tooltip
            // branch.
            if (lastClickedSocket == item && lastClickedItem == item.CurrentItem && (Time.time - lastClickTime) < doubleClickCut)
            {
                // A unique item cannot be sent to the right, so the double click does nothing, and
                // the click bookkeeping below is not updated either.
                if (dst == rightGUIItemContainer && !string.IsNullOrEmpty(item.CurrentItem.UniqueTag))
                {
                    return;
                }

                MoveItem(item.CurrentItem, item.CountItems, item.ParentContainer, dst);
                itemTooltip.HideTooltip();

                ClearSelect();
            }
            else
            {
                // Clicks on the right side are passed to the tooltip as enemy items.
                bool isEnemy = item.ParentContainer == rightGUIItemContainer;
                itemTooltip.ShowTooltip(item.CurrentItem, item.transform, isEnemy, () => itemTooltip.HideTooltip());
                var isUnique = !string.IsNullOrEmpty(item.CurrentItem.UniqueTag);
                // Consume appears only for non-unique consumable items on the left that are not
                // gas cans. Destroy appears for any non-unique item on the left.
                buttonConsume.gameObject.SetActive(isLeftItem && item.CurrentItem.ItemClass == ItemClass.Consumed && (item.CurrentItem as ConsumedItem).ItemName != ConsumedItemName.GasCan && !isUnique);
                buttonDestroy.gameObject.SetActive(isLeftItem && !isUnique);
            }
            // Recorded after the branch, so a double click also becomes the reference for the next
            // click.
            lastClickedSocket = item;
            lastClickedItem = lastClickedSocket.CurrentItem;
            lastClickTime = Time.time;
        }

        /// <summary>
        /// Along with clearing the selection on both sides, this hides the consume and destroy
        /// buttons until the next single click shows them again.
        /// </summary>
        public void ClearSelect()
        {
            if (leftGUIItemContainer != null)
            {
                leftGUIItemContainer.ToSelect(null);
            }

            if (rightGUIItemContainer != null)
            {
                rightGUIItemContainer.ToSelect(null);
            }
            buttonConsume.gameObject.SetActive(false);
            buttonDestroy.gameObject.SetActive(false);
        }

        /// <summary>
        /// Acts on the socket from the last click and needs both that and the listener. The consume
        /// sound, if the item has one, plays before the listener consumes the item. Only the left
        /// side is redrawn, because consume is only offered for left items.
        /// </summary>
        public void OnConsumeClick()
        {
            if (itemsScreenListener != null && lastClickedSocket != null)
            {
                if (!string.IsNullOrEmpty(lastClickedSocket.CurrentItem.UniqueTag))
                {
                    return;
                }

                if (!GameManager.Instance.IsDebug)
                {
                    Analytics.CustomEvent("ConsumeItem", new Dictionary<string, object>
                    {
                        {"ItemName", lastClickedSocket.CurrentItem.Name}
                    });
                }

                var consumed = lastClickedSocket.CurrentItem as ConsumedItem;
                if(consumed != null && consumed.ConsumeSound != null)
                {
                    SoundManager.PlaySound(consumed.ConsumeSound);
                }
                itemsScreenListener.OnConsumeItemButtonClick(lastClickedSocket.CurrentItem, lastClickedSocket.SocketIndex);
                ClearSelect();
                leftGUIItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
            }
        }

        /// <summary>
        /// Mirrors OnConsumeClick, but sends OnDestroyItem to the listener and plays the destroy
        /// sound after the left side is redrawn.
        /// </summary>
        public void OnDestroyItemClick()
        {
            if (itemsScreenListener != null && lastClickedSocket != null)
            {
                if (!string.IsNullOrEmpty(lastClickedSocket.CurrentItem.UniqueTag))
                {
                    return;
                }

                if (!GameManager.Instance.IsDebug)
                {
                    Analytics.CustomEvent("DestroyItem", new Dictionary<string, object>
                    {
                        {"ItemName", lastClickedSocket.CurrentItem.Name}
                    });
                }
                
                itemsScreenListener.OnDestroyItem(lastClickedSocket.CurrentItem, lastClickedSocket.SocketIndex);
                ClearSelect();
                leftGUIItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
                SoundManager.PlaySound(itemsDestorySound, itemsDestorySoundVolume);
            }
        }
    }
}
