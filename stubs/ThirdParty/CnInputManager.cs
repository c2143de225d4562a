// Stand-in for the CN Controls asset (on-screen joysticks): the joystick axes are the stand-in Input's axes.
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        public static float GetAxis(string axisName)
        {
            return Input.GetAxis(axisName);
        }
    }
}
