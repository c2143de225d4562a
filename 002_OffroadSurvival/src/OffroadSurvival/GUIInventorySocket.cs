/*
 * Shows one inventory slot: the item's icon, a stack count and, for items that are not
 * consumables, a durability value and one headline stat. Init stores the slot index, data, owning
 * container and click callback without drawing; Start draws once, and UpdateInfo replaces the
 * count and item and redraws. The click callback is handed to the child GUIInventoryItem, which
 * calls it with this socket, and SetSelectState toggles a highlight that GUIItemContainer.ToSelect
 * drives across all slots.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIInventorySocket : MonoBehaviour
    {
        [SerializeField]
        private GUIInventoryItem itemIcon;
        [SerializeField]
        private Image itemBackIcon;
        [SerializeField]
        private Image selectImage;
        [SerializeField]
        private Image iconDurability;
        [SerializeField]
        private Text textDurability;
        [SerializeField]
        private Text equipValueInfo;
        [SerializeField]
        private Text itemsCountText;

        /// <summary>
        /// Stack size from the model socket; 0 for a slot left empty by GUIItemContainer.
        /// </summary>
        private int count;
        private Item currentItem;


        private GUIItemContainer parentContainer;
        private System.Action<GUIInventorySocket> onItemClick;

        /// <summary>
        /// Position of this slot among its container's GUI slots; -1 until Init.
        /// </summary>
        private int socketIndex = -1;

        private bool selected = false;

        public Item CurrentItem { get { return currentItem; } }

        public int CountItems { get { return count; } }
        public bool Selected { get { return selected; } }

        public int SocketIndex { get { return socketIndex; } }

        public GUIItemContainer ParentContainer { get { return parentContainer; } }

        public GUIInventoryItem ItemIcon { get { return itemIcon; } }

        /// <summary>
        /// Values are only stored here; nothing is drawn until Start or UpdateInfo runs.
        /// </summary>
        public void Init(int socketIndex, Sprite icon, int count, Item currentItem, GUIItemContainer parentContainer, System.Action<GUIInventorySocket> onItemClick)
        {
               this.count = count;
               this.currentItem = currentItem;
               this.parentContainer = parentContainer;
               this.onItemClick = onItemClick;
               this.socketIndex = socketIndex;
        }

        private void Start()
        {
            UpdateItem();
        }

        public void UpdateInfo(int count, Item currentItem)
        {
            this.count = count;
            this.currentItem = currentItem;
            UpdateItem();
        }

        private void UpdateItem()
        {
            if (currentItem != null)
            {
                itemIcon.Init(currentItem.Icon, this, onItemClick);
                itemsCountText.text = count.ToString();
                // Count text is shown only for stacks of two or more.
                itemsCountText.gameObject.SetActive(count > 1);
                itemBackIcon.gameObject.SetActive(true);
                itemIcon.gameObject.SetActive(true);
                iconDurability.gameObject.SetActive(currentItem.ItemClass != ItemClass.Consumed);
                textDurability.gameObject.SetActive(currentItem.ItemClass != ItemClass.Consumed);
                equipValueInfo.gameObject.SetActive(currentItem.ItemClass != ItemClass.Consumed);

                // Consumables (the cans that serve as money) skip the stat text, so their labels keep
                // whatever text they had before.
                if(currentItem.ItemClass != ItemClass.Consumed)
                {
                    UpdateItemInfo();
                }
            }
            else
            {
                // While the slot is empty, its own Image stops taking raycasts.
                GetComponent<Image>().raycastTarget = false;
                // The hidden icon gets a callback that reports null instead of this socket.
                itemIcon.Init(null, this, (socket) => onItemClick(null));
                itemIcon.gameObject.SetActive(false);
                itemBackIcon.gameObject.SetActive(false);
                itemsCountText.gameObject.SetActive(false);
                iconDurability.gameObject.SetActive(false);
                textDurability.gameObject.SetActive(false);
                equipValueInfo.gameObject.SetActive(false);
            }
        }

        public void SetSelectState(bool selectState)
        {
            selectImage.gameObject.SetActive(selectState);
            selected = selectState;
        }

        private void UpdateItemInfo()
        {
            // For equipment the headline stat is defense, or a damage range built from Damage
            // entries.
            if (currentItem.ItemClass == ItemClass.Equipment)
            {
                EquipmentItem tempItem = currentItem as EquipmentItem;
                // Format "0" rounds to a whole number, so a durability of 0.4 shows "0" yet is
                // still green because it is above 0.0001.
                textDurability.text = tempItem.Durability.ToString("0");
                textDurability.color = tempItem.Durability > 0.0001f ? Color.green : Color.red;
                string paramValue = string.Empty;
                // Entries are read in order. A Defense entry sets the text and ends the loop. A
                // Damage entry at level Min replaces the text with "value-", and any other Damage
                // level appends its value: Min 5 then Max 12 gives "5-12", while a Min that comes
                // later replaces whatever was appended before it.
                foreach (var item in tempItem.ChangedParams)
                {
                    if (item.paramType == ParameterType.Defense)
                    {
                        paramValue = item.paramValue.ToString("0");
                        break;
                    }
                    if (item.paramType == ParameterType.Damage)
                    {
                        if (item.paramLevel == ParamValueLevel.Min)
                        {
                            paramValue = item.paramValue.ToString("0") + "-";
                        }
                        else
                        {
                            paramValue += item.paramValue.ToString("0");
                        }
                    }
                }
                equipValueInfo.text = paramValue;
            }
            else if(currentItem.ItemClass == ItemClass.CarMods)
            {
                CarModItem tempItem = currentItem as CarModItem;
                textDurability.text = tempItem.Durability.ToString("0");
                // Durability below 0.0001 shows red, as for equipment; otherwise green.
                if(tempItem.Durability < 0.0001f)
                {
                    textDurability.color = Color.red;
                }
                else
                {
                    textDurability.color = Color.green;
                }
                string paramValue = string.Empty;
                // Car mods show the first Power entry, or an empty text if there is none.
                foreach (var item in tempItem.ChangedParams)
                {
                    if (item.paramType == ParameterType.Power)
                    {
                        paramValue = item.paramValue.ToString("0");
                        break;
                    }
                }
                equipValueInfo.text = paramValue;
            }
        }
    }
}
