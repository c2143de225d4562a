/*
 * Manages a set of InventorySocket children as one container, moving counts of items in and out
 * while keeping item objects parented under their sockets. Adding looks for a stackable socket
 * first, then the first empty one, and clones item objects as new sockets are filled. Removal
 * walks the sockets in order and destroys the objects of emptied stacks. Registered listeners hear
 * of added items, emptied sockets and the end of an interaction. Load rebuilds the contents from
 * saved data after clearing them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
	public class ItemContainer : MonoBehaviour
	{
		#region Private data

		[SerializeField]
		private ItemContainerType type;
		[SerializeField]
		private bool receiveItemsDisabled;
		[SerializeField]
		private GameObject mainControlObject;

		private InventorySocket[] sockets;

		private List<IContainerListener> containerListeners = new List<IContainerListener>();

		#endregion

		#region Public data

		public ItemContainerType ContainerType
		{
			get { return type; }
		}

		public bool ReceiveItemsDisabled
		{
			get { return receiveItemsDisabled; }
		}

		public GameObject MainControlObject
		{
			get { return mainControlObject; }
		}

		#endregion

		#region mono beahv

		private void Awake()
		{
			// Collected once in Awake, so sockets added to the hierarchy later are not used.
			sockets = GetComponentsInChildren<InventorySocket>();
		}

		#endregion

		#region Private

		private int foundSocketIndexForItem(Item item)
		{
			int freeSocket = -1;
			for (int i = 0; i < sockets.Length; i++)
			{
				// Stacking only happens onto a matching consumable that is not full, and such a
				// socket wins even if an empty one comes earlier. Otherwise the first empty socket
				// is returned, or -1 if there is neither.
				if (sockets[i].CurrentItem != null && sockets[i].CurrentItem.Compare(item) && !sockets[i].IsFull && sockets[i].CurrentItem.ItemClass == ItemClass.Consumed)
				{
					return i;
				}
				else if (sockets[i].CurrentItem == null && freeSocket == -1)
				{
					freeSocket = i;
				}
			}
			return freeSocket;
		}

		#endregion

		#region Public

		public bool CheckForAdd(Item item)
		{
			int foundedSocket = foundSocketIndexForItem(item);
			return !(foundedSocket == -1);
		}

		public int GetItemsCount(Item item)
		{
			int needItemsCount = 0;
			foreach (InventorySocket socket in sockets)
			{
				if (socket.CurrentItem != null && socket.CurrentItem.Compare(item))
				{
					needItemsCount += socket.Count;
				}
			}
			return needItemsCount;
		}

		public int AddDefaultItem(string itemName, int count)
		{
			// The found item is only a template: with isCustomItem false, AddItem never moves it
			// into a socket and clones it for each empty socket it fills.
			Item item = DataManager.Instance.FoundItemByNameWithCast(itemName);
			return AddItem(item, count, false);
		}

		public int AddCustomItem(Item item, int count)
		{
			return AddItem(item, count, true);
		}

		private int AddItem(Item item, int count, bool isCustomItem)
		{
			int successAdded = 0;
			bool isItemAddedToContainer = false;
			bool isNeedDestroy = true;
			// Each pass fills one socket. The loop ends when everything fits or no socket can take
			// more, and any remainder is then not added. For example, 150 of a consumable into
			// empty sockets puts 99 in the first and 51 into a clone in the second.
			while (true)
			{				
				int foundedSocket = foundSocketIndexForItem(item);
				if (foundedSocket == -1)
				{
					break;
				}
				if (sockets[foundedSocket].CurrentItem == null)
				{
					// A custom item object is moved into the first empty socket itself. Every
					// later empty socket, and every one for default items, gets a fresh clone,
					// which then becomes the item that is put and reported.
					if (isItemAddedToContainer || !isCustomItem)
					{
						GameObject newItem = Instantiate(item.gameObject);
						newItem.transform.SetParent(sockets[foundedSocket].transform, false);
						item = newItem.GetComponent<Item>();
					}
					else
					{
						item.transform.SetParent(sockets[foundedSocket].transform, false);
						isItemAddedToContainer = true;
					}
					// Once any empty socket has been filled, the item object lives in the
					// container and must not be destroyed below.
					isNeedDestroy = false;
				}

				int putedCount = sockets[foundedSocket].Put(item, count);
				successAdded += putedCount;
				count -= putedCount;
				if (count <= 0)
				{
					break;
				}
			}
			if (successAdded > 0 && containerListeners.Count > 0)
			{
				// Listeners are called on a copy of the list, so one may unregister itself during
				// the call.
				System.Array.ForEach(containerListeners.ToArray(), (listener) => {
					listener.OnItemAdded(item, successAdded);
				});
			}
			if (isCustomItem)
			{
				// A custom item that only topped up existing stacks, or added nothing, is
				// destroyed.
				if (isNeedDestroy || successAdded == 0)
				{
					Destroy(item.gameObject);
				}
			}
			return successAdded;
		}

		public InventorySocket[] GetSockets()
		{
			return sockets;
		}

		public int RemoveDefaultItem(string itemName, int count)
		{
			Item item = DataManager.Instance.FoundItemByNameWithCast(itemName);
			Item firstItem;
			return RemoveItem(item, count, false, out firstItem);
		}

		public int RemoveCustomItem(Item item, int count)
		{
			Item firstItem;
			return RemoveItem(item, count, false, out firstItem);
		}

		private int RemoveItem(Item item, int count, bool saveFirstItem, out Item firstRemovedItem)
		{
			firstRemovedItem = null;
			int totalRemoved = 0;
			for (int i = 0; i < sockets.Length; i++)
			{
				// Matching sockets are drained in order until the requested count is met; each one
				// that is emptied reports its item to the listeners.
				if (item.Compare(sockets[i].CurrentItem))
				{
					Item removedItem;
					int socketRemovedItems = sockets[i].Remove(count, out removedItem);
					if (removedItem != null && containerListeners.Count > 0)
					{
						containerListeners.ForEach((listener) => {
							listener.OnItemRemove(removedItem);
						});
					}

					if (removedItem != null)
					{
						// With saveFirstItem set, the first emptied item object is kept for the
						// caller and any others are destroyed; without it, all emptied objects are
						// destroyed.
						if (saveFirstItem && firstRemovedItem == null)
						{
							firstRemovedItem = removedItem;
						}
						else
						{
							Destroy(removedItem.gameObject);
						}
					}


					totalRemoved += socketRemovedItems;
					count -= socketRemovedItems;
					if (count <= 0)
					{
						break;
					}
				}
			}
			return totalRemoved;
		}

		public int ReplaceItemFromContainer(Item item, ItemContainer sourceContainer, int count)
		{
			if (count == 0)
			{
				return 0;
			}

			Item removeItemLink = null;
			// The source keeps the first emptied item object, so it can be moved here as it is,
			// with its loaded state.
			int removedCount = sourceContainer.RemoveItem(item, count, true, out removeItemLink);
			if (removeItemLink != null)
			{
				return AddItem(removeItemLink, removedCount, true);
			}
			else
			{
				// No source socket was emptied, so only part of a stack was taken; a clone of the
				// passed item represents the moved count.
				GameObject newItem = Instantiate(item.gameObject);
				item = newItem.GetComponent<Item>();
				return AddItem(item, removedCount, true);
			}
		}

		public int RemoveItemBySocket(int socketIndex, int count, bool fullDestroy = false)
		{
			// An index at or past the end returns 0. The emptied item is destroyed only when
			// fullDestroy is set; otherwise the object is left to the caller.
			if (socketIndex < sockets.Length)
			{
				Item removedItem;
				int removedCount = sockets[socketIndex].Remove(count, out removedItem);
				if (removedItem != null && containerListeners.Count > 0)
				{
					containerListeners.ForEach((listener) => {
						listener.OnItemRemove(removedItem);
					});
				}
				if (removedItem != null && fullDestroy)
				{
					Destroy(removedItem.gameObject);
				}
				return removedCount;
			}
			return 0;
		}

		public bool IsEmpty()
		{
			foreach (InventorySocket socket in sockets)
			{
				if (socket.CurrentItem != null)
				{
					return false;
				}
			}
			return true;
		}

		public void ClearContainer()
		{
			foreach (InventorySocket socket in sockets)
			{
				if (socket.CurrentItem != null)
				{
					// Objects are destroyed directly, and listeners are not told.
					Destroy(socket.CurrentItem.gameObject);
					socket.RemoveAll();
				}
			}
		}

		#region Listeners

		public void AddContainerListener(IContainerListener containerListener)
		{
			if (!containerListeners.Contains(containerListener))
			{
				containerListeners.Add(containerListener);
			}
		}

		public void RemoveContainerListener(IContainerListener containerListener)
		{
			containerListeners.Remove(containerListener);
		}

		public void OnFinishInteraction()
		{
			if (containerListeners.Count > 0)
			{
				// From a copy, as when adding: the car panel removes itself when told.
				System.Array.ForEach(containerListeners.ToArray(), (listener) => {
					listener.OnFinishInteraction();
				});
			}
		}

		#endregion

		public void Load(InventoryItemsData itemsData)
		{
			// Existing contents are destroyed first, so loading replaces them rather than merging.
			ClearContainer();
			if (itemsData.sockets == null)
			{
				return;
			}
			foreach(ContainerSocketData socket in itemsData.sockets)
			{				
				// The saved item type is the item's Name, which picks the prefab to instantiate.
				// Its own saved values are applied before it is added as a custom item, so the
				// loaded object itself goes into a socket when one is filled.
				GameObject newItemPref = DataManager.Instance.FoundItemByName(socket.item.itemType);

				GameObject newItem = Instantiate(newItemPref);
            	newItem.transform.localPosition = Vector3.zero;
            	Item item = newItem.GetComponent<Item>();
            	item.LoadItemData(socket.item);
            	AddItem(item, socket.count, true);
			}
		}

		#endregion
	}
}
