/*
 * Canvas raycast filter that logs each queried point and returns false, so the graphic it is
 * attached to is never hit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.VSRATE {
    public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {
        public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera) {
            print("screenPoint = " + screenPoint);
            return false;
        }
    }
}
