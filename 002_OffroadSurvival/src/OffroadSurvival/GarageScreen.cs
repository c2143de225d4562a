/*
 * Garage screen for fitting the current car: one panel lists an item container and the other shows
 * the car's mod sockets. Init binds both panels and subscribes to the car's parameters, so any
 * change to them redraws the stat texts; OnDisable unsubscribes. Dragging a car-mod item onto the
 * mod panel equips it, and dragging a fitted mod onto the item panel takes it off; both refresh
 * the two panels and play the fix sound. Clicking an item selects it, shows a tooltip and offers
 * consume or destroy, which are passed on to the player listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace OffroadSurvival
{
    public class GarageScreen : GUIScreen, IDropListener, IParametersListener
    {
        [SerializeField]
        private GUIItemContainer guiItemContainer;
        [SerializeField]
        private GUICarMods guiCarMods;
        [SerializeField]
        private Button buttonConsume;
        [SerializeField]
        private Button buttonDestroy;

        [SerializeField]
        private GUIItemTooltip itemTooltip;

        [SerializeField]
        private float carFixSoundVolume = 1f;
        [SerializeField]
        private AudioClip carFixSound;

        [SerializeField]
        private float itemsDestorySoundVolume = 1f;
        [SerializeField]
        private AudioClip itemsDestorySound;

        [SerializeField]
        private ParamText[] textParams;

        /// <summary>
        /// The currently selected socket, or null; ClearSelect resets it together with the buttons
        /// and the tooltip.
        /// </summary>
        private GUIInventorySocket selectedItem;

        private ParametersSystem carParams;

        /// <summary>
        /// Set in UpdateListener; consume and destroy do nothing while it is null.
        /// </summary>
        private IPlayerInventoryScreen playerListener;

        protected override void UpdateListener()
        {
            if (gameListener != null)
                playerListener = gameListener as IPlayerInventoryScreen;
            else
                playerListener = null;
        }

        private void Start()
        {
        }

        private void OnDisable()
        {
            if (carParams != null)
                carParams.RemoveListener(this);
        }

        public void Init(
            ItemContainer leftContainer,
            CarModSystem carModSystem,
            ParametersSystem carParams)
        {
            guiItemContainer.SetItemContainer(leftContainer, OnItemClick);
            guiCarMods.SetCarModSystem(carModSystem);

            this.carParams = carParams;
            carParams.AddListener(this);
            UpdatePlayerParams();

            itemTooltip.gameObject.SetActive(false);
        }

        public void BackButtonClick()
        {
            guiCarMods.CarModSystem.FinishModifications();
            GUIController.Instance.ShowLastScreen();
        }

        /// <summary>
        /// Returns true only when the drop was handled, meaning an equip or a take-off happened;
        /// every other combination returns false.
        /// </summary>
        public bool OnDrop(GameObject dropObject, GameObject receiveContainer)
        {
            var carModsContainer = receiveContainer.GetComponent<GUICarMods>();
            var itemContainer = receiveContainer.GetComponent<GUIItemContainer>();
            if (carModsContainer != null)
            {
                var item = dropObject.GetComponent<GUIInventoryItem>();
                // Only items of class CarMods are accepted on the mod panel.
                if (item != null && item.ParentSocket.CurrentItem.ItemClass == ItemClass.CarMods)
                {
                    Equip(item.ParentSocket.CurrentItem as CarModItem);
                    return true;
                }
            }
            else if (itemContainer != null)
            {
                var socket = dropObject.GetComponent<GUICarModItem>();
                if (socket != null)
                {
                    TakeOff(socket.CurrentItem);
                    return true;
                }
            }

            return false;
        }

        private void Equip(CarModItem item)
        {
            ClearSelect();
            guiCarMods.CarModSystem.Equip(item, guiItemContainer.CurrentContainer);
            guiCarMods.UpdateMods();
            guiItemContainer.UpdateContainer();
            SoundManager.PlaySound(carFixSound, carFixSoundVolume);
        }

        private void TakeOff(CarModItem item)
        {
            ClearSelect();
            guiCarMods.CarModSystem.TakeOff(item, guiItemContainer.CurrentContainer);
            guiCarMods.UpdateMods();
            guiItemContainer.UpdateContainer();
            SoundManager.PlaySound(carFixSound, carFixSoundVolume);
        }

        private void OnItemClick(GUIInventorySocket item)
        {
            guiItemContainer.ToSelect(item);
            selectedItem = item;
            // Consume is offered only for consumable items and never for the gas can; destroy is
            // offered for any selected item.
            buttonConsume.gameObject.SetActive(item.CurrentItem.ItemClass == ItemClass.Consumed && (item.CurrentItem as ConsumedItem).ItemName != ConsumedItemName.GasCan);
            buttonDestroy.gameObject.SetActive(true);
            // The tooltip gets ClearSelect as its close callback, so closing the tooltip also
            // drops the selection.
            itemTooltip.ShowTooltip(selectedItem.CurrentItem, item.transform, false, ClearSelect);
        }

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

        protected override void OnShow()
        {
            // Each time the screen is shown it starts with no selection and registers itself again
            // as drop listener on both panels before refreshing them.
            ClearSelect();
            guiItemContainer.UpdateContainer();
            guiItemContainer.SetDropListener(this);
            guiCarMods.UpdateMods();
            guiCarMods.SetDropListener(this);
            UpdatePlayerParams();
        }

        public void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason)
        {
            UpdatePlayerParams();
        }

        public void OnConsumeClick()
        {
            // Items with a non-empty UniqueTag cannot be consumed or destroyed here; both actions
            // also need a listener and a selected item.
            if (playerListener != null && selectedItem != null && string.IsNullOrEmpty(selectedItem.CurrentItem.UniqueTag))
            {
                if (!GameManager.Instance.IsDebug)
                {
                    // Analytics events are sent only when GameManager is not in debug mode.
                    Analytics.CustomEvent("ConsumeItem", new Dictionary<string, object>
                    {
                        { "ItemName", selectedItem.CurrentItem.Name }
                    });
                }
                var consumedItem = selectedItem.CurrentItem as ConsumedItem;
                if (consumedItem != null && consumedItem.ConsumeSound != null)
                {
                    SoundManager.PlaySound(consumedItem.ConsumeSound);
                }
                // The consumption itself is left to the player listener, which receives the item
                // and its socket index; afterwards the selection is cleared and the panel is
                // redrawn.
                playerListener.OnConsumeItemButtonClick(selectedItem.CurrentItem, selectedItem.SocketIndex);
                ClearSelect();
                guiItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
            }
        }

        public void OnDestroyItemClick()
        {
            if (playerListener != null && selectedItem != null && string.IsNullOrEmpty(selectedItem.CurrentItem.UniqueTag))
            {
                if (!GameManager.Instance.IsDebug)
                {
                    Analytics.CustomEvent("DestroyItem", new Dictionary<string, object>
                    {
                        { "ItemName", selectedItem.CurrentItem.Name }
                    });
                }
                playerListener.OnDestroyItem(selectedItem.CurrentItem, selectedItem.SocketIndex);
                ClearSelect();
                guiItemContainer.UpdateContainer();
                itemTooltip.HideTooltip();
                SoundManager.PlaySound(itemsDestorySound, itemsDestorySoundVolume);
            }
        }

        private void UpdatePlayerParams()
        {
            foreach (var text in textParams)
            {
                var param = carParams.FindParam(text.type);
                if (param != null)
                {
                    // Damage is shown as a rounded Min-Max range, so Min 10.4 and Max 20.6 give
                    // "10-21"; other parameters show Current rounded to a whole number, and
                    // parameters the car lacks leave their text unchanged.
                    if (text.type != ParameterType.Damage)
                        text.paramText.text = param.Current.ToString("0");
                    else
                        text.paramText.text = param.Min.ToString("0") + "-" + param.Max.ToString("0");
                }
            }
        }
    }
}
