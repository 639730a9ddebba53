// Stand-in for Unity's navigation module (UnityEngine.AI): the flat ground at y = 0 is the whole navmesh and agents walk straight.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public float distance { get; internal set; }
        public bool hit { get; internal set; }
    }

    public static class NavMesh
    {
        /// <summary>The ground point under or over the source, if it lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float d = Mathf.Abs(sourcePosition.y);
            hit = d <= maxDistance
                ? new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z), distance = d, hit = true }
                : new NavMeshHit { position = Vector3.one * float.PositiveInfinity, distance = float.PositiveInfinity };
            return hit.hit;
        }
    }

    /// <summary>Walks straight over the ground towards its destination and stops within stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        const float TurnSpeed = 120f; // Unity's default angularSpeed, degrees per second
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public int avoidancePriority = 50;
        Vector3 target;
        bool hasPath;

        public bool isOnNavMesh => isActiveAndEnabled;

        /// <summary>Distance left on the ground plane; 0 with no path.</summary>
        public float remainingDistance => hasPath ? Flat(target - transform.position).magnitude : 0;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            this.target = target;
            return hasPath = true;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        internal override void EngineUpdate()
        {
            float left = remainingDistance;
            if (!hasPath || left <= stoppingDistance) return;
            var direction = Flat(target - transform.position) / left;
            transform.position += direction * Mathf.Min(speed * Time.deltaTime, left);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), TurnSpeed * Time.deltaTime);
        }

        // Unity drops the path when an agent is disabled.
        protected internal override void OnEngineDisable() => hasPath = false;
    }
}
