using UnityEngine;

/// <summary>
/// Sits on the main camera beside RCC_CameraOrbit: turned on, the orbit camera follows the car;
/// ChangeMode steps through the orbit distances.
/// </summary>
[RequireComponent(typeof(RCC_CameraOrbit))]
public class CameraManager : MonoBehaviour
{
    [SerializeField]
    private float[] modeDistances = { 10f, 20f };

    private RCC_CameraOrbit orbit;
    private int mode;

    private void Awake()
    {
        orbit = GetComponent<RCC_CameraOrbit>();
    }

    public void TurnOn(Transform target)
    {
        orbit.Init(target);
        orbit.distance = modeDistances[mode];
        orbit.target = target;
    }

    public void TurnOff()
    {
        orbit.target = null;
    }

    public void ChangeMode()
    {
        mode = (mode + 1) % modeDistances.Length;
        orbit.distance = modeDistances[mode];
    }
}
