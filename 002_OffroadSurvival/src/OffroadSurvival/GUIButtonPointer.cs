/*
 * Reports press and release on this UI element through the OnDown callback, passing true on
 * pointer down and false on pointer up. Nothing happens while no callback is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace OffroadSurvival {
	public class GUIButtonPointer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		
		private Action<bool> onDown;

		public Action<bool> OnDown {
			get { return onDown; } 
			set { onDown = value; }
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (onDown != null)
			{
				onDown(true);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (onDown != null) {
				onDown(false);
			}
		}
	}
}
