/*
 * Shows the detail panel for Item products and hides itself for other types. The started flag
 * handles both orders of calls: before Start, UpdateInfo only stores the product and Start draws
 * it; after Start, UpdateInfo draws it immediately. Buy clicks go to the callback given to
 * SetOnBuyEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using VALRABEX.Localization;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIShopItemInfo : MonoBehaviour
    {
        [SerializeField]
        Text title; 
        [SerializeField]
        Text price;
        [SerializeField]
        Image productImage;
        [SerializeField]
        GUIShopItemProperties itemProperties;

        Action<OffroadSurvival.Config.PurchaseInfo> onBuyClick;
        OffroadSurvival.Config.PurchaseInfo currentInfo;
        private bool started = false;

        void Start()
        {
            InstantUpdateInfo();
            started = true;
        }

        public void UpdateInfo(OffroadSurvival.Config.PurchaseInfo info)
        {
            if (info.type != OffroadSurvival.Config.ProductType.Item)
            {
                currentInfo = null;
                // Deactivating here also stops a later Start until the panel is reactivated with
                // an Item product.
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            currentInfo = info;
            if(started)
                InstantUpdateInfo();
        }

        /// <summary>
        /// Null until an item was given, since Start may run before any UpdateInfo.
        /// </summary>
        void InstantUpdateInfo()
        {
            if (currentInfo == null)
                return;

            title.text = LocalizationService.Instance.GetTextByKey(currentInfo.productTitle);
            productImage.sprite = currentInfo.productIcon;
            price.text = ShopManager.Instance.GetPurchasePrice(currentInfo.productId);

            // Only the first entry of itemsInfo is read, and its prefab must have an Item
            // component whose properties fill the list.
            Item item = currentInfo.itemsInfo[0].itemPrefab.GetComponent<Item>();

            itemProperties.UpdateInfo(item);
        }

        public void OnBuyClick()
        {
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
