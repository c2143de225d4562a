/*
 * Fills an ItemContainer with randomly chosen items. GenerateLoot first runs the optional preset,
 * which draws consumables, all equipment kinds as one pool, and car mods using per-list counts and
 * per-item chances. It then runs the preset's extra entries and this component's own. Every pick
 * goes through AddItemByPrefab, which builds car mods as new randomized instances and adds
 * everything else by name as default items. When the container takes fewer items than requested,
 * the remaining preset lists are stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using OffroadSurvival.Config;
using System.Linq;

namespace OffroadSurvival
{
    public class LootGenerator : MonoBehaviour
    {
        [SerializeField]
        private AllItemsConfig allItemsConfig;
        [SerializeField]
        private LootPresetConfig preset;
        [SerializeField]
        private ItemRandomInfo[] customRandomItems;
        /// <summary>
        /// Taken from the same GameObject in Awake. SetItemContainer can point generation at
        /// another container and is needed before GenerateLoot when none is attached.
        /// </summary>
        private ItemContainer itemContainer;

        public ItemContainer LootContainer
        {
            get { return itemContainer; }
        }

        void Awake()
        {
            itemContainer = GetComponent<ItemContainer>();
        }

        public void SetItemContainer(ItemContainer itemContainer)
        {
            this.itemContainer = itemContainer;
        }

	    /// <summary>
	    /// Generate deafult loot.
	    /// </summary>
	    public void GenerateLoot()
        {
            // geneate or random or custom
            if(preset != null)
            {
                GenerateByPreset();
            }

            // These entries run even when the preset stopped early, because a failed preset step
            // only returns from GenerateByPreset; their own results are ignored.
            foreach(ItemRandomInfo itemInfo in customRandomItems)
            {
                GenerateCustom(itemInfo);
            }
        }

        private void GenerateByPreset()
        {
            // The four equipment arrays are merged into one pool so every equipment kind competes
            // for the same draws.
            var equipments = allItemsConfig.equipmentItems.capItems.ToList();
            equipments.AddRange(allItemsConfig.equipmentItems.bodywearItems);
            equipments.AddRange(allItemsConfig.equipmentItems.foodwearItems);
            equipments.AddRange(allItemsConfig.equipmentItems.weaponItems);

            // Lists run in the order consumables, equipment, car mods. A false return skips the
            // later lists and the preset's random items.
            bool result = GenerateItemsList(allItemsConfig.consumedItems.items, preset.consumedInfo);
            if(!result)
            {
                return;
            }

            result = GenerateItemsList(equipments.ToArray(), preset.equipmentInfo);
            if(!result)
            {
                return;
            }

            result = GenerateItemsList(allItemsConfig.carModItems.items, preset.carModInfo);
            if (!result)
            {
                return;
            }

            foreach (ItemRandomInfo itemInfo in preset.randomItems)
            {
                GenerateCustom(itemInfo);
            }
        }

        private bool GenerateItemsList(ItemConfig[] items, ItemListRandomInfo randomListInfo)
        {
            // sure items
            for (int i = 0; i < randomListInfo.minCount; i++)
            {
                // The first minCount draws each add one item chosen uniformly, and the same item
                // may be picked more than once.
                int ind = UnityEngine.Random.Range(0, items.Length);

                bool result = AddItemByPrefab(items[ind].itemPrefab, 1);
                if (!result)
                {
                    return false;
                }
            }

            // chanced items
            for (int i = randomListInfo.minCount; i < randomListInfo.maxCount; i++)
            {
                int ind = UnityEngine.Random.Range(0, items.Length);
                float chance = UnityEngine.Random.value;
                // Each remaining draw up to maxCount is kept only if the roll is at or below that
                // item's chanceOfGenerate. For example, minCount 2 and maxCount 5 give 2 sure
                // items and up to 3 more.
                if(chance <= items[ind].chanceOfGenerate)
                {
                    bool result = AddItemByPrefab(items[ind].itemPrefab, 1);
                    if (!result)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool GenerateCustom(ItemRandomInfo itemInfo)
        {
            // geeting count
            int count = 0;
            // The copy count comes from maxCount independent rolls, each succeeding with
            // itemInfo.chance; for example, maxCount 3 at chance 0.5 yields 0 to 3 copies.
            for (int i = 0; i < itemInfo.maxCount; i++)
            {
                float p = UnityEngine.Random.value;
                if (p <= itemInfo.chance)
                {
                    count++;
                }
            }

            // adding item to container
            if(count > 0)
            {
                return AddItemByPrefab(itemInfo.itemPrefab, count);
            }

            // Zero copies still counts as success.
            return true;
        }

        private bool AddItemByPrefab(GameObject itemPrefab, int count)
        {
            // The prefab's own Item component supplies class and name without instantiating it;
            // only car mods are instantiated.
            var itemEmpty = itemPrefab.GetComponent<Item>();
            if (itemEmpty.ItemClass == ItemClass.CarMods)
            {
                // Car mods get their own instance so that the random values from SetupCarMod are
                // written to the copy and not to the prefab.
                GameObject itemObj = GameObject.Instantiate(itemPrefab);
                itemObj.transform.localPosition = Vector3.zero;

                Item newItem = itemObj.GetComponent<Item>();

                SetupCarMod(newItem as CarModItem);

                int addedCount = itemContainer.AddCustomItem(newItem, count);
                // Success means the container took every requested copy.
                return addedCount == count;
            }
            
            int defaultItemAddedCount = itemContainer.AddDefaultItem(itemEmpty.Name, count);
            return defaultItemAddedCount == count;
        }

        private void SetupCarMod(CarModItem carModItem)
        {
            foreach(CarModItemConfig modConfigInfo in allItemsConfig.carModItems.items)
            {
                // Each config entry with a matching mod type rolls values, so with duplicate
                // entries the last one wins. Only the first modifier receives the random power.
                if(modConfigInfo.modType == carModItem.ModType)
                {
                    carModItem.Durability = UnityEngine.Random.Range(modConfigInfo.minDurability, modConfigInfo.maxDurability);
                    carModItem.ChangedParams[0].paramValue = UnityEngine.Random.Range(modConfigInfo.minPower, modConfigInfo.maxPower);
                }
            }
        }
        
    }
}
