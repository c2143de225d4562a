/*
 * Runs the trade screen, with the player's container on the left and a trader's on the right,
 * drawn by two GUI item containers that report clicks and drops here. A drop or double click
 * across the two sides opens the barter popup. On confirmation, the popup's callback moves the
 * item with ReplaceItemFromContainer and settles the price in canned tuna on the player's side. A
 * single click selects an item, shows its tooltip and offers consume and destroy buttons for the
 * player's untagged items, which the game listener carries out. A rewarded ad can add canned tuna,
 * and that subscription is dropped on hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace OffroadSurvival
{
    public class TradeScreen : GUIScreen, IDropListener
    {
        #region Private data

        /// <summary>
        /// Has the same form as a ConsumedItem name, so AddDefaultItem and RemoveDefaultItem can
        /// look up the prefab by it.
        /// </summary>
        private const string cannedTuneName = "Consumed.CannedTuna";
        private const int cannedTunaCountByAds = 10;

        [SerializeField]
        private GUIItemContainer leftGUIItemContainer;
        [SerializeField]
        private GUIItemContainer rightGUIItemContainer;
        [SerializeField]
        private GUIBarterPopup barterPopup;
        [SerializeField]
        private GUIItemTooltip itemTooltip;
        [SerializeField]
        private Button adsByFoodButton;
        [SerializeField]
        private Button buttonConsume;
        [SerializeField]
        private Button buttonDestroy;

        [Header("Sound settings")]
        [SerializeField]
        private AudioClip inventoryOpenSound;
        [SerializeField]
        private float inventoryOpenSoundVolume = 1.0f;
        [SerializeField]
        private AudioClip itemsPickupSound;
        [SerializeField]
        private float itemsPickupSoundVolume = 1.0f;
        [SerializeField]
        private AudioClip itemsReceivedSound;
        [SerializeField]
        private float itemsReceivedSoundVolume = 1.0f;
        [SerializeField]
        private AudioClip itemsDestorySound;
        [SerializeField]
        private float itemsDestorySoundVolume = 1.0f;

        private IItemsScreen itemsScreenListener;

        private GUIInventorySocket lastClickedSocket;
        private Item lastClickedItem;
        private float lastClickTime;
        /// <summary>
        /// Two clicks on the same socket and item less than 0.2 seconds apart count as a double
        /// click.
        /// </summary>
        private float doubleClickCut = 0.2f;
        #endregion

        protected override void UpdateListener()
        {
            if (gameListener != null)
            {
                // The game listener is kept only if it implements IItemsScreen. Otherwise this is
                // null, which disables the consume and destroy actions and the close notification.
                itemsScreenListener = gameListener as IItemsScreen;
            }
            else
            {
                itemsScreenListener = null;
            }
        }

        private void Start()
        {
            leftGUIItemContainer.SetDropListener(this);
            rightGUIItemContainer.SetDropListener(this);
            // The ad button is hidden when ads are disabled; this is checked only once, in Start.
            adsByFoodButton.gameObject.SetActive(!GameManager.Instance.IsAdsDisabled);
        }

        protected override void OnShow()
        {
            ClearSelect();
            SoundManager.PlaySound(inventoryOpenSound, inventoryOpenSoundVolume);
        }

        protected override void OnHide()
        {
            // Dropping the subscription here means a reward completed after the screen is hidden
            // adds nothing.
            MIBEVO_Show.IncentivizedComplited -= AddFoodByAds;
            ClearSelect();
        }

        public void Init(ItemContainer leftContainer, Trader trader)
        {
            // Must run before the player uses the screen. It binds both containers, passes the
            // trader's cost coefficient to the popup and to the tooltip's buy price, and hides the
            // tooltip.
            leftGUIItemContainer.SetItemContainer(leftContainer, OnItemClick);
            rightGUIItemContainer.SetItemContainer(trader.Items, OnItemClick);
            barterPopup.Init(leftContainer, trader.Items, trader.costCoefficient);
            itemTooltip.BuyCoefficient = trader.costCoefficient;
            itemTooltip.gameObject.SetActive(false);
        }

        public void BackButtonClick()
        {
            // Both containers' listeners are told the interaction has ended before the game
            // listener hears of the close and the previous screen is shown.
            rightGUIItemContainer.CurrentContainer.OnFinishInteraction();
            leftGUIItemContainer.CurrentContainer.OnFinishInteraction();
            if (itemsScreenListener != null)
            {
                itemsScreenListener.OnCloseScreen();
            }
            GUIController.Instance.ShowLastScreen();
        }

        private void MoveItem(Item item, int count, GUIItemContainer source, GUIItemContainer dest)
        {
            ClearSelect();
            itemTooltip.HideTooltip();
            ItemContainer sourceContainer = source.CurrentContainer;
            ItemContainer destContainer = dest.CurrentContainer;
            // The destination pulls the count from the source, both GUI containers are redrawn,
            // and the sound played depends on which side received the item.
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

        #region IDropListener realization

        public bool OnDrop(GameObject dropObject, GameObject receiveContainer)
        {
            GUIInventoryItem dropGUIItem = dropObject.GetComponent<GUIInventoryItem>();
            if (dropGUIItem == null)
            {
                return false;
            }
            GUIInventorySocket dropGUISocket = dropGUIItem.ParentSocket;

            GUIItemContainer destGUIContainer = receiveContainer.GetComponent<GUIItemContainer>();
            GUIItemContainer dropItemParent = dropGUISocket.ParentContainer;
            // A sale needs a drop onto the trader from the other side and an item marked for sale.
            // A purchase needs a drop onto the player's side from the trader. Both start with a
            // count of 1 and act only when the popup confirms.
            if (destGUIContainer == rightGUIItemContainer && dropGUISocket.CurrentItem.IsSale && destGUIContainer != dropItemParent)
            {
                barterPopup.InitSellOperation(dropGUISocket.CurrentItem, 1, OnSeltItem);
            }
            else if (destGUIContainer == leftGUIItemContainer && destGUIContainer != dropItemParent)
            {
                barterPopup.InitBuyOperation(dropGUISocket.CurrentItem, 1, OnBuyItem);
            }
            itemTooltip.HideTooltip();
            // Always false: the dragged icon never moves by itself, and any transfer happens
            // through the popup callbacks.
            return false;
        }

        #endregion

        private void OnItemClick(GUIInventorySocket item)
        {
            if (item == null)
            {
                ClearSelect();
                return;
            }
            item.ParentContainer.ToSelect(item);

            bool isLeftItem = item.ParentContainer == leftGUIItemContainer;
            GUIItemContainer destGUIContainer = isLeftItem ? rightGUIItemContainer : leftGUIItemContainer;
            // A second click counts only if the same socket still shows the same item within
            // doubleClickCut seconds.
            if (lastClickedSocket == item && lastClickedItem == item.CurrentItem && Time.time - lastClickTime < doubleClickCut)
            {
                // Tagged items are not offered to the trader by double click.
                if (destGUIContainer == rightGUIItemContainer && !string.IsNullOrEmpty(item.CurrentItem.UniqueTag))
                {
                    return;
                }

                // Reuses the drop logic by passing the socket's icon as if it had been dragged
                // onto the other container.
                OnDrop(item.ItemIcon.gameObject, destGUIContainer.gameObject);
                itemTooltip.HideTooltip();
            }
            else
            {
                bool isRightContainer = item.ParentContainer == rightGUIItemContainer;
                itemTooltip.ShowTooltip(item.CurrentItem, item.transform, isRightContainer, ClearSelect);

                bool isUniqueItem = !string.IsNullOrEmpty(item.CurrentItem.UniqueTag);

                // Consume needs a consumable on the player's side; both buttons stay hidden for
                // tagged items and for trader items.
                buttonConsume.gameObject.SetActive(isLeftItem && item.CurrentItem.ItemClass == ItemClass.Consumed && !isUniqueItem);
                buttonDestroy.gameObject.SetActive(isLeftItem && !isUniqueItem);
            }

            // Recorded after either branch, so a third quick click counts as another double click
            // against the second one.
            lastClickedSocket = item;
            lastClickedItem = lastClickedSocket.CurrentItem;
            lastClickTime = Time.time;
        }

        private void OnSeltItem(Item item, int count, int cannedTuneCost)
        {
            MoveItem(item, count, leftGUIItemContainer, rightGUIItemContainer);
            if (cannedTuneCost > 0)
            {
                // After the item goes to the trader, the player receives the price as canned tuna;
                // a zero price adds nothing.
                leftGUIItemContainer.CurrentContainer.AddDefaultItem(cannedTuneName, cannedTuneCost);
            }
            leftGUIItemContainer.UpdateContainer();
            rightGUIItemContainer.UpdateContainer();
        }

        private void OnBuyItem(Item item, int count, int cannedTuneCost)
        {
            MoveItem(item, count, rightGUIItemContainer, leftGUIItemContainer);
            if (cannedTuneCost > 0)
            {
                // Once the item arrives, the price is taken from the player's canned tuna.
                leftGUIItemContainer.CurrentContainer.RemoveDefaultItem(cannedTuneName, cannedTuneCost);
            }
            leftGUIItemContainer.UpdateContainer();
            rightGUIItemContainer.UpdateContainer();
        }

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

            // Besides clearing both selections, this hides the item buttons and the tooltip; it
            // also serves as the tooltip's close callback.
            buttonConsume.gameObject.SetActive(false);
            buttonDestroy.gameObject.SetActive(false);
            itemTooltip.HideTooltip();
        }

        public void AdsByFoodClick()
        {
            // Subscribes once just before the ad is shown, also after an ad that was not watched;
            // AddFoodByAds unsubscribes itself, so each completed ad pays out once.
            MIBEVO_Show.IncentivizedComplited -= AddFoodByAds;
            MIBEVO_Show.IncentivizedComplited += AddFoodByAds;
            MIBEVO_Show.Instance.ShowIncentivized();
        }

        private void AddFoodByAds()
        {
            MIBEVO_Show.IncentivizedComplited -= AddFoodByAds;
            // The reward goes to the player's container, which is then redrawn to show it.
            leftGUIItemContainer.CurrentContainer.AddDefaultItem(cannedTuneName, cannedTunaCountByAds);
            leftGUIItemContainer.UpdateContainer();
        }

        #region Buttons

        public void OnConsumeClick()
        {
            // Acts only with an IItemsScreen listener, a clicked socket and an untagged item; the
            // listener performs the consumption using the socket index.
            if (itemsScreenListener != null && lastClickedSocket != null && string.IsNullOrEmpty(lastClickedSocket.CurrentItem.UniqueTag))
            {
                if (!GameManager.Instance.IsDebug)
                {
                    // Analytics events are skipped while GameManager reports debug mode.
                    Analytics.CustomEvent("ConsumeItem", new Dictionary<string, object>
                    {
                        { "ItemName", lastClickedSocket.CurrentItem.Name }
                    });
                }

                ConsumedItem consItem = lastClickedSocket.CurrentItem as ConsumedItem;
                if (consItem != null && consItem.ConsumeSound != null)
                {
                    // The sound plays before the listener consumes the item, while the socket
                    // still holds it.
                    SoundManager.PlaySound(consItem.ConsumeSound);
                }

                itemsScreenListener.OnConsumeItemButtonClick(lastClickedSocket.CurrentItem, lastClickedSocket.SocketIndex);
                ClearSelect();
                leftGUIItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
            }
        }

        public void OnDestroyItemClick()
        {
            if (itemsScreenListener != null && lastClickedSocket != null && string.IsNullOrEmpty(lastClickedSocket.CurrentItem.UniqueTag))
            {
                if (!GameManager.Instance.IsDebug)
                {
                    Analytics.CustomEvent("DestroyItem", new Dictionary<string, object>
                    {
                        { "ItemName", lastClickedSocket.CurrentItem.Name }
                    });
                }
                // Uses the same guards as consuming. The listener removes the item, then the
                // selection is cleared and the player's side redrawn.
                itemsScreenListener.OnDestroyItem(lastClickedSocket.CurrentItem, lastClickedSocket.SocketIndex);
                ClearSelect();
                leftGUIItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
                SoundManager.PlaySound(itemsDestorySound, itemsDestorySoundVolume);
            }
        }

        #endregion
    }
}
