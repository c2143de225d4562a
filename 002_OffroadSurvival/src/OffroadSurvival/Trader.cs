/*
 * At Start the trader registers itself with its trade zone and generates its stock through the
 * child LootGenerator. Awake must find that generator before Start uses it, and Items reads the
 * generator's LootContainer.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class Trader : MonoBehaviour
    {
        [SerializeField] private TradeZone tradeZone = default;
        [SerializeField] private GameObject npcLabelPrefab = default;
        [SerializeField] private Transform npcLabelTransform = default;

        public Transform headTransform;
        public float costCoefficient = 1;

        private GameObject npcHeadLabel;
        private LootGenerator generator;

        public ItemContainer Items => generator.LootContainer;

        private void Awake()
        {
            generator = GetComponentInChildren<LootGenerator>();
        }

        private void Start()
        {
            tradeZone.InitInteraction(this);

            generator.GenerateLoot();
        }
    }
}
