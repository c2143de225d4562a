/*
 * Holds a public EquipmentType value on a UI object for other code to read.
 */
using UnityEngine;

namespace OffroadSurvival {
		public class GUIEquipmentSocket : MonoBehaviour {
        		public EquipmentType equipmentType;
		}
}
