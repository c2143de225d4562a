/*
 * Marker for a spawn point: Level reads only its transform's position and rotation.
 */
using UnityEngine;

namespace OffroadSurvival {
    public class SpawnZone : MonoBehaviour {
    }
}
