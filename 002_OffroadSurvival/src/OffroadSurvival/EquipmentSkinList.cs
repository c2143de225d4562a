/*
 * Shows or hides the player's equipment models by activating the child helper whose item name
 * matches; an unknown name only logs a warning. EquipmentSocket holds the per-slot data for
 * placing an equipped model and overriding a renderer material.
 */
using System;
using UnityEngine;

namespace OffroadSurvival
{
    public class EquipmentSkinList : MonoBehaviour
    {
        [SerializeField]
        private EquipmentSkinHelper[] helpers;

        public void EquipItem(EquipmentItemName itemName)
        {
            // Only the first helper with this name is switched; any duplicates later in the array
            // stay as they are.
            int helperIndex = Array.FindIndex(helpers, (helper) => helper.itemName == itemName);
            if(helperIndex != -1)
            {
                helpers[helperIndex].gameObject.SetActive(true);
            }else
            {
                Debug.LogWarning("Skin item "+itemName+" not found on player!");
            }
        }

        public void TakeOffItem(EquipmentItemName itemName)
        {
            int helperIndex = Array.FindIndex(helpers, (helper) => helper.itemName == itemName);
            if(helperIndex != -1)
            {
                helpers[helperIndex].gameObject.SetActive(false);
            }else
            {
                Debug.LogWarning("Skin item "+itemName+" not found on player!");
            }
        }
    }

    [System.Serializable]
    public struct EquipmentSocket
    {
        public EquipmentType equipmentType;
        public Transform helperForModel;
        public Renderer rendererMesh;
        public int overrideMaterialIndex;
        public Material originalMaterial;

        /// <summary>
        /// Not serialized, since it is private without SerializeField, so it only holds the item
        /// equipped at run time.
        /// </summary>
        private EquipmentItem currentItem;
        public EquipmentItem CurrentItem
        {
            get{ return currentItem; }
            set{ currentItem = value; }
        }


    }
}
