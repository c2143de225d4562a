/*
 * Shows one product tile as a toggle in a group. Init must come before Start, which sets the
 * sprite, joins the ToggleGroup and reports the product when the tile is checked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIShopItem : MonoBehaviour {
        [SerializeField]
        Image productImage;

        Sprite productSprite;
        Action<OffroadSurvival.Config.PurchaseInfo> onItemClick;
        OffroadSurvival.Config.PurchaseInfo productInfo;
        ToggleGroup toggleGroup;

        public OffroadSurvival.Config.PurchaseInfo Info { get { return productInfo; } }

        public void Init(Sprite productSprite, OffroadSurvival.Config.PurchaseInfo productInfo, ToggleGroup toggleGroup, Action<OffroadSurvival.Config.PurchaseInfo> onItemClick)
        {
            this.productSprite = productSprite;
            this.onItemClick = onItemClick;
            this.productInfo = productInfo;
            this.toggleGroup = toggleGroup;
        }

        void Start()
        {
            productImage.sprite = productSprite;
            // A Toggle component is required here, since the result is used without a null check.
            var toggle = GetComponent<Toggle>();
            toggle.group = toggleGroup;
            toggle.onValueChanged.AddListener(
                (isCheck) => {
                    // Unchecking does not fire the callback; in a group, only the newly selected
                    // tile reports.
                    if(isCheck)
                        onItemClick(productInfo);
                }
                );
        }
    }
}
