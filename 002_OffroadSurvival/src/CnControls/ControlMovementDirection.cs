/*
 * Bit flags, so Both is Horizontal | Vertical, which is 1 | 2 = 3.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CnControls {
    [System.Flags]
    public enum ControlMovementDirection {
        Horizontal = (1 << 0),
        Vertical = (1 << 1),
        Both = Horizontal | Vertical
    }
}
