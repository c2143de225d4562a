/*
 * Represents a wearable car modification as an inventory item. Its serialized type, durability and
 * parameter modifiers drive naming, trade eligibility, equality checks, tooltips and save data.
 * Wear lowers durability through ApplyWear, which notifies the single subscribed callback and
 * refreshes the cost multiplier that Start first computes. Saving records the name plus durability
 * and modifier values. Loading writes them back onto an instance that already carries the prefab's
 * modifier list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
	public class CarModItem : Item, IModifierObject
	{
		#region Private data

		[SerializeField]
		private CarModType type;
		[SerializeField]
		private float durability;
		[SerializeField]
		private ParamModifier[] paramModifiers;

		/// <summary>
		/// Holds a single subscriber set through SetChangeDurabilityEvent; a new call replaces the
		/// previous subscriber rather than adding another one.
		/// </summary>
		private Action<CarModItem, float> onChangeDurability;
		/// <summary>
		/// Recomputed by UpdateCostMultiplier on Start and after any wear that changes durability;
		/// writing Durability directly leaves it as it was.
		/// </summary>
		private float costMultiplier = 1f;

		#endregion

		#region Public data

		public CarModType ModType
		{
			get {return type; }
		}

		public float Durability
		{
			get { return durability; }
			set { durability = value; }
		}

		public override string Name
		{
			get {
				// Builds itemClass.type, with .uniqueTag appended when a tag is set; SaveItemData
				// stores this string as the item type.
				string resultName = itemClass + "." + type;
				if (!string.IsNullOrEmpty(uniqueTag))
				{
					resultName += "."+uniqueTag;
				}
				return resultName; 
			}
		}

        public override bool IsSale
        {
            // Only untagged mods with durability above 0.0001 can be offered for sale, so a
            // worn-out mod is excluded.
            get { return string.IsNullOrEmpty(uniqueTag) && durability > 0.0001f; }
        }

        public override float CostMultiplier
        {
        	get { return costMultiplier; }
        }

        public ParamModifier[] ChangedParams
        {
        	get { return paramModifiers; }
        }

        #endregion

        private void Start()
        {
        	UpdateCostMultiplier();
        }

        public void ApplyWear(float wearFactor)
        {
        	float oldValue = durability;
        	// Clamped at zero: durability 0.5 with wear 2 becomes 0, and further wear on 0 leaves
        	// it unchanged.
        	durability = Mathf.Max(durability - wearFactor, 0f);
        	// A change no bigger than 0.00001, such as wear on an already empty mod, fires no
        	// callback and keeps the cost multiplier.
        	if (Mathf.Abs(durability - oldValue) > 0.00001f)
        	{
        		if (onChangeDurability != null)
        			onChangeDurability(this, durability);
        		UpdateCostMultiplier();
        	}
        }

        public void SetChangeDurabilityEvent(Action<CarModItem, float> onChangeDurability)
        {
        	this.onChangeDurability = onChangeDurability;
        }

        public void ClearChangeDurabilityEvent()
        {
        	onChangeDurability = null;
        }

        protected override bool compareBase(Item otherItem)
        {
        	if (otherItem == null)
        	{
        		return false;
        	}

        	CarModItem carItem = otherItem as CarModItem;
        	if (carItem != null)
        	{
        		// Equality needs the same mod type and the same modifiers in the same order;
        		// durability and the unique tag are not compared here.
        		if (type != carItem.type || paramModifiers.Length != carItem.paramModifiers.Length)
	        	{
	        		return false;
	        	}
	        	for(int i = 0; i < paramModifiers.Length; i++)
	        	{
	        		if (paramModifiers[i].paramType != carItem.paramModifiers[i].paramType)
	        		{
	        			return false;
	        		}
	        		// Values count as equal within 0.00001 to absorb float rounding.
	        		if (Mathf.Abs(paramModifiers[i].paramValue - carItem.paramModifiers[i].paramValue) > 0.00001f)
	        		{
	        			return false;
	        		}
	        	}
	        	return true;
        	}        	
        	return false;
        }

        #region Info methods

        public override string GetInfoText()
        {
        	string resultInfo = Name;
        	if (!string.IsNullOrEmpty(uniqueTag))
        	{
        		resultInfo += "(" + uniqueTag + ")";
        	}
        	// After the durability line, each modifier adds a line "type. (level) value" with the
        	// value shown to one decimal place.
        	resultInfo += ". Durability: "+durability+"\n";
        	foreach(ParamModifier paramMod in paramModifiers)
        	{
        		string paramInfo = paramMod.paramType.ToString() + ". (" + paramMod.paramLevel + ") " + paramMod.paramValue.ToString("F1");
        		resultInfo += paramInfo + "\n";
        	}
        	return resultInfo;
        }

        #endregion

        #region Save and Loading

        public override void LoadItemData(ItemData data)
        {
        	durability = data.values.durability;
        	ItemModifiersData[] modifers = data.values.modifiers;
            for (int i = 0; i < modifers.Length; i++)
            {
                ItemModifiersData curModData = modifers[i];
                // Each saved entry is matched to the first modifier with the same modifierType.
                // Only that modifier's value is overwritten; its type and level stay as on the
                // prefab, and saved entries with no match are ignored.
                int paramIndex = Array.FindIndex(paramModifiers, (curMod) => curMod.modifierType == curModData.modType);
                if (paramIndex != -1)
                {
                    paramModifiers[paramIndex].paramValue = curModData.value;
                }
            }
        }

        public override void SaveItemData(ItemData data)
        {
        	data.itemType = Name;
        	// A fresh values object is created on each save, so nothing from an earlier save into
        	// the same data carries over.
        	data.values = new ItemValuesData();
        	data.values.durability = durability;
        	data.values.modifiers = new ItemModifiersData[paramModifiers.Length];
        	for(int i = 0; i < paramModifiers.Length; i++)
        	{
        		data.values.modifiers[i] = new ItemModifiersData(){
        			type = paramModifiers[i].paramType,
        			modType = paramModifiers[i].modifierType,
        			level = paramModifiers[i].paramLevel,
        			value = paramModifiers[i].paramValue
        		};
        	}
        }

        #endregion

        public void UpdateCostMultiplier()
        {
            OffroadSurvival.Config.CarModItemConfig config = DataManager.Instance.FoundCarModConfig(type);            
            // The first modifier is taken as the mod's power, and the multiplier is the average of
            // the power and durability ratios. For example, power 60 of max 120 (0.5) and
            // durability 80 of max 100 (0.8) give 0.65.
            float currentPower = paramModifiers[0].paramValue;
            float powerMult = currentPower / config.maxPower;
            float durabilityMult = durability / config.maxDurability;            
            costMultiplier = powerMult * 0.5f + durabilityMult * 0.5f;
        }

        public override void GetPropertiesInfo(List<PropertyInfo> properties)
        {
            foreach(ParamModifier paramMod in paramModifiers)
            {
                PropertyInfo propInfo = new PropertyInfo();
                propInfo.paramType = paramMod.paramType;
                // Values are rounded to whole numbers here, and durability is added as the last
                // row with a percent sign.
                propInfo.paramTextValue = paramMod.paramValue.ToString("0");
                properties.Add(propInfo);
            }
            PropertyInfo durabilityInfo = new PropertyInfo(){
                paramType = ParameterType.Durability,
                paramTextValue = durability.ToString("0")+"%"
            };
            properties.Add(durabilityInfo);
        }
	}
}
