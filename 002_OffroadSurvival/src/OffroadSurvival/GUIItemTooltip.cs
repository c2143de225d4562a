/*
 * Shows a tooltip beside an inventory slot with the item's localized name, one row per property
 * that has an icon, and a price panel for items on sale, and resizes itself to fit. ShowTooltip
 * places it left or right of the slot: it either opens the tooltip and fills it a frame later, or
 * slides and refills one already open. HideTooltip fades it out and deactivates it. Start has to
 * run before filling, because it builds the icon table and reads the base heights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using OffroadSurvival.Config;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIItemTooltip : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private Text itemNameText;
        [SerializeField]
        private Transform propertyContainer;
        [SerializeField]
        private GameObject propertyPrefab;
        [SerializeField]
        private RectTransform costPanel;
        [SerializeField]
        private PropertyIcons[] propertyIcons;
        [SerializeField]
        private Text cannedCost;

        private Action onTooltipClick;
        private float startHeight;
        private float costHeight;

        /// <summary>
        /// ShowTooltip sets this; a tooltip shown on the left applies BuyCoefficient to the price.
        /// </summary>
        private bool isOnLeft = false;

        private List<GameObject> propList = new List<GameObject>();

        private Dictionary<ParameterType, Sprite> allIcons = new Dictionary<ParameterType, Sprite>();

        private float buyCoefficient = 1;

        public float BuyCoefficient { get { return buyCoefficient; } set { buyCoefficient = value; } }

        private void Start()
        {
            foreach (PropertyIcons icons in propertyIcons)
            {
                // Add throws if two entries share a parameter type.
                allIcons.Add(icons.paramType, icons.guiIcon);
            }

            startHeight = GetComponent<RectTransform>().rect.height;
            costHeight = costPanel.rect.height;
        }

        private void UpdateInfo(Item currentItem)
        {
            itemNameText.text = VALRABEX.Localization.LocalizationService.Instance.GetTextByKey(currentItem.Name);

            foreach (GameObject obj in propList)
            {
                Destroy(obj);
            }
            propList.Clear();

            List<PropertyInfo> propInfos = new List<PropertyInfo>();
            currentItem.GetPropertiesInfo(propInfos);
            float maxProp = 0;
            foreach (PropertyInfo info in propInfos)
            {
                Sprite propIcon = null;
                // Properties with no icon in the table get no row and add no height.
                if(allIcons.TryGetValue(info.paramType, out propIcon))
                {
                    GameObject go = GameObject.Instantiate(propertyPrefab);
                    go.transform.SetParent(propertyContainer, false);
                    GUIItemProperty itemProp = go.GetComponent<GUIItemProperty>();
                    itemProp.Init(propIcon, info.paramTextValue);
                    propList.Add(go);

                    // Each row's height is added, so three 30-unit rows on a 100-unit base give
                    // 190 before any price panel.
                    maxProp += go.GetComponent<RectTransform>().rect.height;
                }
            }

            float height = startHeight + maxProp;
            if (currentItem.IsSale)
            {

                float multiplier = isOnLeft ? BuyCoefficient : 1;
                // Example: cost 10, multiplier 1.5 and a buy coefficient of 2 on the left give 30;
                // on the right the coefficient is skipped and the price is 15.
                float finalCost = currentItem.ItemCost * currentItem.CostMultiplier * multiplier;
                // Whole prices, within float error on either side, show without decimals. For
                // example, 10 * 1.5 = 15 shows "15", and 10 * 1.25 shows "12.50".
                double rest = finalCost - Math.Round(finalCost);
                
                if (Math.Abs(rest) < 0.00001)
                {
                    // The small subtraction keeps a value just above a whole number from rounding
                    // up: 15.000002 and 14.999998 both show 15.
                    cannedCost.text = Mathf.CeilToInt(finalCost - 0.00001f).ToString();
                }
                else
                {
                    cannedCost.text = finalCost.ToString("0.00");
                }
                costPanel.gameObject.SetActive(true);
                height += costHeight;
            }
            else
            {
                costPanel.gameObject.SetActive(false);
            }

            RectTransform trans = GetComponent<RectTransform>();
            LeanTween.size(trans, new Vector2(trans.sizeDelta.x, height), 0.2f);
        }

        /// <summary>
        /// Position is treated as the rect's centre, so the result matches the drawn rect only for
        /// a centred pivot.
        /// </summary>
        public static Rect RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }

        public void ShowTooltip(Item currentItem, Transform socketTransform, bool showLeft, Action onTooltipClick)
        {
            RectTransform trans = GetComponent<RectTransform>();
            RectTransform socketTrans = socketTransform.GetComponent<RectTransform>();
            Vector3 newPos = socketTrans.position;
            isOnLeft = showLeft;
            // The tooltip is shifted by two thirds of its world width, to the left when showLeft
            // is true.
            newPos.x += (trans.rect.width * trans.lossyScale.x / 1.5f) * (showLeft ? -1 : 1);
            // A hide still fading out would deactivate the tooltip when it ends, so it is stopped.
            LeanTween.cancel(this.gameObject);
            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
                trans.position = newPos;
                LeanTween.alpha(this.GetComponent<RectTransform>(), 1, 0.2f);
                // Filling waits one frame so that Start, which runs on a newly activated object
                // before its next Update, has built the icon table and read the heights.
                StartCoroutine(DefferInit(currentItem));
            }
            else
            {
                // The slide target is the new position divided component-wise by the socket's
                // lossy scale.
                Vector3 scaleInverted = new Vector3(1.0f / socketTrans.lossyScale.x, 1.0f / socketTrans.lossyScale.y, 1.0f / socketTrans.lossyScale.z);
                LeanTween.move(trans, Vector3.Scale(newPos, scaleInverted), 0.1f);
                LeanTween.alpha(trans, 1, 0.2f);
                UpdateInfo(currentItem);
            }
            this.onTooltipClick = onTooltipClick;
        }

        private IEnumerator DefferInit(Item currentItem)
        {
            yield return null;
            UpdateInfo(currentItem);
        }

        public void HideTooltip()
        {
            // A ShowTooltip before the fade ends cancels it, so the deactivation does not happen.
            LeanTween.alpha(this.GetComponent<RectTransform>(), 0, 0.2f).setOnComplete(() => this.gameObject.SetActive(false));
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onTooltipClick != null)
            {
                onTooltipClick();
            }
        }
    }
}
