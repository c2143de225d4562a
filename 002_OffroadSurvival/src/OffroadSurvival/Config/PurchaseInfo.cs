using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// One store product. Title and description are localization keys.
    /// </summary>
    [System.Serializable]
    public class PurchaseInfo
    {
        [System.Serializable]
        public struct ItemInfo
        {
            public GameObject itemPrefab;
            public int count;
        }

        public string productId;
        public ProductType type;
        public string productTitle;
        public string productDescription;
        public Sprite productIcon;
        public ItemInfo[] itemsInfo;
    }
}
