using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Every item prefab of the game, grouped as loot generation and the save's name lookup read them.
    /// </summary>
    public class AllItemsConfig : ScriptableObject
    {
        [System.Serializable]
        public struct ConsumedItems
        {
            public ItemConfig[] items;
        }

        [System.Serializable]
        public struct EquipmentItems
        {
            public ItemConfig[] capItems;
            public ItemConfig[] bodywearItems;
            public ItemConfig[] foodwearItems;
            public ItemConfig[] weaponItems;
        }

        [System.Serializable]
        public struct CarModItems
        {
            public CarModItemConfig[] items;
        }

        public ConsumedItems consumedItems;
        public EquipmentItems equipmentItems;
        public CarModItems carModItems;
        public GameObject[] uniqueItemPrefabs;
    }
}
