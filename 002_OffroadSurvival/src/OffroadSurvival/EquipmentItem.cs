/*
 * An equippable item whose durability drives its sale value and whether it can be sold. ApplyWear
 * lowers durability, passes the new value to the one callback set through
 * SetChangeDurabilityEvent, and then recomputes the cost multiplier; equipment code sets and
 * clears that callback. Name builds a key from class, item name and unique tag, and SaveItemData
 * stores that key as the item type. Only durability itself is saved and loaded. compareBase and
 * GetPropertiesInfo read the modifier array for equality checks and display rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace OffroadSurvival
{
    /// <summary>
    /// Equipment item. For character equip.
    /// </summary>
    public class EquipmentItem : Item, IModifierObject
    {
        /// <summary>Equipment type.</summary>
        [SerializeField]
        private EquipmentType type;           
        /// <summary>Name of item.</summary>
        [SerializeField]
        private EquipmentItemName itemName;
        /// <summary>Mesh for this instance model.</summary>
        [SerializeField]
        private GameObject model;     
        /// <summary>Material for overriding the renderer mesh</summary>        
        [SerializeField]
        private Material overrideMaterial;      
        /// <summary>Karacters on this items have skins (for multiple equip 3D skins in one place - for ex many hand equips).</summary>
        [SerializeField]
        private bool isSkinned;     
        /// <summary>Additional warm 'quantity'.</summary>
        [SerializeField]
        private float warmFactorSeconds;       
        /// <summary>Current durability</summary>
        [SerializeField]
        private float durability;
        /// <summary>Maximum possible wear per time (applying).</summary>
        [SerializeField]
        private float maxWearPercent;           
        /// <summary>Changeable (while that equip) parameters of character.</summary>
        [SerializeField]
        private ParamModifier[] paramModifiers;
        
        /// <summary>Cost multiplier of item (ex. for sale).</summary>
        private float costMultiplier = 1;
        /// <summary>
        /// Holds a single subscriber: SetChangeDurabilityEvent replaces any earlier callback
        /// instead of adding another one.
        /// </summary>
        private Action<EquipmentItem, float> onChangeDurability; 

        #region properties
        public override string Name
        {
            get
            {
                // The key has the form class.name, or class.name.tag when a unique tag is set; for
                // example, tag T gives "A.B.T".
                string itemKey = itemClass + "." + itemName;
                if (!string.IsNullOrEmpty(uniqueTag))
                {
                    itemKey += "." + uniqueTag;
                }

                return itemKey;
            }
        }

        public override bool IsSale
        {
            get
            {
                // Tagged items and items worn to effectively zero are not for sale; the 0.0001
                // threshold treats float remnants as broken.
                return string.IsNullOrEmpty(uniqueTag) && durability > 0.0001f;
            }
        }

        public EquipmentType EquipmentType
        {
            get { return type; }
        }

        public EquipmentItemName EquipmentName
        {
            get { return itemName; }
        }

        public GameObject Model
        {
            get { return model; }
        }

        public Material OverridedMaterial
        {
            get { return overrideMaterial; }
        }

        public bool IsSkinned
        {
            get { return isSkinned; }
        }

        public float WarmFactor
        {
            get { return warmFactorSeconds; }
        }

        /// <summary>
        /// Gets the maximum possible wear per time (applying)
        /// </summary>
        public float MaxWearPercent
        {
            get { return maxWearPercent; }
        }

        public float Durability
        {
            get { return durability; }
            // Setting durability here leaves CostMultiplier unchanged until UpdateCostMultiplier
            // runs again in Start or ApplyWear.
            set { durability = value; }
        }

        public ParamModifier[] ChangedParams
        {
            get { return paramModifiers; }
        }

        /// <summary>
        /// Overriden CostMultiplier. Cost multiplier for current price of this equipmentItem.
        /// </summary>
        public override float CostMultiplier
        {
            get { return costMultiplier; }
        }
        #endregion

        void Start()
        {
            // Derives the multiplier from the serialized or already loaded durability once the
            // object starts.
            UpdateCostMultiplier();
        }

        #region methods
        protected override bool compareBase(Item otherItem)
        {
            if (otherItem == null)
            {
                return false;
            }

            // The as-cast yields null for items of other types, which then fall through to the
            // final false.
            EquipmentItem equipItem = otherItem as EquipmentItem;
            if (equipItem != null)
            {
                // compare params
                if (type != equipItem.type ||
                    itemName != equipItem.itemName)
                {
                    return false;
                }

                // The lengths are checked first so the loop below can index both arrays in step.
                if (uniqueTag != equipItem.uniqueTag ||
                    paramModifiers.Length != equipItem.paramModifiers.Length)
                {
                    return false;
                }

                // Durability and warmth match within 0.01, so 50.004 and 50.0 count as the same
                // item.
                if (Mathf.Abs(durability - equipItem.durability) > 0.01f)
                {
                    return false;
                }

                if (Mathf.Abs(warmFactorSeconds - equipItem.warmFactorSeconds) > 0.01f)
                {
                    return false;
                }

                // Modifiers must match pairwise in the same order, so the same set listed in a
                // different order compares unequal.
                for (int mIndex = 0; mIndex < paramModifiers.Length; mIndex++)
                {
                    if (paramModifiers[mIndex].paramType != equipItem.paramModifiers[mIndex].paramType)
                    {
                        return false;
                    }

                    if (Mathf.Abs(paramModifiers[mIndex].paramValue - equipItem.paramModifiers[mIndex].paramValue) > 0.00001f)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public override string GetInfoText()
        {
            string itemInfo = Name;
            if(!string.IsNullOrEmpty(uniqueTag))
            {
                itemInfo += "(" + uniqueTag + ")";
            }
            // For example, the result could be "A.B.T(T). Warm: 2. Durability: 80", followed by
            // one line per modifier.
            itemInfo += ". Warm: " + warmFactorSeconds + ". Durability: " + durability;
            itemInfo += "\n";

            foreach (ParamModifier param in paramModifiers)
            {
                string paramInfo = param.paramType.ToString() + ". (" + param.paramLevel + ") " + param.paramValue.ToString("F1");
                itemInfo += paramInfo + "\n";
            }

            return itemInfo;
        }

        /// <summary>
        /// Apply wear to equipItem. Wear - random lowering of durability.
        /// </summary>
        public void ApplyWear()
        {
            // The float overload of Random.Range is used here, so each call removes between 1 and
            // maxWearPercent points.
            float wearValue = UnityEngine.Random.Range(1, maxWearPercent);
            float lastDurability = durability;
            // Durability is clamped at zero: 3 minus a wear of 5.2 gives 0, not -2.2.
            durability = Mathf.Max(durability - wearValue, 0);

            // A change below 0.00001, such as wear on an item already at zero, raises no callback.
            if(Mathf.Abs(durability - lastDurability) > 0.00001f)
            {
                if (onChangeDurability != null)
                {
                    onChangeDurability(this, durability);
                    // The multiplier is refreshed on this path after the callback has seen the new
                    // durability.
                    UpdateCostMultiplier();
                }
            }
        }

        /// <summary>
        /// Sets the called action, when equipmentItem durability was changed.
        /// </summary>
        /// <param name="onChangeDurability">Called action.</param>
        public void SetChangeDurabilityEvent(Action<EquipmentItem, float> onChangeDurability)
        {
            this.onChangeDurability = onChangeDurability;
        }

        /// <summary>
        /// Delete change durability action from this item.
        /// </summary>
        public void ClearChangeDurabilityEvent()
        {
            onChangeDurability = null;
        }

        private void UpdateCostMultiplier()
        {
            // Durability is read as a percentage: 80 gives a multiplier of 0.8, and 0 gives 0.
            costMultiplier = durability / 100;
        }

        public override void LoadItemData(ItemData data)
        {
            // Only durability is restored; type, name and modifiers come from the prefab instance
            // itself.
            this.durability = data.values.durability;
        }

        public override void SaveItemData(ItemData data)
        {
            data.itemType = Name;

            // A fresh values object replaces any earlier one in data, so stale fields from another
            // item are not carried over.
            data.values = new ItemValuesData();
            data.values.durability = this.durability;
        }

        public override void GetPropertiesInfo(List<PropertyInfo> properties)
        {
            bool hasDamageInfo = false;
            float minDamage = 0;
            float maxDamage = 0;
            // Damage modifiers are folded into one min-max row. Every other modifier gets its own
            // row, rounded to a whole number.
            foreach (ParamModifier param in paramModifiers)
            {
                if (param.paramType == ParameterType.Damage)
                {
                    if(param.paramLevel == ParamValueLevel.Min)
                    {
                        minDamage = param.paramValue;
                        hasDamageInfo = true;
                    }
                    else if(param.paramLevel == ParamValueLevel.Max)
                    {
                        maxDamage = param.paramValue;
                        hasDamageInfo = true;
                    }
                    // Damage entries never produce a generic row, including those whose level is
                    // neither Min nor Max.
                    continue;                   
                }
                
                var info = new PropertyInfo();
                info.paramType = param.paramType;
                info.paramTextValue = param.paramValue.ToString("0");
                
                properties.Add(info);
            }

            if(hasDamageInfo)
            {
                var info = new PropertyInfo();
                info.paramType = ParameterType.Damage;
                // For example, Min 4 and Max 9 give "4-9"; if only one level is present, the other
                // shows as 0.
                info.paramTextValue = minDamage.ToString("0") + "-" + maxDamage.ToString("0");
                properties.Add(info);
            }

            var durInfo = new PropertyInfo();
            durInfo.paramType = ParameterType.Durability;
            // A durability of 72.6 shows as "73%".
            durInfo.paramTextValue = durability.ToString("0") + "%";
            properties.Add(durInfo);

            // Non-weapons also list warmth as cold resistance with one decimal; for example, 2
            // shows as "2.0".
            if(type != EquipmentType.Weapon)
            {
                var tempInfo = new PropertyInfo();
                tempInfo.paramType = ParameterType.ColdResist;
                tempInfo.paramTextValue = warmFactorSeconds.ToString("0.0");
                properties.Add(tempInfo);
            }
        }

        #endregion
    }

    /// <summary>
    /// A display row that pairs a parameter type with text that is already formatted.
    /// </summary>
    public class PropertyInfo
    {
        public ParameterType paramType;
        public string paramTextValue;
    }
}
