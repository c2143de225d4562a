using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace OffroadSurvival 
{
    /// <summary>
    /// Survives scene loads and receives the store callbacks.
    /// </summary>
    public class ShopManager : Singleton<ShopManager>, IStoreListener 
    {
        private PurchaseConfig purchaseConfig;

        private void Awake()
        {
            Debug.Log("ShopManager awake");
            DontDestroyOnLoad(this.gameObject);
        }

        private void Start()
        {
            Debug.Log("ShopManager start!");

            // The store references are static, so initialization happens once per process even if
            // this object is recreated.
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
        }

        /// <summary>
        /// Must run before Start, because InitializePurchasing and FindPurchase read
        /// purchaseConfig.
        /// </summary>
        public void Init(PurchaseConfig purchaseConfig)
        {
            this.purchaseConfig = purchaseConfig;
        }

        private static IStoreController          m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider        m_StoreExtensionProvider;   // The store-specific Purchasing subsystems.

        public void InitializePurchasing() 
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach(PurchaseInfo info in purchaseConfig.purchases)
            {
                // Only NoAds is non-consumable; every other type can be bought again. Each id is
                // registered for GooglePlay under the same name.
                builder.AddProduct(info.productId, info.type == Config.ProductType.NoAds ? UnityEngine.Purchasing.ProductType.NonConsumable : UnityEngine.Purchasing.ProductType.Consumable, new IDs
                {
                    { info.productId, "GooglePlay" },
                });
            }
            // Asynchronous; the result arrives in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        public bool IsInitialized()
        {
            // A fake shop counts as initialized without a store connection, and purchases are
            // granted locally.
            if (Singleton<GameManager>.Instance.IsFakeShop)
            {
                return true;
            }
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        public void BuyProductID(string productId, System.Action<bool> onPurchaseCompleted) 
        {
            if (Singleton<GameManager>.Instance.IsFakeShop)
            {
                // An unknown id gives null; the coroutine then only logs an error and the callback
                // is not called.
                var purchase = FindPurchase(productId);
                this.onPurchaseCompleted = onPurchaseCompleted;
                StartCoroutine(OnBuyPurchase(purchase));
                return;
            }
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // Only one callback is held. Starting another purchase before this one finishes
                // replaces it.
                this.onPurchaseCompleted = onPurchaseCompleted;

                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //  
        // --- IStoreListener
        //

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The grant runs a frame later, but Complete is returned now, so the store treats the
            // purchase as finished before items are added.
            var purchase = FindPurchase(e.purchasedProduct.definition.id);
            StartCoroutine(OnBuyPurchase(purchase));

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        private System.Action<bool> onPurchaseCompleted;

        private System.Collections.IEnumerator OnBuyPurchase(PurchaseInfo info)
        {
            // Defers the grant by one frame.
            yield return null;
            if (info != null)
            {
                switch (info.type)
                {
                    case Config.ProductType.Pack:
                        BuyPack(info);
                        break;
                    case Config.ProductType.Item:
                        BuyItem(info);
                        break;
                    case Config.ProductType.Respawn:
                        BuyRespawn(info);
                        break;
                    case Config.ProductType.NoAds:
                        BuyNoAds(info);
                        break;
                    default:
                        // The exception ends the coroutine, so the callback is not called.
                        throw new System.ArgumentOutOfRangeException();
                }

                if (onPurchaseCompleted != null)
                {
                    onPurchaseCompleted(true);
                }
                // Cleared so that a callback fires at most once.
                onPurchaseCompleted = null;
            }
            else
            {
                Debug.LogError("Purchased unknown product!");
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            if (onPurchaseCompleted != null)
            {
                onPurchaseCompleted(false);
            }
            // Cleared so that a later success does not reuse this callback.
            onPurchaseCompleted = null;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            foreach (var p in m_StoreController.products.all)
            {
                Debug.Log($"Product: {p.definition.id}; Avaliable: {p.availableToPurchase}");
            }
        }

        public string GetPurchasePrice(string id)
        {
            if (IsInitialized())
            {
                if (Singleton<GameManager>.Instance.IsFakeShop)
                {
                    // IsInitialized is true for the fake shop, so this fixed placeholder price is
                    // returned before the store is touched.
                    return "99.99 $";
                }
                var product = m_StoreController.products.WithID(id);
                if(product != null)
                {
                    return product.metadata.localizedPriceString;
                }
                else
                {
                    // An empty string means unknown id or store not ready; callers get no price
                    // rather than an error.
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        private PurchaseInfo FindPurchase(string id)
        {
            var index = System.Array.FindIndex(purchaseConfig.purchases, purchase => purchase.productId == id);
            // The first matching id wins; null if none match.
            return index == -1 ? null : purchaseConfig.purchases[index];
        }

        private void BuyPack(PurchaseInfo info)
        {
            // Both containers are fetched up front, so a current player and a current car must
            // both exist.
            ItemContainer playerBag = Singleton<LevelManager>.Instance.CurrentPlayer.Inventory.Bag;
            ItemContainer carCarrier = Singleton<LevelManager>.Instance.CurrentLevel.Garage.CurrentCar.Carrier;

            foreach (var itemInfo in info.itemsInfo)
            {
                if(itemInfo.count > 0)
                {
                    // The code treats the returned value as the number placed: with count 5 and 3
                    // placed in the bag, the remaining 2 go to the carrier.
                    int remainCount = GenerateNewItem(itemInfo.itemPrefab, itemInfo.count, playerBag);
                    if(remainCount < itemInfo.count)
                    {
                        int stillRemain = itemInfo.count - remainCount;
                        remainCount = GenerateNewItem(itemInfo.itemPrefab, stillRemain, carCarrier);
                        if(remainCount < stillRemain)
                        {
                            Debug.LogError("Invetory and carrier is full!");
                        }
                    }
                }
            }
        }

        private void BuyItem(PurchaseInfo info)
        {
            ItemContainer playerBag = Singleton<LevelManager>.Instance.CurrentPlayer.Inventory.Bag;
            ItemContainer carCarrier = Singleton<LevelManager>.Instance.CurrentLevel.Garage.CurrentCar.Carrier;
            // Only the first entry is used, with a quantity of one; its count is ignored.
            var itemPrefab = info.itemsInfo[0].itemPrefab;
            int remainCount = GenerateNewItem(itemPrefab, 1, playerBag);
            // Zero means nothing fit in the bag, so the carrier is tried.
            if(remainCount == 0)
            {
                remainCount = GenerateNewItem(itemPrefab, 1, carCarrier);
                if(remainCount == 0)
                {
                    Debug.LogError("Invetory and carrier is full!");
                }
            }

        }

        private void BuyRespawn(PurchaseInfo info)
        {
            // Respawn takes its amount from the count of the first entry.
            Singleton<DataManager>.Instance.AddRespawnTablet(info.itemsInfo[0].count);
        }

        private void BuyNoAds(PurchaseInfo info)
        {
            Singleton<GameManager>.Instance.AdsDisable();
        }

        private int GenerateNewItem(GameObject itemPrefab, int count, ItemContainer container)
        {
            // The prefab must carry an Item component; only its name is passed on.
            var item = itemPrefab.GetComponent<Item>();
            var remain = container.AddDefaultItem(item.Name, count);
            return remain;
        }
    }
}
