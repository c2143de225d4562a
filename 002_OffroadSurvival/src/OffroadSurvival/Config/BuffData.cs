using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// Base of the per-buff configs; a buff casts it to its own config type.
    /// </summary>
    public class BuffData : ScriptableObject
    {
        public BuffType type;
    }
}
