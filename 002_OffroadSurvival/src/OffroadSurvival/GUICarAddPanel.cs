/*
 * A refuel panel for a car's item container. It watches the container for item changes and shows
 * the refuel button only while a gas can is inside. It also keeps the fuel bar in step with the
 * car's Fuel parameter. Init must come first, and OnFinishInteraction removes the listener that
 * Init registered.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival {

    public class GUICarAddPanel : MonoBehaviour, IContainerListener {

        [SerializeField] GUIStatBar fuelBar;
        [SerializeField] private float refuelSoundVolume = 1f;
        [SerializeField] Button refuelButton;
        [SerializeField] AudioClip refuelSound;

        private GUIItemContainer guiContainer;
        private ConsumedItem fuelItem;

        private CarModSystem carModSystem;
        private Parameter fuelParam;

        public void Init(GUIItemContainer container) {
            this.guiContainer = container;
            guiContainer.CurrentContainer.AddContainerListener(this);
            // Both systems come from the container's MainControlObject and either may be absent.
            // Without the parameters system the bar is not updated; without the car system
            // refuelling does nothing.
            ParametersSystem psys = guiContainer.CurrentContainer.MainControlObject.GetComponent<ParametersSystem>();
            carModSystem = guiContainer.CurrentContainer.MainControlObject.GetComponent<CarModSystem>();
            if (psys != null) {
                fuelParam = psys.FindParam(ParameterType.Fuel);
            }
            UpdateFuelButton();
        }

        public void UpdateFuelButton() {
            // The container is scanned again on every update, so fuelItem is a can that was
            // present at the last scan.
            fuelItem = FoundFuel();
            refuelButton.gameObject.SetActive(fuelItem != null);
            if (fuelParam != null && fuelBar != null) {
                fuelBar.InitValues(fuelParam.Min, fuelParam.Max);
                fuelBar.UpdateProgress(fuelParam.Current);
            }
        }

        /// <summary>
        /// Returns the first Consumed item named GasCan, in socket order, or null if there is none.
        /// </summary>
        private ConsumedItem FoundFuel() {
            var sockets = guiContainer.CurrentContainer.GetSockets();
            foreach (var socket in sockets) {
                if (socket.CurrentItem != null) {
                    if (socket.CurrentItem.ItemClass == ItemClass.Consumed) {
                        ConsumedItem consItem = socket.CurrentItem as ConsumedItem;
                        if (consItem != null && consItem.ItemName == ConsumedItemName.GasCan) {
                            return consItem;
                        }
                    }
                }
            }
            return null;
        }

        public void OnItemRemove(Item item) {
            UpdateFuelButton();
        }

        public void OnItemAdded(Item item, int count) {
            UpdateFuelButton();
        }

        public void RefuelButtonClick() {
            if (carModSystem != null) {
                // The can's effect is applied to the car first; then one can is removed and the
                // container view is refreshed.
                carModSystem.Apply(fuelItem);
                guiContainer.CurrentContainer.RemoveCustomItem(fuelItem, 1);
                guiContainer.UpdateContainer();
                SoundManager.PlaySound(refuelSound, refuelSoundVolume);
            }
            // Runs even when there is no car system, so the button and bar still refresh.
            UpdateFuelButton();
        }

        public void OnFinishInteraction() {
            guiContainer.CurrentContainer.RemoveContainerListener(this);
        }
    }
}
