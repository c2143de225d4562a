/*
 * Lists purchasable products from a PurchaseConfig, filtered by product type, as toggle buttons in
 * a shared ToggleGroup. Switching tabs rebuilds the button list. A coroutine then selects the
 * first button one frame later and fills the pack, item and description panels from its
 * PurchaseInfo. All three panels send their buy action to OnBuyClick, which asks ShopManager to
 * buy the product id and closes the shop on success.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRABEX.Localization;
using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class ShopScreen : GUIScreen
    {
        [SerializeField]
        private Transform productItemsContainer;

        [SerializeField]
        private GameObject guiProductButtonPrefab;

        [SerializeField]
        private PurchaseConfig purchaseConfig;

        [SerializeField]
        private ToggleGroup toggleGroup;

        [SerializeField]
        private GUIShopPackInfo packInfo;

        [SerializeField]
        private GUIShopItemInfo itemInfo;

        [SerializeField]
        private GUIShopDescriptionInfo descrInfo;

        [SerializeField]
        private Button noAdsButton;

        /// <summary>
        /// Buttons for the current tab, destroyed and replaced on each rebuild.
        /// </summary>
        private List<GUIShopItem> currentShopItemList = new List<GUIShopItem>();

        private void Start()
        {
            // Buy handlers are wired once here; OnShow only refreshes the list and the no-ads
            // button.
            packInfo.SetOnBuyEvent(OnBuyClick);
            itemInfo.SetOnBuyEvent(OnBuyClick);
            descrInfo.SetOnBuyEvent(OnBuyClick);
            UpdateProductItemsList(ProductType.Pack);
        }

        protected override void OnShow()
        {
            // The no-ads tab button is disabled once ads are already turned off.
            noAdsButton.interactable = !GameManager.Instance.IsAdsDisabled;
            UpdateProductItemsList(ProductType.Pack);
        }

        public void BackButtonClick()
        {
            GUIController.Instance.ShowLastScreen();
        }

        public void PacksOnClick()
        {
            UpdateProductItemsList(ProductType.Pack);
        }

        public void EquipmentOnClick()
        {
            UpdateProductItemsList(ProductType.Item);
        }

        public void RespawnOnClick()
        {
            UpdateProductItemsList(ProductType.Respawn);
        }

        public void NoAdsOnClick()
        {
            UpdateProductItemsList(ProductType.NoAds);
        }

        private void UpdateProductItemsList(ProductType productType)
        {
            foreach (GUIShopItem item in currentShopItemList)
            {
                Destroy(item.gameObject);
            }
            currentShopItemList.Clear();
            // Products keep their order from the config, and entries of other types are skipped.
            foreach (PurchaseInfo purchase in purchaseConfig.purchases)
            {
                if (purchase.type != productType)
                {
                    continue;
                }
                GameObject productButton = Instantiate(guiProductButtonPrefab);
                productButton.transform.SetParent(productItemsContainer, false);
                GUIShopItem shopItem = productButton.GetComponent<GUIShopItem>();
                if (shopItem != null)
                {
                    // UpdateProductInfo is passed in so that choosing a button refreshes the info
                    // panels.
                    shopItem.Init(purchase.productIcon, purchase, toggleGroup, UpdateProductInfo);
                    currentShopItemList.Add(shopItem);
                }
            }
            StartCoroutine(SelectFirstItem());
        }

        private IEnumerator SelectFirstItem()
        {
            // Waits one frame so the selection happens after the rebuilt buttons have gone through
            // the current frame.
            yield return null;
            Toggle toggle = currentShopItemList.First().GetComponent<Toggle>();
            GUIShopItem shopItem = currentShopItemList.First().GetComponent<GUIShopItem>();
            // Turning a toggle on inside the ToggleGroup switches the others in the group off.
            toggle.isOn = true;
            UpdateProductInfo(shopItem.Info);
        }

        private void UpdateProductInfo(PurchaseInfo productInfo)
        {
            // All three panels are updated for every product, whatever its type.
            packInfo.UpdateInfo(productInfo);
            itemInfo.UpdateInfo(productInfo);
            descrInfo.UpdateInfo(productInfo);
        }

        private void OnBuyClick(PurchaseInfo info)
        {
            Debug.Log("OnBuyClick with product: " + info.productTitle);
            ShopManager.Instance.BuyProductID(info.productId, delegate (bool result)
            {
                // The shop closes only on a successful purchase; a failed one leaves it open.
                if (result)
                {
                    BackButtonClick();
                }
            });
        }
    }
}
