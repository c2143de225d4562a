/*
 * Models one inventory slot that holds a single item object and a stack count capped at 99. Put
 * and Remove adjust the count and report how many items actually moved.
 */
using System;
using UnityEngine;

namespace OffroadSurvival
{
	public class InventorySocket : MonoBehaviour
	{
		#region Private data

		private const int MAX_ITEMS_STACK = 99;

		private Item currentItem;

		#endregion

		#region Public data

		[SerializeField]
		public int Count;

		public Item CurrentItem
		{
			get { return currentItem;}
		}

		public bool IsFull
		{
			get { return Count >= MAX_ITEMS_STACK; }
		}

		#endregion

		#region MonoBehaviour

		private void Awake()
		{
			// A socket prepared with a child item keeps its inspector Count; the count is reset
			// only when there is no child item.
			currentItem = GetComponentInChildren<Item>();
			if (currentItem == null)
			{
				Count = 0;
			}
		}

		#endregion

		#region Public

		public int Put(Item item, int count)
		{
			if (CurrentItem == null)
			{
				currentItem = item;
			}

			Count += count;
			if (Count > MAX_ITEMS_STACK)
			{
				// This is the excess over the cap: Count 95 plus 10 gives 105 and an excess of 6,
				// so Count becomes 99 and 4 is returned.
				int fitCount = Count - MAX_ITEMS_STACK;
				Count = MAX_ITEMS_STACK;
				return count - fitCount;
			}
			return count;
		}

		public int Remove(int count, out Item removedItem)
		{
			int totalRemoved = Math.Min(Count, count);
			Count -= totalRemoved;
			removedItem = null;
			// The item is handed back, and the slot cleared, only when the stack is emptied; a
			// partial removal returns null.
			if (Count == 0)
			{
				removedItem = currentItem;
				currentItem = null;
			}
			return totalRemoved;
		}

		public void RemoveAll()
		{
			Count = 0;
			currentItem = null;
		}

		#endregion
	}
}
