using UnityEngine;
using System.Collections;

namespace OffroadSurvival
{
    /// <summary>
    /// Drives a NavMeshAgent and can hand the body to the Rigidbody for knockbacks.
    /// </summary>
    public class EnemyMoveControl : MonoBehaviour {

        [SerializeField]
        private float runSpeed;

        [SerializeField]
        private float walkSpeed;

        private UnityEngine.AI.NavMeshAgent navAgent;
        private Rigidbody rigidBody;
        private EnemyAnimationControl animControl;

        private Vector3 targetPos;
        /// <summary>
        /// True within 1 unit of the path end last set up in Update, and not while a new path is
        /// still awaited. Before any path is found it compares against the origin.
        /// </summary>
        public bool IsPathCompleted {
            get {
                return !waitCalculatePath && (Vector3.Distance(targetPos, transform.position) < 1.0f);
            }
        }

        private bool waitCalculatePath;
        private bool isPhysicControl;

        // Use this for initialization
        void Awake() {
            navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
            animControl = GetComponent<EnemyAnimationControl>();
            rigidBody = GetComponent<Rigidbody>();
        }

        void Start() {
        }

        public void SetDestination(Vector3 target, bool widePathZone)
        {
            UnityEngine.AI.NavMeshHit hit;
            // Snaps the target onto the NavMesh within 10 units for a wide zone, else within 2.
            // Area mask 1 limits the search to the first area. Targets with no nearby NavMesh
            // point are ignored.
            bool hasPos =UnityEngine.AI.NavMesh.SamplePosition(target, out hit, (widePathZone == true) ? 10f : 2f, 1);
            if (hasPos) {
                navAgent.SetDestination(hit.position);
                waitCalculatePath = true;
            }
        }

        public void SetRunState()
        {
            navAgent.speed = runSpeed;
        }

        public void SetWalkSpeed()
        {
            navAgent.speed = walkSpeed;
        }

        public void Stop()
        {
            navAgent.ResetPath();
        }

        // Update is called once per frame
        public void Update() {
            animControl.SetMoveSpeed(navAgent.velocity.magnitude, false);
            // The path is calculated asynchronously, so the end point is read only once it is no
            // longer pending; till then hasPath and the end point may still be the old path's.
            if (waitCalculatePath && !navAgent.pathPending && navAgent.hasPath) {
                waitCalculatePath = false;
                targetPos = navAgent.pathEndPosition;
            }
        }

        public void RamBlow(Vector3 direction, float power, ForceMode forceMode) {
            SetPhysicControlState(true);
            // Flattened to horizontal, so rams never lift the enemy.
            direction.y = 0f;
            direction.Normalize();
            rigidBody.AddForce(direction * power, forceMode);
        }

        private IEnumerator AddForce(Vector3 direction, float power, ForceMode forceMode) {
            yield return null;
            rigidBody.AddForce(direction * power * 50f, forceMode);
        }

        public void SetPhysicControlState(bool physicState) {
            // Only real transitions act, so repeat calls with the same value do nothing.
            if (!isPhysicControl && physicState) {
                navAgent.updatePosition = false;
                navAgent.updateRotation = false;
                rigidBody.isKinematic = false;
                rigidBody.useGravity = true;
                isPhysicControl = true;
            }
            else if (isPhysicControl && !physicState) {
                // Syncs the agent to where physics left the body before it takes back position
                // updates, so it does not snap back.
                navAgent.nextPosition = rigidBody.position;
                navAgent.updatePosition = true;
                navAgent.updateRotation = true;
                rigidBody.isKinematic = true;
                rigidBody.useGravity = false;
                isPhysicControl = false;
            }
        }

        /// <summary>
        /// Used on death. Physics is turned off first while the agent is still enabled to accept
        /// nextPosition.
        /// </summary>
        public void DisableControl() {
            SetPhysicControlState(false);
            navAgent.enabled = false;
            this.enabled = false;
        }

        public void EnableControl() {
            navAgent.enabled = true;
            this.enabled = true;
        }
    }
}
