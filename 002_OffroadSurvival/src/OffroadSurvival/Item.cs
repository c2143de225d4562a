using OffroadSurvival.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
    /// <summary>
    /// Base item class.
    /// </summary>
    public class Item : MonoBehaviour
    {
        #region fields
        /// <summary>Type of item (ex. ConsumedItem, EquipmentItem).</summary>
        [SerializeField]
        protected ItemClass itemClass;   
        /// <summary>Icon of this item (for use in GUI).</summary>
        [SerializeField]
        protected Sprite guiSprite;
        /// <summary>This is unique tag of item(if we need to save him) ex. "Gun_101_123", where 101 on pickup, 123 - unque id for loot list.
        /// Or unique tag of item for special action with it.</summary>
        [SerializeField]
        protected string uniqueTag;    
        /// <summary>Base cost of item (ex. for sale).</summary>
        [SerializeField]
        protected float cost;

        /// <summary>
        /// Not serialized. Equipment sets this while the item is worn so that the bag GUI skips it.
        /// </summary>
        private bool invisibleForInventory;
        #endregion

        #region properties
        /// <summary>
        /// Gets the type of item.
        /// </summary>
        public ItemClass ItemClass
        {
            get { return itemClass; }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public Sprite Icon
        {
            get { return guiSprite; }
        }
    
        /// <summary>
        /// Gets the unique tag.
        /// </summary>
        public string UniqueTag
        {
            get { return uniqueTag; }
        }

        public bool IsInvisibleForInventory
        {
            get { return invisibleForInventory; }
            set { invisibleForInventory = value; }
        }

        /// <summary>
        /// Return Item name. Can override this property.
        /// Default, return ItemClass. 
        /// </summary>
        public virtual string Name
        {
            // Subclasses extend this key. Saved data and container lookups use it, so changing it
            // breaks matching with existing saves.
            get
            {
                return itemClass.ToString();
            }
        }

        /// <summary>
        /// Gets the item cost (base). More depending on some parameters (like item durability ).
        /// </summary>
        public float ItemCost
        {
            get { return cost; }
        }

        /// <summary>
        /// Gets the cost multiplier for current price of this item.
        /// </summary>
        public virtual float CostMultiplier
        {
            get { return 1; }
        }

        /// <summary>
        /// By default, only untagged items can be sold.
        /// </summary>
        public virtual bool IsSale
        {
            get { return string.IsNullOrEmpty(uniqueTag); }
        }
        #endregion

        /// <summary>
        /// Items of different classes never compare equal. The subclass override decides the rest.
        /// </summary>
        public bool Compare(Item otherItem)
        {
            if (otherItem == null || itemClass != otherItem.itemClass)
            {
                return false;
            }

            return compareBase(otherItem);
        }

        /// <summary>
        /// The base class treats every pair of items as different, so only subclasses that override
        /// this can ever match.
        /// </summary>
        protected virtual bool compareBase(Item otherItem)
        {
            return false;
        }

        public virtual string GetInfoText()
        {
            return string.Empty;
        }

        public virtual void LoadItemData(ItemData data)
        {
        }

        public virtual void SaveItemData(ItemData data)
        {
        }

        public virtual void GetPropertiesInfo(List<PropertyInfo> properties)
        {
        }
    }
}
