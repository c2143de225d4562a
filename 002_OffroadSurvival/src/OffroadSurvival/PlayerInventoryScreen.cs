/*
 * Inventory screen that pairs a player item container with an equipment panel. Init must be called
 * before use to bind both panels and the parameter system. Dragging equipment onto the equipment
 * panel equips it, and dragging it back to the container takes it off. Clicking an item selects it
 * and shows a tooltip plus consume and destroy buttons when allowed. Each change refreshes both
 * panels and the player parameter table.
 */
using UnityEngine;
using UnityEngine.UI;
using Analytics=UnityEngine.Analytics.Analytics;
using System.Collections.Generic;

namespace OffroadSurvival
{
    public class PlayerInventoryScreen : GUIScreen, IDropListener
    {
        [SerializeField]
        private GUIItemContainer            guiItemContainer;
        [SerializeField]
        private GUIPlayerEquipment          guiPlayerEquipemnt;
        [SerializeField]
        private Button                      buttonConsume;
        [SerializeField]
        private Button                      buttonDestroy;
        [SerializeField]
        private GUIItemTooltip              itemTooltip;
        [SerializeField]
        private GUIPlayerInvParams          playerParamsTable;

        private GUIInventorySocket          selectedItem;
        private IPlayerInventoryScreen      inventoryListener;
        private ParametersSystem            paramsSystem;

        [SerializeField]
        private AudioClip                   inventoryOpenSound;
        [SerializeField]
        private float                       inventoryOpenSoundVolume = 1f;
        [SerializeField]
        private AudioClip                   itemsDestorySound;
        [SerializeField]
        private float                       itemsDestorySoundVolume = 1f;
        [SerializeField]
        private AudioClip                   itemsEquipSound;
        [SerializeField]
        private float                       itemsEquipSoundVolume = 1f;
        
        /// <summary>
        /// Keeps a typed copy of the game listener; consume and destroy do nothing while it is
        /// null.
        /// </summary>
        protected override void UpdateListener()
        {
            if (gameListener != null)
            {
                inventoryListener = gameListener as IPlayerInventoryScreen;
            }
            else
            {
                inventoryListener = null;
            }
        }

        private void Start()
        {

        }

        /// <summary>
        /// Binds the item container with OnItemClick as its click callback and the equipment panel.
        /// Both report drops back here, and the tooltip starts hidden.
        /// </summary>
        public void Init(ItemContainer leftContainer, PlayerEquipment equipment, ParametersSystem paramsSystem)
        {
            guiItemContainer.SetItemContainer(leftContainer,OnItemClick);
            guiItemContainer.UpdateContainer();
            guiItemContainer.SetDropListener(this);
            guiPlayerEquipemnt.SetPlayerEquipment(equipment);
            guiPlayerEquipemnt.UpdateEquipment();
            guiPlayerEquipemnt.SetDropListener(this);
            this.paramsSystem = paramsSystem;
            itemTooltip.gameObject.SetActive(false);
            playerParamsTable.UpdateParams(this.paramsSystem);
        }

        public void BackButtonClick()
        {
            // The current container is told the interaction ended before the screen returns to the
            // previous one.
            guiItemContainer.CurrentContainer.OnFinishInteraction();
            GUIController.Instance.ShowLastScreen();
        }


        /// <summary>
        /// The receiving panel is found by its component. A drop on the equipment panel from
        /// elsewhere equips, and a drop on the item container from elsewhere takes off. Only
        /// equipment items qualify, and every other drop returns false.
        /// </summary>
        public bool OnDrop(GameObject dropObject, GameObject receiveContainer)
        {
            GUIPlayerEquipment equipPanel = receiveContainer.GetComponent<GUIPlayerEquipment>();
            GUIItemContainer containerPanel = receiveContainer.GetComponent<GUIItemContainer>();


            GUIInventoryItem invItem = dropObject.GetComponent<GUIInventoryItem>();
            if (equipPanel != null && invItem.ParentSocket.ParentContainer != equipPanel)
            {
                if (invItem != null && invItem.ParentSocket.CurrentItem.ItemClass == ItemClass.Equipment)
                {
                    return Equip(invItem.ParentSocket.CurrentItem as EquipmentItem);
                }
                else
                {
                    return false;
                }
            }
            else if (containerPanel != null)
            {
                if (invItem.ParentSocket.ParentContainer != containerPanel && invItem != null && invItem.ParentSocket.CurrentItem.ItemClass == ItemClass.Equipment)
                {
                    return TakeOff(invItem.ParentSocket.CurrentItem as EquipmentItem);
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Equips the item from the current container, then refreshes both panels and the parameter
        /// table, since equipment can change stats.
        /// </summary>
        private bool Equip(EquipmentItem item)
        {
            ClearSelect();
            guiPlayerEquipemnt.Equipment.Equip(item,guiItemContainer.CurrentContainer);
            guiPlayerEquipemnt.UpdateEquipment();
            guiItemContainer.UpdateContainer();
            playerParamsTable.UpdateParams(paramsSystem);

            SoundManager.PlaySound(itemsEquipSound, itemsEquipSoundVolume);
            return true;
        }

        private bool TakeOff(EquipmentItem item)
        {
            // Room is checked first, so an item the container cannot hold stays equipped and the
            // drop is refused.
            if (!guiItemContainer.CurrentContainer.CheckForAdd(item))
            {
                return false;
            }
            ClearSelect();
            guiPlayerEquipemnt.Equipment.TakeOff(item, guiItemContainer.CurrentContainer);
            guiPlayerEquipemnt.UpdateEquipment();
            guiItemContainer.UpdateContainer();
            playerParamsTable.UpdateParams(paramsSystem);

            SoundManager.PlaySound(itemsEquipSound, itemsEquipSoundVolume);
            return true;
        }

        /// <summary>
        /// A null socket means nothing is selected. The consume button shows only for consumable,
        /// non-unique items other than gas cans. The destroy button shows for any non-unique item.
        /// The tooltip is given ClearSelect as its close callback.
        /// </summary>
        private void OnItemClick(GUIInventorySocket item)
        {
            if(item == null)
            {
                ClearSelect();
                return;
            }
            guiItemContainer.ToSelect(item);
            selectedItem = item;
            var isUniqueItem = !string.IsNullOrEmpty(selectedItem.CurrentItem.UniqueTag);
            buttonConsume.gameObject.SetActive(item.CurrentItem.ItemClass == ItemClass.Consumed && (item.CurrentItem as ConsumedItem).ItemName != ConsumedItemName.GasCan && !isUniqueItem); 
            buttonDestroy.gameObject.SetActive(!isUniqueItem);
            itemTooltip.ShowTooltip(selectedItem.CurrentItem, item.transform, false, ClearSelect);
        }

        /// <summary>
        /// Hides both action buttons, forgets the selection and hides the tooltip.
        /// </summary>
        public void ClearSelect()
        {
            buttonConsume.gameObject.SetActive(false);
            buttonDestroy.gameObject.SetActive(false);
            selectedItem = null;
            if (guiItemContainer != null)
            {
                guiItemContainer.ToSelect(null);
            }
            itemTooltip.HideTooltip();
        }

        /// <summary>
        /// Each opening starts with nothing selected.
        /// </summary>
        protected override void OnShow()
        {
            ClearSelect();
            SoundManager.PlaySound(inventoryOpenSound, inventoryOpenSoundVolume);
        }

        public void OnConsumeClick()
        {
            if (inventoryListener != null && selectedItem != null)
            {
                // Items with a UniqueTag cannot be consumed, matching the hidden button in
                // OnItemClick.
                if(string.IsNullOrEmpty(selectedItem.CurrentItem.UniqueTag))
                {
                    // Analytics events are sent only outside debug mode.
                    if (!GameManager.Instance.IsDebug)
                    {
                        Analytics.CustomEvent("ConsumeItem", new Dictionary<string, object>{
            {"ItemName", selectedItem.CurrentItem.Name}
        });
                    }
                    ConsumedItem consumed = selectedItem.CurrentItem as ConsumedItem;
                    if(consumed != null && consumed.ConsumeSound != null)
                    {
                        SoundManager.PlaySound(consumed.ConsumeSound);
                    }
                    // The listener does the actual consuming by item and socket index. The
                    // selection is then cleared and the views refreshed, because the socket may
                    // now be empty.
                    inventoryListener.OnConsumeItemButtonClick(selectedItem.CurrentItem, selectedItem.SocketIndex);
                    ClearSelect();
                    guiItemContainer.UpdateContainer();
                    playerParamsTable.UpdateParams(paramsSystem);
                }
            }
        }

        public void OnDestroyItemClick()
        {
            if (inventoryListener != null && selectedItem != null)
            {
                if (string.IsNullOrEmpty(selectedItem.CurrentItem.UniqueTag))
                {
                    if (!GameManager.Instance.IsDebug)
                    {
                        Analytics.CustomEvent("DestroyItem", new Dictionary<string, object>{
            {"ItemName", selectedItem.CurrentItem.Name}
        });
                    }
                    // The equipment panel is refreshed too after the listener removes the item.
                    inventoryListener.OnDestroyItem(selectedItem.CurrentItem, selectedItem.SocketIndex);
                    ClearSelect();
                    guiItemContainer.UpdateContainer();
                    guiPlayerEquipemnt.UpdateEquipment();
                    playerParamsTable.UpdateParams(paramsSystem);

                    SoundManager.PlaySound(itemsDestorySound, itemsDestorySoundVolume);
                }
            }
        }

        public void LeftGameClick()
        {
            GameManager.Instance.LoadMenu();
        }
    }
}
