/*
 * Shows the detail panel for Pack products and hides itself for other types. It lists each item in
 * the pack as a small icon and count in two rows. As in the item panel, the started flag lets
 * UpdateInfo come before or after Start while drawing the product only once Start has run. Buy
 * clicks go to the callback given to SetOnBuyEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using VALRABEX.Localization;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIShopPackInfo : MonoBehaviour
    {
        [SerializeField]
        Text title;
        [SerializeField]
        Text price;
        [SerializeField]
        Image productImage;
        [SerializeField]
        Transform firstRowContainer;
        [SerializeField]
        Transform secondRowContainer;
        [SerializeField]
        GameObject simpleItemPackPrefab;

        Action<OffroadSurvival.Config.PurchaseInfo> onBuyClick;
        OffroadSurvival.Config.PurchaseInfo currentInfo;
        private bool started = false;
        List<GUIShopSimpleItem> simpleItems = new List<GUIShopSimpleItem>();

        void Start()
        {
            InstantUpdateInfo();
            started = true;
        }

        public void UpdateInfo(OffroadSurvival.Config.PurchaseInfo info)
        {
            if (info.type != OffroadSurvival.Config.ProductType.Pack)
            {
                currentInfo = null;
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            currentInfo = info;
            if(started)
                InstantUpdateInfo();
        }

        void InstantUpdateInfo()
        {
            if (currentInfo == null)
                return;

            title.text = LocalizationService.Instance.GetTextByKey(currentInfo.productTitle);
            productImage.sprite = currentInfo.productIcon;
            price.text = ShopManager.Instance.GetPurchasePrice(currentInfo.productId);

            // Destroys the icons of the previous pack before new ones are created, so switching
            // packs does not add to them.
            foreach (var item in simpleItems)
            {
                Destroy(item.gameObject);
            }

            simpleItems.Clear();

            foreach (var itemPrefabInfo in currentInfo.itemsInfo)
            {
                GameObject simpleItemObj = Instantiate(simpleItemPackPrefab);
                // The first three tracked icons go in the first row and the rest in the second,
                // e.g. with 5 items, indexes 0 to 2 go in the first row and 3 to 4 in the second;
                // the row is chosen from simpleItems.Count, so only icons already added are
                // counted.
                simpleItemObj.transform.SetParent(simpleItems.Count < 3 ? firstRowContainer : secondRowContainer, false);
                var simpleItem = simpleItemObj.GetComponent<GUIShopSimpleItem>();

                if (simpleItem == null)
                    continue;

                // Each entry's prefab must have an Item component, which provides the icon; the
                // count comes from the pack entry.
                Item item = itemPrefabInfo.itemPrefab.GetComponent<Item>();
                simpleItem.Init(item.Icon, itemPrefabInfo.count);
                simpleItems.Add(simpleItem);
            }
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
