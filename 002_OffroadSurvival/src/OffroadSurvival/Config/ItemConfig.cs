using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Serializable, so Unity stores it inline in the asset that holds it.
    /// </summary>
    [System.Serializable]
    public class ItemConfig
    {
        public GameObject itemPrefab;
        public float chanceOfGenerate;
    }
}
