/*
 * Moves the player's CharacterController from input that other code pushes in. UpdateMoveInputs
 * and UpdateRotateInputs only store targets. Update then turns the player each frame, eases speed
 * toward the target, adds a fixed downward step and moves, and sends the transform to DataManager
 * when there is horizontal motion. A delayed ground check sets a falling flag that holds speed at
 * zero until the player is grounded again. WalkEvent is raised per footstep: it raycasts for the
 * ground material and plays alternating left and right step sounds through PlayerSounds.
 */
using System.Collections;
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerMoveControl : MonoBehaviour
    {
        private const float GRAVITY = 6f; 
        private const float RUN_SPEED = 6f; 
        /// <summary>
        /// Negative, so backward input gives a negative target speed. At full input, walking back
        /// is a third of RUN_SPEED.
        /// </summary>
        private const float WALKBACK_SPEED = -2f; 

        [SerializeField] private float complexMoveSpeed;
        [SerializeField] private float rotateSpeed;
        private CharacterController charControl; 
        private PlayerSounds sounds;
        private bool isStay = false;
        private float targetSpeed;
        private float currentSpeed;
        /// <summary>
        /// Signed turn input from UpdateRotateInputs. Multiplied by rotateSpeed, it gives degrees
        /// per second.
        /// </summary>
        private float rotateFactor = 0f;
        private bool isFalling = false;
        /// <summary>
        /// Flips on every WalkEvent so that steps alternate between the left and right clips.
        /// </summary>
        private bool leftWalkFood = true;
        private TopInGameScreen guiScreen;
        private LandscapeSurface currentSurface;
        [SerializeField] private float detectCurrentSurfacePeriod = 0.5f;
        public float CurrentSpeed => currentSpeed;
        public float ComplexMoveSpeed => complexMoveSpeed;

        private void Awake()
        {
            charControl = GetComponent<CharacterController>();
            sounds = GetComponent<PlayerSounds>();
        }

        private void Start()
        {
            targetSpeed = 0f;
            currentSpeed = 0f;
            // Reports the spawn position once, because Update reports only after horizontal
            // movement.
            DataManager.Instance.UpdatePlayerPosition(transform); 
        }

        private void Update()
        {
            var rotateOn = rotateFactor * rotateSpeed * Time.deltaTime;
            transform.Rotate(transform.up, rotateOn); 

            // Exponential easing. With deltaTime 0.02 the factor is 0.14, so each frame closes 14%
            // of the gap between current and target speed.
            currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * 7.0f);

            if (isFalling)
            {
                // Falling overrides input, so the player drops straight down.
                currentSpeed = 0;
            }

            var moveOn = transform.forward * currentSpeed * Time.deltaTime;
            // Gravity is a constant 6 units per second downward, not an accelerating fall. It
            // still applies when standing.
            moveOn.y -= GRAVITY * Time.deltaTime;

            if (charControl != null)
            {
                charControl.Move(moveOn);

                // Pure downward steps do not update the stored position; only x or z movement
                // does.
                if (moveOn.x != 0 || moveOn.z != 0)
                {
                    DataManager.Instance.UpdatePlayerPosition(transform);
                }
            }

            if (charControl != null && !charControl.isGrounded)
            {
                StartCoroutine(DefferGround());
            }
        }

        private IEnumerator DefferGround()
        {
            // The 0.2 s grace period keeps brief losses of ground contact from counting as a fall.
            yield return new WaitForSeconds(0.2f);

            if (!charControl.isGrounded)
            {
                isFalling = true;
            }

            // Polls every 0.2 s until the controller is grounded again, then clears the flag and
            // ends the coroutine.
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                if (charControl.isGrounded)
                {
                    isFalling = false;
                    break;
                }
            }
        }

        private IEnumerator DetectCurrentSurface()
        {
            while (true)
            {
                yield return new WaitForSeconds(detectCurrentSurfacePeriod);

                UpdateCurrentSurface();
            }
        }

        private void UpdateCurrentSurface()
        {
            RaycastHit hit = new RaycastHit();
            // Casts one unit down from half a unit above the pivot, so it finds ground only within
            // half a unit below the pivot.
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, -Vector3.up, out hit, 1.0f))
            {
                var col = hit.transform.GetComponent<Collider>();
                // Unity adds " (Instance)" to instantiated material names. Any other name falls to
                // Wood, and a miss keeps the previous surface.
                switch (col.material.name)
                {
                    case "RCCIcePhysics (Instance)":
                        currentSurface = LandscapeSurface.Ice;
                        break;
                    case "RCCSnowPhysics (Instance)":
                        currentSurface = LandscapeSurface.Snow;
                        break;
                    default:
                        currentSurface = LandscapeSurface.Wood;
                        break;
                }    
            }

        }

        public void Init(Transform spawnTransform)
        {
            gameObject.transform.position = spawnTransform.position;
            gameObject.transform.rotation = spawnTransform.rotation;
        }

        public void UpdateMoveInputs(float moveDirect)
        {
             // Example with complexMoveSpeed 1: input 0.5 targets 3, input -0.5 targets -1.
             if (moveDirect > 0.0001f)
             {
                 targetSpeed = RUN_SPEED * complexMoveSpeed * moveDirect;
             }
             else if (moveDirect < -0.00001f)
             {
                 targetSpeed = WALKBACK_SPEED * complexMoveSpeed * -moveDirect;
             } 
             else
             {
                 targetSpeed = 0;
             }

             // The stay state wins over any input and forces a stop.
             if (isStay)
             {
                 targetSpeed = 0;
             }
        }

        public void UpdateRotateInputs(float rotateFactor)
        {
            this.rotateFactor = rotateFactor;
        }

        public void SetStayState(bool isStay)
        {
            this.isStay = isStay;
        }

        /// <summary>
        /// Turns off collisions, the controller and this component together, so Update stops moving
        /// the player until EnableControl reverses all three.
        /// </summary>
        public void DisableControl()
        {
            Debug.Log("Disable control");
            charControl.detectCollisions = false;
            charControl.enabled = false;
            this.enabled = false;
        }

        public void EnableControl()
        {
            Debug.Log("Enable control");
            charControl.detectCollisions = true;
            charControl.enabled = true;
            this.enabled = true;
        }

        public void WalkEvent()
        {
            // Refreshes the surface right before the sound, so each step matches the ground
            // currently under the player.
            UpdateCurrentSurface();
            sounds.PlayWalkSound(leftWalkFood, currentSurface);
            leftWalkFood = !leftWalkFood;
        }
    }
}
