/*
 * Shows the detail panel for Respawn and NoAds products only and hides itself for any other type.
 * The buy button passes the shown product to the callback given to SetOnBuyEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using VALRABEX.Localization;
using OffroadSurvival;
using System;

namespace OffroadSurvival
{
    public class GUIShopDescriptionInfo : MonoBehaviour
    {
        [SerializeField]
        Text title;
        [SerializeField]
        Text price;
        [SerializeField]
        Text description;
        [SerializeField]
        Image productImage;

        Action<OffroadSurvival.Config.PurchaseInfo> onBuyClick;
        OffroadSurvival.Config.PurchaseInfo currentInfo;

        public void UpdateInfo(OffroadSurvival.Config.PurchaseInfo info)
        {
            if (info.type != OffroadSurvival.Config.ProductType.Respawn &&
                info.type != OffroadSurvival.Config.ProductType.NoAds)
            {
                // Clearing currentInfo here means a buy click while the panel is hidden passes
                // null.
                gameObject.SetActive(false);
                currentInfo = null;
                return;
            }
                
            
            gameObject.SetActive(true);
            currentInfo = info;
            
            // Title and description are localization keys; the price string comes from ShopManager
            // by productId.
            title.text = LocalizationService.Instance.GetTextByKey(currentInfo.productTitle);
            description.text = LocalizationService.Instance.GetTextByKey(currentInfo.productDescription);
            productImage.sprite = currentInfo.productIcon;
            price.text = ShopManager.Instance.GetPurchasePrice(currentInfo.productId);
        }

        public void OnBuyClick()
        {
            // Nothing happens on a buy click until SetOnBuyEvent has been called.
            if (onBuyClick != null)
            {
                onBuyClick(currentInfo);
            }
        }

        public void SetOnBuyEvent(Action<OffroadSurvival.Config.PurchaseInfo> onBuyClick)
        {
            this.onBuyClick = onBuyClick;
        }
    }
}
