/*
 * Orbits a camera around a target from touch input. Init reads the starting yaw and pitch from a
 * player transform and creates a hidden marker as the player's child. Each LateUpdate, a
 * one-finger drag (read through CnInputManager axes) changes yaw and pitch, and a two-finger pinch
 * changes the distance. The camera is then placed behind the target along that rotation and raised
 * by heightKoef. When both axes stay near zero, a 5-second timer raises isSetPositionNow.
 */
using UnityEngine;

public class RCC_CameraOrbit : MonoBehaviour
{
    [HideInInspector]
	public Transform target;//The target Transform the camera will look at.
    public float distance = 10.0f;//The distance in the x-z plane to the target.
    public float xSpeed = 250.0f;//The speed at which the camera will rotate about the y axis.
    public float ySpeed = 120.0f;//The speed at which the camera will rotate about the x axis.
    public float yMinLimit = -5f;//Minimum value of x axis
    public float yMaxLimit = 80f;//Maxiomum value of x axis.

    private float x;

    private float y;

    private Transform transform;

    private Transform playerTransform;

    private Vector3 angles;

    [HideInInspector]
    public float heightKoef = 2;

    [HideInInspector]
    public float minDist = 10;
    [HideInInspector]
    public float maxDist = 50;

    private bool isFirstTap = true;
    private bool isCanSetPosition = true;
    private bool isSetPositionNow = true;

    private Transform startPosition;

    [HideInInspector]
    public float k = 1;

    private Quaternion rotation;
    private Vector3 position;

    private float xAxis, yAxis;

    Touch touchZero;
    Touch touchOne;
    Vector2 touchZeroPrevPos;
    Vector2 touchOnePrevPos;
    float prevTouchDeltaMag;
    float touchDeltaMag;
    float deltaMagnitudeDiff;

    int xK, yK;

    /// <summary>
    /// Seeds yaw (x) and pitch (y) from the player's Euler angles, so the orbit starts matching the
    /// player's facing.
    /// </summary>
    public void Init(Transform currentTransform)
    {
        transform = GetComponent<Transform>();
        playerTransform = currentTransform;
        angles = playerTransform.rotation.eulerAngles;
        x = angles.y;
        y = angles.x;

        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;

        CreateStartPositionObject();
    }

    private void CreateStartPositionObject()
    {
        // The sphere is only a pose holder: its renderer and collider are disabled, so it neither
        // draws nor collides.
        startPosition = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
        startPosition.GetComponent<MeshRenderer>().enabled = false;
        startPosition.GetComponent<Collider>().enabled = false;

        startPosition.SetParent(playerTransform);
        startPosition.name = "CamStartPosition";
    }

    private void SaveStartPosition()
    {
        // Copies the main camera's current pose into the marker.
        startPosition.position = Camera.main.transform.position;
        startPosition.rotation = Camera.main.transform.rotation;
    }

    void LateUpdate()
    {
        if (target)
        {


            rotation = GetComponent<Transform>().rotation; ;
            position = GetComponent<Transform>().position; ;

            if (Input.GetMouseButton(0))
            {
                // The first frame of a press is skipped, so the axis jump at touch-down does not
                // rotate the camera; the flag is set again once both axes fall back near zero.
                if (isFirstTap)
                {
                    isFirstTap = false;
                }
                else if (Input.touchCount < 2)
                {
                    xAxis = Mathf.Clamp(CnControls.CnInputManager.GetAxis("HorizontalTouch"), -1, 1);
                    yAxis = Mathf.Clamp(CnControls.CnInputManager.GetAxis("VerticalTouch"), -1, 1);

                    // Example: xAxis 0.5 with xSpeed 250 adds 2.5 degrees of yaw this frame.
                    x += xAxis * xSpeed * 0.02f;
                    y -= yAxis * ySpeed * 0.02f;

                    y = ClampAngle(y, yMinLimit, yMaxLimit);
                }

                else if (Input.touchCount == 2)
                {
                    touchZero = Input.GetTouch(0);
                    touchOne = Input.GetTouch(1);

                    // Last frame's finger positions are rebuilt by subtracting each touch's
                    // per-frame delta.
                    touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Positive when the fingers move closer, which zooms out: a gap shrinking from
                    // 300 to 280 pixels adds 10 to distance.
                    deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    distance += deltaMagnitudeDiff * 0.5f;
                }
            }

            // Applied every frame, even without input, so distance stays within minDist..maxDist.
            distance = Mathf.Clamp(distance, minDist, maxDist);

            // A 0.1 deadzone counts as idle; isCanSetPosition arms the timer once per idle
            // stretch, and any movement clears isSetPositionNow and re-arms it.
            if (Mathf.Abs(CnControls.CnInputManager.GetAxis("HorizontalTouch")) <= 0.1f && Mathf.Abs(CnControls.CnInputManager.GetAxis("VerticalTouch")) <= 0.1f)
            {
                isFirstTap = true;
                if (isCanSetPosition)
                {
                    isCanSetPosition = false;
                    Invoke("StartSetPosition", 5);
                }
            }
            else
            {
                isSetPositionNow = false;
                isCanSetPosition = true;
            }

            rotation = Quaternion.Euler(y, x, 0);
            // Example: identity rotation, distance 10 and heightKoef 2 put the camera at target +
            // (0, 2, -10).
            position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position + Vector3.up * heightKoef;
            GetComponent<Transform>().rotation = rotation;
            GetComponent<Transform>().position = position;
        }
    }

    private void StartSetPosition()
    {
        isSetPositionNow = true;
    }

    private void SetPosition()
    {
        // Eases rotation toward the marker at rate deltaTime * k, then writes yaw and pitch back
        // so the next LateUpdate continues from the eased orientation.
        if (isSetPositionNow)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, startPosition.rotation, Time.deltaTime * k);
            x = transform.rotation.eulerAngles.y;
            y = transform.rotation.eulerAngles.x;
        }
    }

    static float ClampAngle(float angle, float min, float max)
    {
        // Wraps by one turn only outside ±360 and then clamps, so 370 becomes 10 before clamping.
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
