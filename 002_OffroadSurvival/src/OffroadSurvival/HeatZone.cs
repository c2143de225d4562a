/*
 * Empty marker component that adds no behaviour to its object.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class HeatZone : MonoBehaviour {

    }
}
