/*
 * Builds one row per property of an item for the shop, with an icon chosen by parameter type. Rows
 * from the previous item are destroyed before new ones are created.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIShopItemProperties : MonoBehaviour
    {
        [SerializeField]
        Transform propertyContainer;
        [SerializeField]
        GameObject propertyPrefab;
        [SerializeField]
        PropertyIcons[] propertyIcons;
        List<GameObject> propList = new List<GameObject>();

        Dictionary<ParameterType, Sprite> allIcons = new Dictionary<ParameterType, Sprite>();

        /// <summary>
        /// Fills the icon map once, on first use; Add throws if propertyIcons lists the same
        /// paramType twice.
        /// </summary>
        private void UpdateIcons()
        {
            if (allIcons.Count == 0)
                foreach (var icon in propertyIcons)
                {
                    allIcons.Add(icon.paramType, icon.guiIcon);
                }
        }

        public void UpdateInfo(Item currentItem)
        {
            foreach (var prop in propList)
            {
                Destroy(prop);
            }

            propList.Clear();

            UpdateIcons();

            List<PropertyInfo> newPropInfo = new List<PropertyInfo>();
            // The item fills newPropInfo itself; an item with no properties gives no rows.
            currentItem.GetPropertiesInfo(newPropInfo);

            float panH = 0;
            foreach (var prop in newPropInfo)
            {
                GameObject obj = Instantiate(propertyPrefab);
                obj.transform.SetParent(propertyContainer, false);
                Sprite icon = null;
                // A parameter with no entry in propertyIcons gets a null icon instead of failing.
                allIcons.TryGetValue(prop.paramType, out icon);
                GUIShopItemProperty itemProperty = obj.GetComponent<GUIShopItemProperty>();
                // The label key is "parameter." plus the lowercase enum name, e.g.
                // ParameterType.Defense gives "parameter.defense".
                itemProperty.Init(icon, "parameter." + prop.paramType.ToString().ToLower(), prop.paramTextValue);
                propList.Add(obj);
                panH += obj.GetComponent<RectTransform>().rect.height;
            }
        }
    }
}
