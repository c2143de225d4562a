/*
 * A popup for trading one item against canned tuna, which is used as payment. Init supplies both
 * inventories and the buy price factor. InitSellOperation or InitBuyOperation then opens the popup
 * and stores the accept callback. One frame later it rebuilds the two item columns, works out the
 * price in cans, and enables OK only when both sides hold enough. ButtonOk passes the item, the
 * possibly enlarged count and the price to the callback, then closes; the popup itself moves no
 * items.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using OffroadSurvival.Config;
using UnityEngine.UI;

namespace OffroadSurvival {

	public class GUIBarterPopup : MonoBehaviour {
	
		[SerializeField] private GameObject tradeObjectPrefab;
		[SerializeField] private Transform playerContainer;
		[SerializeField] private Transform traderContainer;
		[SerializeField] private Button buttonOk;

		/// <summary>
		/// The payment item, looked up by name in Start. Every price in this popup is a count of
		/// it.
		/// </summary>
		private Item cannedTuneItem;

		private List<GUIInventorySocket> playerItems = new List<GUIInventorySocket>();
		private List<GUIInventorySocket> traderItems = new List<GUIInventorySocket>();
		/// <summary>
		/// Callback for the current operation, called by ButtonOk with item, count and price. Each
		/// Init...Operation call replaces it.
		/// </summary>
		private Action<Item, int, int> onAccept;
		private Item processItem;
		private int processCount;
		/// <summary>
		/// Price in cans for the current operation. IsMoneyExist also reads it.
		/// </summary>
		private int cost;
		private ItemContainer playerInventory;
		private ItemContainer traderInventory;
		/// <summary>
		/// Extra price factor that applies only to buying; selling uses the item's own cost.
		/// </summary>
		private float buyCoefficient;

		private void Start()
		{
			GameObject item = DataManager.Instance.FoundItemByName("Consumed.CannedTuna");
			cannedTuneItem = item.GetComponent<Item>();
		}

		/// <summary>
		/// Must run before either operation, since they and IsMoneyExist read both inventories.
		/// </summary>
		public void Init(ItemContainer playerInventory, ItemContainer traderInventory, float buyCoefficient)
		{
			this.playerInventory = playerInventory;
			this.traderInventory = traderInventory;
			this.buyCoefficient = buyCoefficient;
		}

		public void InitSellOperation(Item sellItem, int count, Action<Item, int, int> onSeltItem)
		{
			gameObject.SetActive(true);
			this.onAccept = onSeltItem;
			StartCoroutine(initSellOperation(sellItem, count));
		}

		public void InitBuyOperation(Item sellItem, int count, Action<Item, int, int> onBuyItem)
		{
			gameObject.SetActive(true);
			this.onAccept = onBuyItem;
			StartCoroutine(initBuyOperation(sellItem, count));
		}

		private IEnumerator initSellOperation(Item sellItem, int count)
		{
			// Resuming a frame later means Start has run and cannedTuneItem is set, even when the
			// popup was only just activated.
			yield return null;

			// Sockets from the previous operation are destroyed so the columns show only this
			// trade.
			ClearItems();
			float fracCostValue = sellItem.ItemCost * count * sellItem.CostMultiplier;
			// A price below one can would round up and be overpaid, so the count is multiplied by
			// the smallest factor that gives a near whole price. For example 0.25 per batch gives
			// 4 times the count and cost 1. A price a float error above a whole one counts as whole.
			if (fracCostValue < 0.99f)
			{
                int nearCount = GetNearCount(fracCostValue);
                count *= nearCount;
                cost = Mathf.CeilToInt(fracCostValue * nearCount - 0.00001f);
			} else {
			    // A whole-price case with a fraction is rounded up, so a price of 1.2 cans costs
			    // 2.
			    this.cost = Mathf.CeilToInt(sellItem.ItemCost * count * sellItem.CostMultiplier - 0.00001f);
			}

			GameObject sellObj = Instantiate<GameObject>(tradeObjectPrefab);
			sellObj.transform.SetParent(playerContainer, false);
			GUIInventorySocket newSellItem = sellObj.GetComponent<GUIInventorySocket>();
			newSellItem.Init(-1, sellItem.Icon, count, sellItem, null, null);
			playerItems.Add(newSellItem);

			// When the price is zero, no payment socket is shown.
			if (cost > 0)
			{
				GameObject buyObj = Instantiate<GameObject>(tradeObjectPrefab);
				buyObj.transform.SetParent(traderContainer, false);
				GUIInventorySocket newBuyItem = buyObj.GetComponent<GUIInventorySocket>();
				newBuyItem.Init(-1, cannedTuneItem.Icon, cost, cannedTuneItem, null, null);
				traderItems.Add(newBuyItem);
			}

			this.processItem = sellItem;
			this.processCount = count;
			int selfItemsCount = playerInventory.GetItemsCount(sellItem);
			// The sale is possible only when the player holds the full count, which may have been
			// enlarged.
			buttonOk.interactable = selfItemsCount >= count;
		}

		private IEnumerator initBuyOperation(Item buyItem, int count)
		{
			yield return null;

			ClearItems();
			// Uses the same price rule as selling, scaled by buyCoefficient. For example, cost 2,
			// count 3, multiplier 1 and coefficient 1.5 give 9 cans.
			float fracCostValue = buyItem.ItemCost * count * buyItem.CostMultiplier * buyCoefficient;
			if (fracCostValue < 0.99f)
			{
                int nearCount = GetNearCount(fracCostValue);
                count *= nearCount;
                cost = Mathf.CeilToInt(fracCostValue * nearCount - 0.00001f);
			}
			else
			{
				this.cost = Mathf.CeilToInt(buyItem.ItemCost * count * buyItem.CostMultiplier * buyCoefficient - 0.00001f);
			}

			GameObject buyObj = Instantiate<GameObject>(tradeObjectPrefab);
			buyObj.transform.SetParent(traderContainer, false);
			GUIInventorySocket newBuyItem = buyObj.GetComponent<GUIInventorySocket>();
			newBuyItem.Init(-1, buyItem.Icon, count, buyItem, null, null);
			traderItems.Add(newBuyItem);

			if (cost > 0)
			{
				GameObject sellObj = Instantiate<GameObject>(tradeObjectPrefab);
				sellObj.transform.SetParent(playerContainer, false);
				GUIInventorySocket newSellItem = sellObj.GetComponent<GUIInventorySocket>();
				newSellItem.Init(-1, cannedTuneItem.Icon, cost, cannedTuneItem, null, null);
				traderItems.Add(newSellItem);
			}

			this.processItem = buyItem;
			this.processCount = count;
            int selfItemsCount = traderInventory.GetItemsCount(buyItem);
            // Buying needs enough cans in the player's inventory and enough stock in the trader's
            // inventory.
            buttonOk.interactable = IsMoneyExist && (selfItemsCount >= count);
		}

        /// <summary>
        /// Returns the smallest multiplier from 1 to 99 that brings the price within 0.00001 of a
        /// whole number, or 100 if none does. For example, 0.4 returns 5, giving a price of 2.
        /// </summary>
        private int GetNearCount(float fracCost) {
            for (int c = 1; c < 100; c++) {
				double dbValue = fracCost * c;
                double delta = dbValue - Math.Round(dbValue);
                if (Math.Abs(delta) < 0.00001) {
                    return c;
                }
			}
            return 100;
        }

		private void ClearItems()
		{
			foreach (var item in playerItems)
			{
				Destroy(item.gameObject);
			}
			playerItems.Clear();

			foreach (var item in traderItems)
			{
				Destroy(item.gameObject);
			}
			traderItems.Clear();
		}

		private bool IsMoneyExist
		{
			get {
				// Compares the player's cans with the price of the current operation, so the
				// result only means something after cost is set.
				int count = playerInventory.GetItemsCount(this.cannedTuneItem);
				return count >= this.cost;
			} 
		}

		public void ButtonOk()
		{
			if (onAccept != null)
			{
				onAccept(processItem, processCount, cost);
			}
			gameObject.SetActive(false);
		}

		public void ButtonCancel()
		{
			gameObject.SetActive(false);
		}

	}
}
