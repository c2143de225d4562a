using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A ScriptableObject that lists the purchases as asset data.
    /// </summary>
    public class PurchaseConfig : ScriptableObject
    {
        public PurchaseInfo[] purchases;
    }
}
