/*
 * Shows which equipment slots hold a broken item. Four cell images, for cap, bodywear, weapon and
 * footwear, are switched on or off per slot, and the whole icon is hidden while nothing is broken.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace OffroadSurvival {
	
	internal class BrokenIconCell {
		public Image cellImage;
		public bool broken;
	}

	public class GUIBrokenItemIcon : MonoBehaviour {

		[SerializeField] private Image headCell;
		[SerializeField] private Image bodyCell;
		[SerializeField] private Image weaponCell;
		[SerializeField] private Image bootCell;

		/// <summary>
		/// Filled on the first SetItemState call. An empty dictionary is taken to mean Init has not
		/// run yet.
		/// </summary>
		private Dictionary<EquipmentType, BrokenIconCell> equipmentCells = new Dictionary<EquipmentType, BrokenIconCell>();
	
		public void SetItemState(EquipmentItem item, bool broken) {
			if (equipmentCells.Count == 0) {
				Init();
			}
			BrokenIconCell eqCell;
			// Equipment types that have no cell are ignored, but the display is still refreshed.
			if (equipmentCells.TryGetValue(item.EquipmentType, out eqCell)) {
				eqCell.broken = broken;
			} 
			UpdateStates();
		}

		private void Init() {
			equipmentCells.Add(EquipmentType.Cap, new BrokenIconCell() { cellImage = headCell, broken = false } );
			equipmentCells.Add(EquipmentType.Bodywear, new BrokenIconCell() { cellImage = bodyCell, broken = false } );
			equipmentCells.Add(EquipmentType.Weapon, new BrokenIconCell() { cellImage = weaponCell, broken = false } );
			equipmentCells.Add(EquipmentType.Footwear, new BrokenIconCell() { cellImage = bootCell, broken = false } );
		}

		private void UpdateStates() {
			bool hasBroken = false;
			foreach (var cell in equipmentCells) {
				cell.Value.cellImage.gameObject.SetActive(cell.Value.broken);
				if (cell.Value.broken) {
					hasBroken = true;
				}
			}
			// The icon object itself stays active only while at least one cell is broken.
			gameObject.SetActive(hasBroken);
		}
	}
}
