// Stand-in for the Realistic Car Controller asset (RCC_CarControllerV3): a plain driving model with the
// values the game reads and writes. While the driver has control and the engine runs, it reads the input
// as RCC does on a desktop build (Vertical: forward is gas, backward is brake; Horizontal steers). The
// speed (km/h) rises with gas by the engine torque, falls with the brake by the brake torque and on its
// own without gas, up to maxspeed; the car turns by the steering while it moves and goes forward by its
// speed, which is the body's velocity as in RCC (read from it, then set on it); a kinematic body (the
// game paused) stays put. The engine is running at first:
// PlayerCarControl.Start toggles it off, StartEngine on.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    const float TorqueToAcceleration = 0.01f; // km/h per second for each unit of torque
    const float Coasting = 5f;                // km/h per second lost without gas
    const float TurnRate = 45f;               // degrees per second at full steering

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

    void Update()
    {
        bool driven = canControl && engineRunning;
        float vertical = driven ? Input.GetAxis("Vertical") : 0f;
        gasInput = Mathf.Clamp01(vertical);
        brakeInput = Mathf.Clamp01(-vertical);
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null && body.isKinematic) return;
        if (body != null) speed = body.velocity.magnitude * 3.6f;

        float change = (gasInput * engineTorque - brakeInput * brakeTorque) * TorqueToAcceleration - (gasInput > 0f ? 0f : Coasting);
        speed = Mathf.Clamp(speed + change * Time.deltaTime, 0f, maxspeed);
        if (body != null) body.velocity = transform.forward * (speed / 3.6f);
        if (speed <= 0f) return;
        if (driven) transform.Rotate(Vector3.up, Input.GetAxis("Horizontal") * TurnRate * Time.deltaTime);
        transform.position += transform.forward * (speed / 3.6f * Time.deltaTime);
    }
}
