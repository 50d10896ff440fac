// Stand-in for Unity's navigation (UnityEngine.AI.NavMeshAgent, NavMeshObstacle): an enabled, unstopped agent
// with a destination moves its transform straight towards it at its speed and turns to face where it goes.
namespace UnityEngine.AI
{
    public enum NavMeshObstacleShape
    {
        Capsule,
        Box
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public float angularSpeed = 120;
        public float height = 2;
        public float radius = 0.5f;
        [System.NonSerialized] public bool isStopped;
        [System.NonSerialized] public Vector3 velocity;
        [System.NonSerialized] Vector3 target;
        [System.NonSerialized] bool hasPath;

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Move(float deltaTime)
        {
            if (!hasPath || isStopped || speed <= 0 || deltaTime <= 0)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 way = target - transform.position;
            float distance = way.magnitude;
            float stepLength = speed * deltaTime;
            if (distance <= stepLength)
            {
                transform.position = target;
                velocity = Vector3.zero;
                return;
            }
            Vector3 direction = way / distance;
            velocity = direction * speed;
            transform.position += velocity * deltaTime;
            Vector3 flat = new Vector3(direction.x, 0, direction.z);
            if (flat.magnitude > 1E-04f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * deltaTime);
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape;
        public float height = 1;
        public float radius = 0.5f;
        public Vector3 center;
    }
}
