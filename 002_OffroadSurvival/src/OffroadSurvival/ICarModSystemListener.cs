/*
 * Callbacks for equipping and removing car mods, their durability changes, a crack event and the
 * end of modification.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface ICarModSystemListener 
    {
        void OnEquip(CarModItem item);
        void OnTakeOff(CarModItem item);
        void OnFinishModification();
        void OnModCracked();
        void OnChangeDurability(CarModItem item, float newValue);
    }
}
