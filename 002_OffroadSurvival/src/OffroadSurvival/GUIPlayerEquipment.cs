/*
 * Connects the player's equipment slots to GUI inventory sockets and passes drops onto the panel
 * to a listener. SetPlayerEquipment maps each GUI socket by its equipmentType. It must run before
 * UpdateEquipment, which copies each slot's item into the matching GUI socket.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace OffroadSurvival
{
	public class GUIPlayerEquipment : MonoBehaviour, IDropHandler
	{
		[SerializeField]
		private GUIEquipmentSocket[] equipSockets;
		private IDropListener dropListener;
		private PlayerEquipment playerEquipment;
		private Dictionary<EquipmentType, GUIInventorySocket> equipmentItems = new Dictionary<EquipmentType, GUIInventorySocket>();

		public PlayerEquipment Equipment { get { return playerEquipment; } }


		private void Awake()
		{
		}

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}

		public void SetDropListener(IDropListener listener)
		{
			dropListener = listener;
		}

		public void ClearListener()
		{
			dropListener = null;
		}

		public void SetPlayerEquipment(PlayerEquipment playerEquipment)
		{
			this.playerEquipment = playerEquipment;
			equipmentItems.Clear();
			foreach (var socket in equipSockets)
			{
				// Dictionary.Add throws if two sockets in equipSockets share an equipmentType.
				equipmentItems.Add(socket.equipmentType, socket.gameObject.GetComponent<GUIInventorySocket>());
			}
		}

		/// <summary>
		/// Slots whose equipmentType has no GUI socket are skipped; an empty slot is shown with
		/// count 0 and no item.
		/// </summary>
		public void UpdateEquipment()
		{
			foreach (var socket in playerEquipment.Sockets)
			{
				GUIInventorySocket equipmentSocket;
				if (equipmentItems.TryGetValue(socket.equipmentType, out equipmentSocket))
				{
					if (socket.CurrentItem != null)
					{
						equipmentSocket.UpdateInfo(1, socket.CurrentItem);
					}
					else
					{
						equipmentSocket.UpdateInfo(0, null);
					}
				}
			}
		}

		public void OnDrop(PointerEventData eventData)
		{
			// With no listener set, the drop is ignored and the dragged item gets no OnFinishDrag
			// call.
			if (dropListener != null)
			{
				// The listener decides whether the drop succeeds; that result is then passed to
				// the dragged object's IDragItem so it can complete its drag.
				bool result = dropListener.OnDrop(eventData.pointerDrag, this.gameObject);
				IDragItem dragItem = eventData.pointerDrag.GetComponent<IDragItem>();
				if (dragItem != null)
				{
					dragItem.OnFinishDrag(result);
				}
			}
		}

	}
}
