/*
 * Callbacks for an equipment item's durability change, its breaking, its equipping and its
 * removal.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IEquipmentListener 
    {
        void OnChangeDurability(EquipmentItem item, float newValue);
        void OnBrokenItem(EquipmentItem item);
        void OnEquipItem(EquipmentItem item);
        void OnTakeoffItem(EquipmentItem item);
    }
}
