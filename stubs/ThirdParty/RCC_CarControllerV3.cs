// Stand-in for the Realistic Car Controller asset (RCC_CarControllerV3): the values the game reads and writes,
// no driving simulation. The engine is running at first: PlayerCarControl.Start toggles it off, StartEngine on.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl;
    public bool engineRunning = true;
    public float gasInput;
    public float brakeInput;
    public float engineTorque;
    public float brakeTorque;
    public float maxspeed;
    public float speed;

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
    }
}
