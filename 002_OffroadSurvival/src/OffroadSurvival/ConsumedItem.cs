/*
 * Describes a consumable inventory item whose kind, rather than its type, forms its name. Its
 * modifiers feed the tooltip text and property rows, and it carries a sound to play when consumed.
 * Only the name is saved, so a loaded consumable is the prefab as configured.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
	public class ConsumedItem : Item
	{
		#region Private data

		[SerializeField]
		private ConsumedType type;
		[SerializeField]
		private ConsumedItemName kind;
		[SerializeField]
		private bool autoRespawn;
		[SerializeField]
		private AudioClip consumeSound;
		[SerializeField]
		private ParamModifier[] paramModifiers;

		#endregion

		#region Public data 

		public override string Name
		{
			get {
				// Builds itemClass.kind, plus .uniqueTag when tagged; TradeScreen refers to canned
				// tuna through this same form, "Consumed.CannedTuna".
				string resultName = itemClass + "." + kind;
				if (!string.IsNullOrEmpty(uniqueTag))
				{
					resultName += "."+uniqueTag;
				}
				return resultName; 
			}
		}

		public override bool IsSale
		{
			// Canned tuna can never be sold, since trades pay out in it; tagged items are excluded
			// as well.
			get { return string.IsNullOrEmpty(uniqueTag) && kind != ConsumedItemName.CannedTuna; }
		}

		public ConsumedItemName ItemName
		{
			get { return kind; }
		}

		public AudioClip ConsumeSound
		{
			get { return consumeSound; }
		}

		public ParamModifier[] ChangedParams
		{
			get { return paramModifiers; }
		}

		#endregion

        protected override bool compareBase(Item otherItem)
        {
        	if (otherItem == null)
        	{
        		return false;
        	}

        	ConsumedItem consItem = otherItem as ConsumedItem;
        	if (consItem != null)
        	{
        		// Two consumables match only if type, kind, autoRespawn and modifier count all
        		// agree. After that, each modifier pair is compared in order, with values equal
        		// within 0.00001.
        		if (type != consItem.type || kind != consItem.kind || paramModifiers.Length != consItem.paramModifiers.Length || autoRespawn != consItem.autoRespawn)
	        	{
	        		return false;
	        	}
	        	for(int i = 0; i < paramModifiers.Length; i++)
	        	{
	        		if (paramModifiers[i].paramType != consItem.paramModifiers[i].paramType)
	        		{
	        			return false;
	        		}
	        		if (Mathf.Abs(paramModifiers[i].paramValue - consItem.paramModifiers[i].paramValue) > 0.00001f)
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
        	resultInfo += "\n";
        	foreach(ParamModifier paramMod in paramModifiers)
        	{
        		string paramInfo = paramMod.paramType.ToString() + ". (" + paramMod.paramLevel + ") " + paramMod.paramValue.ToString("F1");
        		resultInfo += paramInfo + "\n";
        	}
        	return resultInfo;
        }

        #endregion

        #region Save and Loading

        /// <summary>
        /// Nothing is restored, because the saved data holds only the name and the prefab found by
        /// that name already carries its values.
        /// </summary>
        public override void LoadItemData(ItemData data)
        {
        }

        public override void SaveItemData(ItemData data)
        {
        	data.itemType = Name;
        }

        #endregion

        public override void GetPropertiesInfo(List<PropertyInfo> properties)
        {
            foreach(ParamModifier paramMod in paramModifiers)
            {
                PropertyInfo propInfo = new PropertyInfo();
                propInfo.paramType = paramMod.paramType;
                // Unlike car mods, values keep one decimal place and no durability row is added.
                propInfo.paramTextValue = paramMod.paramValue.ToString("F1");
                properties.Add(propInfo);
            }
        }
	}

}
