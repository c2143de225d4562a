/*
 * Keeps the player's bag and equipment saved as they change. It registers as a listener on both in
 * Awake and unregisters in OnDestroy. Each add, remove, equip, take-off or durability change
 * pushes the current state to DataManager, except while LoadInventory is rebuilding both from
 * saved data. It also opens the inventory screen with itself as GUI listener and handles that
 * screen's consume and destroy clicks.
 */
using UnityEngine;

namespace OffroadSurvival
{
	/// <summary>
	/// Character inventory.
	/// </summary>
	[RequireComponent(typeof(ItemContainer))]
	public class PlayerInventory : MonoBehaviour, IContainerListener, IEquipmentListener, IPlayerInventoryScreen, IGuiListener
	{
		[SerializeField]
		private PlayerEquipment equipment;
		private ItemContainer playerContainer;
		/// <summary>
		/// True only inside LoadInventory, so the callbacks fired during loading do not write a
		/// half-loaded state back to storage.
		/// </summary>
		private bool isLoading;

		public ItemContainer Bag
		{
			get { return playerContainer; }
		}

		public PlayerEquipment Equipment
		{
			get { return equipment; }
		}

		void Awake()
		{
			playerContainer = GetComponent<ItemContainer>();
			playerContainer.AddContainerListener(this);
			// equipment is a serialized reference and is dereferenced here in Awake, so it has to
			// be assigned in the inspector.
			equipment.AddEquipmentListener(this);
		}

		void Start()
		{
			 
		}

		void OnDestroy()
		{
			playerContainer.RemoveContainerListener(this);
			equipment.RemoveEquipmentListener(this);
		}

		#region gui
		public void OpenInventory(ParametersSystem playerParams)
		{
			PlayerInventoryScreen screen = GUIController.Instance.FoundScreen<PlayerInventoryScreen>();
			screen.SetGuiListener(this);
			
			screen.Init(Bag, Equipment, playerParams);

			GUIController.Instance.PushScreen(screen, true);
		}
		#endregion

		#region ipenings/ closings callbacks

		/// <summary>
		/// Call when inventory remove item.
		/// </summary>
		/// <param name="item">Item.</param>
		public void OnItemRemove(Item item)
		{
			if (!isLoading)
			{
				DataManager.Instance.UpdatePlayerInventory(playerContainer);
			}
		}

		/// <summary>
		/// Call when inventory add item.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="count">Count of added items.</param>
		public void OnItemAdded(Item item, int count)
		{
			if (!isLoading)
			{
				DataManager.Instance.UpdatePlayerInventory(playerContainer);
			}
		}

		/// <summary>
		/// Call when stop lock and manipulation after use inventory.
		/// </summary>
		public void OnFinishInteraction()
		{
			
		}
		#endregion

		#region equipment callbacks
		public void OnBrokenItem(EquipmentItem item)
        {
            
        }

        public void OnEquipItem(EquipmentItem item)
        {
			if (!isLoading)
			{
				DataManager.Instance.UpdatePlayerEquipment(equipment);
			}
        }

        public void OnTakeoffItem(EquipmentItem item)
        {
			if (!isLoading)
			{
				DataManager.Instance.UpdatePlayerEquipment(equipment);
			}
		}

        public void OnChangeDurability(EquipmentItem item, float newValue)
        {
			if (!isLoading)
			{
				DataManager.Instance.UpdateEquipmentDurability(item, newValue);
			}
		}
		#endregion

		#region data
		public void LoadInventory(PlayerData data)
		{
			isLoading = true;
			playerContainer.Load(data.inventoryItems);

			// The bag loads before the equipment, and equipping during equipment.Load raises
			// callbacks that isLoading still suppresses.
			equipment.Load(data.equipment);

			isLoading = false;
		}
		#endregion

		#region complete
		public void OnConsumeItemButtonClick(Item item, int socketIndex)
		{
			// The class check guards the cast. A consumable applies its modifiers and then one
			// unit leaves the bag, which raises OnItemRemove and a save.
			if (item != null && item.ItemClass == ItemClass.Consumed)
			{
				Equipment.Apply(item as ConsumedItem);
				Bag.RemoveCustomItem(item, 1);
			}
		}

		public void OnDestroyItem(Item item, int socketIndex)
		{
			if(item != null)
			{
				// Destroying removes one unit without applying anything; the removal callback then
				// saves the bag.
				Bag.RemoveCustomItem(item, 1);
			}
		}
		#endregion
	}
}
