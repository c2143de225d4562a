/*
 * Tags a player model part with the equipment item it shows.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class EquipmentSkinHelper : MonoBehaviour
    {
        public EquipmentItemName itemName;
    }
}
