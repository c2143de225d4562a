using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A ScriptableObject, so the buff list lives in an asset as data.
    /// </summary>
    public class BuffsConfig : ScriptableObject
    {
        public BuffDataProvider[] buffs;
    }
}
