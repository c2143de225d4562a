using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A ScriptableObject grouping random loot settings per category, plus single items.
    /// </summary>
    public class LootPresetConfig : ScriptableObject
    {
        public ItemListRandomInfo consumedInfo;
        public ItemListRandomInfo equipmentInfo;
        public ItemListRandomInfo carModInfo;
        public ItemRandomInfo[] randomItems;
    }
}
