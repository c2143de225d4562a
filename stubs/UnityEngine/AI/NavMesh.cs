// Stand-in for Unity: NavMesh and NavMeshAgent. There is no navigation mesh: every point is on it, and
// an agent walks in a straight line to its destination at its speed, one step per frame. A path asked
// for is found in the navigation update of the next frame (after the scripts' Update); till then it is
// pending and the agent keeps its old path.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        Vector3 m_Position;

        public Vector3 position { get { return m_Position; } set { m_Position = value; } }
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        bool moveTransform = true;
        Vector3 simulated, destination, requested;
        int requestedFrame;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending { get; private set; }
        public Vector3 pathEndPosition { get { return hasPath ? destination : nextPosition; } }

        /// <summary>While false the agent moves only its own position; turning it back on puts the transform there.</summary>
        public bool updatePosition
        {
            get { return moveTransform; }
            set
            {
                if (moveTransform == value) return;
                moveTransform = value;
                if (value) transform.position = simulated; else simulated = transform.position;
            }
        }

        public Vector3 nextPosition
        {
            get { return moveTransform ? transform.position : simulated; }
            set { simulated = value; if (moveTransform) transform.position = value; }
        }

        public bool SetDestination(Vector3 target)
        {
            requested = target;
            requestedFrame = EngineLoop.frameCount;
            pathPending = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            pathPending = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            ResetPath();
            simulated = newPosition;
            transform.position = newPosition;
            return true;
        }

        void Update()
        {
            if (!hasPath) return;
            Vector3 from = nextPosition;
            Vector3 to = Vector3.MoveTowards(from, destination, m_Speed * Time.deltaTime);
            nextPosition = to;
            Vector3 step = to - from;
            step.y = 0f;
            if (updateRotation && step.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(step);
            if (to == destination) { hasPath = false; velocity = Vector3.zero; }
            else velocity = (to - from) / Time.deltaTime;
        }

        void LateUpdate()
        {
            if (!pathPending || requestedFrame == EngineLoop.frameCount) return;
            pathPending = false;
            destination = requested;
            hasPath = true;
        }
    }
}
