using System.Collections.Generic;
using UnityEngine;
using System;

namespace OffroadSurvival
{
	/// <summary>
	/// Character equipment. Manage virtual inventory for modifier equip.
	/// </summary>
	[RequireComponent(typeof(ItemContainer))]
	public class PlayerEquipment : MonoBehaviour, IContainerListener
	{
		[SerializeField]
		private ParametersSystem paramSystem;
		[SerializeField]
		private BuffContainer buffContainer;
		[SerializeField]
		private EquipmentSkinList equipmentSkinList;
		[SerializeField]
		private EquipmentSocket[] sockets;

		private ItemContainer virtualItemContainer;		
		private List<IEquipmentListener> equipmentListeners = new List<IEquipmentListener>();

		public EquipmentSocket[] Sockets
		{
			get { return sockets; }
		}

		/// <summary>
		/// Container that use as player own equipment storage.
		/// </summary>
		public ItemContainer VirtualEquipmentContainer
		{
			get { return virtualItemContainer; }
		}

		void Awake()
		{
			virtualItemContainer = GetComponent<ItemContainer>();
		}

		/// <summary>
		/// Find equipment for equipmentType ex. EquipmentType.Weapon.
		/// </summary>
		/// <returns>The item - equip, null - not found.</returns>
		/// <param name="type">Equipment type.</param>
		public EquipmentItem FoundItem(EquipmentType type)
		{
			// Only the first socket with a matching type is used.
			int socketIndex = Array.FindIndex<EquipmentSocket>(sockets, (socket) => {
				return socket.equipmentType == type;
			});
			if (socketIndex != -1)
			{
				return sockets[socketIndex].CurrentItem;
			}

			return null;
		}

		/// <summary>
		/// Apply modifiers from item to this character parameters.
		/// </summary>
		/// <param name="item">Item with modifiers.</param>
		public void Apply(ConsumedItem item)
		{
			foreach (ParamModifier modifier in item.ChangedParams)
			{
                Parameter param = paramSystem.FindParam(modifier.paramType);
                if (param != null)
                {
                    param.Current += modifier.paramValue;
                }
			}
		}

		/// <summary>
		/// Equip item to character. 
		/// If item was existed in bag, it will be replaced.
		/// Item will be applied modifier on character.
		/// </summary>
		/// <param name="item">Item to equip.</param>
		/// <param name="bag">Player bag. If null, that mean equip from player bag (used in this case initial items loading).</param>
		public void Equip(EquipmentItem item, ItemContainer bag)
		{
			// take off item if complete this type already exist
			EquipmentItem existedItem = FoundItem(item.EquipmentType);
			// The old item goes back to the bag only when a bag is given. When loading with a null
			// bag, the socket's current item is still stripped further below, but it stays in the
			// virtual container.
			if (existedItem != null && bag != null)
			{
				TakeOff(existedItem, bag);
			}

			if (bag != null)
			{
				// The item moves from the bag into the virtual container before the socket is
				// filled.
				virtualItemContainer.ReplaceItemFromContainer(item, bag, 1);
			}
                        
            int socketIndex = Array.FindIndex<EquipmentSocket>(sockets, (socket) => {
                return socket.equipmentType == item.EquipmentType;
            });
            if(socketIndex == -1)
            {
                Debug.LogError("Equipment " + item.EquipmentType + " not found on player!");
                return;
            }

            if(sockets[socketIndex].CurrentItem != null)
            {
                takeOffForSocket(sockets[socketIndex].CurrentItem, ref sockets[socketIndex]);
            }

            // The socket item is set before the modifiers and the model are applied. Modifiers are
            // skipped for a broken item, but the model is still shown.
            sockets[socketIndex].CurrentItem = item;
			ApplyModifiers(item);
			ApplyEquipmentToSocket(item, ref sockets[socketIndex]);

			// listeners
			if (equipmentListeners.Count > 0)
			{
				equipmentListeners.ForEach((listener) =>
				{
					listener.OnEquipItem(item);
				});
			}
		}

		/// <summary>
		/// Tries to take off item (equization remove item from personage).
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="bag">Player bag.</param>
		public void TakeOff(EquipmentItem item, ItemContainer bag)
		{
            // find item
            int socketIndex = Array.FindIndex<EquipmentSocket>(sockets, (socket) => {
                return socket.CurrentItem == item;
            });
            if (socketIndex != -1)
            {
                takeOffForSocket(item, ref sockets[socketIndex]);
                // The item leaves the socket first and then goes back from the virtual container
                // into the bag.
                bag.ReplaceItemFromContainer(item, virtualItemContainer, 1);

                // listeners
                if (equipmentListeners.Count > 0)
                {
                    equipmentListeners.ForEach((listener) =>
                    {
                        listener.OnTakeoffItem(item);
                    });
                }
            }
		}

		/// <summary>
		/// Apply equipment to character parameters. Item will be applied modifier on character.
		/// </summary>
		/// <param name="item">Item to equip.</param>
		private void ApplyModifiers(EquipmentItem item)
		{
            // A broken item gives no stats or warmth. RemoveModifiers still runs for it on
            // take-off.
            if(item.Durability < 0.0001f)
            {
                return;
            }

            foreach (ParamModifier modifier in item.ChangedParams)
			{
                Parameter param = paramSystem.FindParam(modifier.paramType);
                // Every modifier type must exist in paramSystem, because FindParam returning null
                // would throw here. Apply for consumed items checks for null instead.
                param.AddModifier(modifier, item);
            }
            
            BuffWeather weatherBuff = buffContainer.FoundBuff<BuffWeather>();
            if (weatherBuff != null)
            {
                weatherBuff.TemperatureInterval.AddModifier(item.WarmFactor, ParamModifierType.Absolute, item);
            }
		}

		/// <summary>
		/// Remove modifier of item on character parameters. Item with modifiers will be removed from player.
		/// </summary>
		/// <param name="item">Item with modifiers.</param>
		private void RemoveModifiers(EquipmentItem item)
		{
			foreach(ParamModifier modifier in item.ChangedParams)
			{
                Parameter param = paramSystem.FindParam(modifier.paramType);
                param.RemoveModifier(modifier.paramLevel, item);
			}

            BuffWeather weatherBuff = buffContainer.FoundBuff<BuffWeather>();
            if (weatherBuff != null)
            {
                weatherBuff.TemperatureInterval.RemoveModifier(item);
            }
		}

        #region inventory callbacks
        /// <summary>
        /// When the virtual container drops an item, any socket still holding that item is cleared
        /// so that its modifiers and model do not stay applied.
        /// </summary>
        public void OnItemRemove(Item item)
        {
            for(int socketIndex = 0; socketIndex < sockets.Length; socketIndex++)
            {
                if(sockets[socketIndex].CurrentItem == item)
                {
                    takeOffForSocket(sockets[socketIndex].CurrentItem, ref sockets[socketIndex]);
                }
            }
        }

        /// <summary>
        /// Call when inventory add item.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="count">Count of added items.</param>
        public void OnItemAdded(Item item, int count)
        {
           
        }

        /// <summary>
        /// Call when stop lock and manipulation after use inventory.
        /// </summary>
        public void OnFinishInteraction()
        {
            
        }

        private void takeOffForSocket(EquipmentItem item, ref EquipmentSocket socket)
        {
            RemoveModifiers(item);

            RemoveEquipementFromSocket(item, ref socket);

            socket.CurrentItem = null;
        }

        #endregion

        #region item resolve

        private void ApplyEquipmentToSocket(EquipmentItem item, ref EquipmentSocket socket)
        {
            // apply model on socket
            if (item.Model != null)
            {
                item.Model.transform.SetParent(socket.helperForModel, false);
                item.Model.SetActive(true);
            }

            // apply material
            if (item.OverridedMaterial != null && socket.rendererMesh != null)
            {
                Material[] materials = socket.rendererMesh.materials;
                // overrideMaterialIndex must be within the renderer's material array. The array is
                // copied and then assigned back, because changing the returned copy in place would
                // have no effect.
                materials[socket.overrideMaterialIndex] = item.OverridedMaterial;
                socket.rendererMesh.materials = materials;
            }

            // check skinned
            if (item.IsSkinned && equipmentSkinList != null)
            {
                equipmentSkinList.EquipItem(item.EquipmentName);
            }

            // subscribe changing durability
            item.SetChangeDurabilityEvent(OnChangeDurability);

            // skip from bag's gui
            item.IsInvisibleForInventory = true;
        }

        private void RemoveEquipementFromSocket(EquipmentItem item, ref EquipmentSocket socket)
        {
            // return model to item
            if (item.Model != null)
            {
                // The model is moved back under the item's own object and hidden.
                item.Model.transform.SetParent(item.gameObject.transform, false);
                item.Model.SetActive(false);
            }

            // apply material
            if (item.OverridedMaterial != null && socket.rendererMesh != null)
            {
                Material[] materials = socket.rendererMesh.materials;
                materials[socket.overrideMaterialIndex] = socket.originalMaterial;
                socket.rendererMesh.materials = materials;
            }

            // check skinned
            if (item.IsSkinned && equipmentSkinList != null)
            {
                equipmentSkinList.TakeOffItem(item.EquipmentName);
            }

            // unsubscribe changing durability
            item.ClearChangeDurabilityEvent();

            // listeners
            if (equipmentListeners.Count > 0)
            {
                // This event also fires for a plain take-off, and TakeOff raises OnTakeoffItem a
                // second time, so listeners can be called twice.
                equipmentListeners.ForEach((listener) =>
                {
                    listener.OnTakeoffItem(item);
                });
            }

            // skip from bag's gui
            item.IsInvisibleForInventory = false;
        }

        /// <summary>
        /// Apply damage to equipment (wear). Equip will be lose durability.
        /// </summary>
        /// <param name="toWear">Apply wear to worn equipment.</param>
        /// <param name="toWeapon">Apply wear to weapon.</param>
        public void ApplyDamageToEquipment(bool toWear, bool toWeapon)
        {
			foreach(EquipmentSocket socket in sockets)
            {
                if(socket.CurrentItem == null)
                {
                    continue;
                }

                if(toWear && socket.equipmentType != EquipmentType.Weapon)
                {
                    socket.CurrentItem.ApplyWear();
                }
                else if(toWeapon && socket.equipmentType == EquipmentType.Weapon)
                {
                    socket.CurrentItem.ApplyWear();
                }
            }
        }

        #endregion

        #region events

        private void OnChangeDurability(EquipmentItem item, float newDurability)
        {
            if (newDurability < 0.0001f)
            {
                // When durability reaches zero, only the stats are removed. The item stays in its
                // socket and keeps its model.
                RemoveModifiers(item);

                if (equipmentListeners.Count > 0)
                {
                    equipmentListeners.ForEach((listener) =>
                    {
                        listener.OnBrokenItem(item);
                    });
                }
            }

            // change listener
            if (equipmentListeners.Count > 0)
            {
                equipmentListeners.ForEach((listener) =>
                {
                    listener.OnChangeDurability(item, newDurability);
                });
            }
        }

		public void AddEquipmentListener(IEquipmentListener equipmentListener)
		{
			if(!equipmentListeners.Contains(equipmentListener))
			{
				equipmentListeners.Add(equipmentListener);
			}
		}

		public void RemoveEquipmentListener(IEquipmentListener equipmentListener)
		{
			equipmentListeners.Remove(equipmentListener);
		}

		#endregion

		#region data

		public void Load(EquipmentData data)
		{
			if(data.sockets == null)
			{
				return;
			}
			
			// The container is filled first, and then every saved socket name is equipped with a
			// null bag so that nothing moves between containers. Items with the same Name can all
			// match a single saved socket.
			virtualItemContainer.Load(data.equipmentsData);

			foreach(EquipmentSocketData socketData in data.sockets)
			{
				foreach(InventorySocket itemSocket in virtualItemContainer.GetSockets())
				{
					if(itemSocket.CurrentItem != null && itemSocket.CurrentItem.Name == socketData.itemName)
					{
						Equip(itemSocket.CurrentItem as EquipmentItem, null);
					}
				}
			}
		}
		#endregion
	}
}
