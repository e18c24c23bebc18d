// Stand-in for Unity's navigation (UnityEngine.AI): NavMesh, NavMeshHit, NavMeshAgent, NavMeshObstacle.
// All ground is walkable: an agent walks in a straight line to its destination; no mesh is baked.

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
    }

    public enum NavMeshObstacleShape
    {
        Capsule = 0,
        Box = 1,
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Every point is on the mesh, so the nearest one is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour, ITicked
    {
        Vector3 mDestination, mVelocity;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

        // Setting it makes a path that lasts until the agent arrives.
        public Vector3 destination
        {
            get { return mDestination; }
            set { mDestination = value; hasPath = true; }
        }

        public Vector3 pathEndPosition { get { return mDestination; } }
        public Vector3 nextPosition { get { return transform.position; } }

        // Zero while the agent is disabled.
        public Vector3 velocity
        {
            get { return enabled ? mVelocity : Vector3.zero; }
            set { mVelocity = value; }
        }

        // One step toward the destination at speed; the object turns to face its walk on the ground plane.
        void ITicked.Tick(float deltaTime)
        {
            mVelocity = Vector3.zero;
            if (!hasPath || isStopped) return;
            Vector3 to = mDestination - transform.position;
            float distance = to.magnitude, step = speed * deltaTime;
            if (distance <= step)
            {
                transform.position = mDestination;
                hasPath = false;
                return;
            }
            Vector3 dir = to * (1f / distance);
            mVelocity = dir * speed;
            transform.position += dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (flat.sqrMagnitude > 1e-6f) transform.forward = flat;
        }
    }

    // Holds its settings; nothing is carved.
    public sealed class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public float radius { get; set; } = 0.5f;
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
        public float carvingMoveThreshold { get; set; } = 0.1f;
        public float carvingTimeToStationary { get; set; } = 0.5f;
    }
}
