using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A ScriptableObject holding the level configs in their inspector order.
    /// </summary>
    public class GlobalMapConfig : ScriptableObject
    {
        public LevelConfig[] levels;
    }
}
