/*
 * Finishes a mission once the player's current car has every required mod type equipped. On
 * activation it listens to that car's mod system and turns on the car's marker effect.
 * Deactivation undoes both. After each modification session it counts the required types that have
 * a filled socket.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class MissionEquipCar : Mission, ICarModSystemListener {
        private CarModSystem carModSystem;
        private Config.EquipCarMissionInfo carMissionInfo;

        private int itemsEquipped;

        public MissionEquipCar(Config.MissionInfo info, bool isStory) : base(info, isStory)
        {
            // Null if the mission info is not an equip-car info.
            this.carMissionInfo = info as Config.EquipCarMissionInfo;
        }

        protected override void OnMissionActivated()
        {
            PlayerCarControl playerCar = LevelManager.Instance.CurrentLevel.Garage.CurrentCar;
            // With no current car, no listener is set, so this mission cannot complete until it is
            // activated again.
            if (playerCar != null)
            {
                carModSystem = playerCar.CarModSystem;
                carModSystem.SetModificationListener(this);
                playerCar.SetCarMarkerEffectState(true);
            }
        }

        protected override void OnMissionDeactivated()
        {
            if (carModSystem != null)
            {
                carModSystem.RemoveModificationListener(this);
                carModSystem = null;
            }

            // The marker is switched off on whatever car is current now, which may differ from the
            // one found at activation.
            PlayerCarControl playerCar = LevelManager.Instance.CurrentLevel.Garage.CurrentCar;
            if (playerCar != null)
            {
                playerCar.SetCarMarkerEffectState(false);
            }
        }

        public void OnEquip(CarModItem item)
        {
        }

        public void OnTakeOff(CarModItem item)
        {
        }

        public void OnFinishModification()
        {
            int equippedCount = 0;
            // Each required type counts once if any socket of that type holds an item. For
            // example, if the mission needs one wheel-type mod and one bumper-type mod, and only a
            // wheel socket is filled, the count is 1 of 2 and the mission does not finish.
            foreach (CarModType modType in carMissionInfo.needEquipMods)
            {
                foreach (CarModSocket socket in carModSystem.Sockets)
                {
                    if (socket.CurrentItem != null && socket.carModType == modType)
                    {
                        equippedCount++;
                        break;
                    }
                }
            }

            // The mission manager finishes the mission, which leads back to OnMissionDeactivated
            // and removes the listener.
            if (equippedCount >= carMissionInfo.needEquipMods.Length)
            {
                MissionManager.Instance.FinishMission(info.tag, true);
            }
        }

        public void OnModCracked()
        {
        }

        public void OnChangeDurability(CarModItem item, float newValue)
        {
        }
    }

}
