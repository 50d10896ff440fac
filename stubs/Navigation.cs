// Stand-in for Unity's navigation (UnityEngine.AI.NavMeshAgent, NavMeshObstacle), moving agents as a NavMesh
// baked from the scene would. The floor is a grid of half-metre cells, a cell blocked where a static collider
// (enabled, not a trigger, with no Rigidbody: the walls) stands between the floor and head height, widened by
// the agent's radius; doors and people do not block it. An enabled, unstopped agent with a destination walks
// the straightened breadth-first path from its cell to the destination's (the nearest free cell where that one
// is blocked), searched again when the destination's cell changes; with no path it stays where it is. It moves
// at its speed in the horizontal plane at the height it stands on, whatever the destination's height, turns to
// face where it goes, and steers around the enabled NavMeshObstacles of other objects, or waits while the way
// past them is shut.
using System.Collections.Generic;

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
        [System.NonSerialized] int targetCell = -1;
        [System.NonSerialized] readonly List<Vector3> corners = new List<Vector3>();

        static readonly float[] SteerAngles = { 0, 30, -30, 60, -60, 90, -90 };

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
            targetCell = -1;
            corners.Clear();
            velocity = Vector3.zero;
        }

        float Radius => radius * transform.lossyScale.x;

        internal void Move(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped || speed <= 0 || deltaTime <= 0)
            {
                return;
            }
            Vector3 position = transform.position;
            NavGrid grid = NavGrid.For(position.y, height * transform.lossyScale.y, Radius);
            if (grid.CellOf(target) != targetCell)
            {
                Search(grid, position);
            }
            while (corners.Count > 0 && Flat(corners[0] - position).magnitude < 0.01f)
            {
                corners.RemoveAt(0);
            }
            if (corners.Count == 0)
            {
                return;
            }
            Vector3 way = Flat(corners[0] - position);
            float distance = way.magnitude;
            float stepLength = Mathf.Min(speed * deltaTime, distance);
            Vector3 direction = way / distance;
            if (grid.Free(position) && !grid.Free(position + direction * stepLength))
            {
                // Pushed or steered off the path towards a wall: the way on is searched again from here.
                Search(grid, position);
                if (corners.Count == 0)
                {
                    return;
                }
                direction = Flat(corners[0] - position).normalized;
            }
            NavMeshObstacle.all.RemoveAll(obstacle => !obstacle.IsAlive);
            foreach (float angle in SteerAngles)
            {
                Vector3 turned = Quaternion.AngleAxis(angle, Vector3.up) * direction;
                Vector3 next = position + turned * stepLength;
                if ((angle == 0 || grid.Free(next)) && !Obstructed(position, next))
                {
                    transform.position = next;
                    velocity = turned * speed;
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(turned), angularSpeed * deltaTime);
                    return;
                }
            }
        }

        void Search(NavGrid grid, Vector3 position)
        {
            targetCell = grid.CellOf(target);
            corners.Clear();
            grid.Path(position, target, corners);
        }

        // Whether the step comes closer into another object's obstacle. The physics takes both as boxes, which
        // turned any way reach out up to √2 times their radius: so far the agent keeps off.
        bool Obstructed(Vector3 position, Vector3 next)
        {
            foreach (NavMeshObstacle obstacle in NavMeshObstacle.all)
            {
                if (obstacle.gameObject == gameObject || !obstacle.isActiveAndEnabled)
                {
                    continue;
                }
                Vector3 center = obstacle.transform.TransformPoint(obstacle.center);
                float reach = (obstacle.radius * obstacle.transform.lossyScale.x + Radius) * 1.42f;
                float after = Mathf.Max(Mathf.Abs(next.x - center.x), Mathf.Abs(next.z - center.z));
                float before = Mathf.Max(Mathf.Abs(position.x - center.x), Mathf.Abs(position.z - center.z));
                if (after < reach && after < before)
                {
                    return true;
                }
            }
            return false;
        }

        static Vector3 Flat(Vector3 vector) => new Vector3(vector.x, 0, vector.z);
    }

    public class NavMeshObstacle : Behaviour
    {
        internal static readonly List<NavMeshObstacle> all = new List<NavMeshObstacle>();

        public NavMeshObstacleShape shape;
        public float height = 1;
        public float radius = 0.5f;
        public Vector3 center;

        public NavMeshObstacle()
        {
            all.Add(this);
        }
    }

    // The floor at one height for agents of one size, built again at most once a frame.
    class NavGrid
    {
        const float Size = 0.5f;
        // What rises no higher than this above the floor is stepped over.
        const float Step = 0.3f;
        static NavGrid last;

        readonly int frame;
        readonly float floor;
        readonly float height;
        readonly float radius;
        readonly float minX;
        readonly float minZ;
        readonly int width;
        readonly int depth;
        readonly bool[] blocked;

        NavGrid(float floor, float height, float radius)
        {
            frame = Engine.frame;
            this.floor = floor;
            this.height = height;
            this.radius = radius;
            List<Bounds> walls = new List<Bounds>();
            Vector3 min = new Vector3(float.MaxValue, 0, float.MaxValue);
            Vector3 max = -min;
            foreach (Collider collider in Physics.Colliders(~0))
            {
                if (collider.isTrigger || collider.attachedRigidbody != null)
                {
                    continue;
                }
                Bounds bounds = collider.bounds;
                min = Vector3.Min(min, bounds.min);
                max = Vector3.Max(max, bounds.max);
                if (bounds.max.y > floor + Step && bounds.min.y < floor + height)
                {
                    walls.Add(bounds);
                }
            }
            minX = min.x;
            minZ = min.z;
            width = System.Math.Max(1, Mathf.CeilToInt((max.x - min.x) / Size));
            depth = System.Math.Max(1, Mathf.CeilToInt((max.z - min.z) / Size));
            blocked = new bool[width * depth];
            foreach (Bounds wall in walls)
            {
                for (int x = System.Math.Max(First(wall.min.x - radius - minX), 0); x <= System.Math.Min(Last(wall.max.x + radius - minX), width - 1); x++)
                {
                    for (int z = System.Math.Max(First(wall.min.z - radius - minZ), 0); z <= System.Math.Min(Last(wall.max.z + radius - minZ), depth - 1); z++)
                    {
                        blocked[z * width + x] = true;
                    }
                }
            }
        }

        internal static NavGrid For(float floor, float height, float radius)
        {
            floor = Mathf.RoundToInt(floor * 10) / 10f;
            if (last == null || last.frame != Engine.frame || last.floor != floor || last.height != height || last.radius != radius)
            {
                last = new NavGrid(floor, height, radius);
            }
            return last;
        }

        // The first and last cell whose centre lies within a stretch from the grid's edge.
        static int First(float low) => Mathf.CeilToInt(low / Size - 0.5f);
        static int Last(float high) => (int)System.MathF.Floor(high / Size - 0.5f);

        internal int CellOf(Vector3 point)
        {
            int x = Mathf.Clamp((int)System.MathF.Floor((point.x - minX) / Size), 0, width - 1);
            int z = Mathf.Clamp((int)System.MathF.Floor((point.z - minZ) / Size), 0, depth - 1);
            return z * width + x;
        }

        Vector3 Center(int cell) => new Vector3(minX + (cell % width + 0.5f) * Size, floor, minZ + (cell / width + 0.5f) * Size);

        internal bool Free(Vector3 point) => !blocked[CellOf(point)];

        // The nearest free cell to a cell, or -1 where there is none.
        int Nearest(int cell)
        {
            return Search(cell, -1, null, false);
        }

        // Breadth-first over the cells from one: to the goal through free cells, filling previous, or, with no
        // goal, through all cells to the first free one.
        int Search(int start, int goal, int[] previous, bool freeOnly)
        {
            bool[] seen = new bool[blocked.Length];
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(start);
            seen[start] = true;
            while (queue.Count > 0)
            {
                int cell = queue.Dequeue();
                if (goal < 0 ? !blocked[cell] : cell == goal)
                {
                    return cell;
                }
                int x = cell % width;
                int z = cell / width;
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dz = -1; dz <= 1; dz++)
                    {
                        int nx = x + dx;
                        int nz = z + dz;
                        if ((dx == 0 && dz == 0) || nx < 0 || nz < 0 || nx >= width || nz >= depth)
                        {
                            continue;
                        }
                        int next = nz * width + nx;
                        if (seen[next] || (freeOnly && (blocked[next] || blocked[z * width + nx] || blocked[nz * width + x])))
                        {
                            continue;
                        }
                        seen[next] = true;
                        if (previous != null)
                        {
                            previous[next] = cell;
                        }
                        queue.Enqueue(next);
                    }
                }
            }
            return -1;
        }

        // Fills corners with the way from a position to a target, straightened where the floor between is free.
        internal void Path(Vector3 position, Vector3 target, List<Vector3> corners)
        {
            int start = Nearest(CellOf(position));
            int goal = Nearest(CellOf(target));
            if (start < 0 || goal < 0)
            {
                return;
            }
            int[] previous = new int[blocked.Length];
            if (Search(start, goal, previous, true) < 0)
            {
                return;
            }
            List<Vector3> points = new List<Vector3>();
            for (int cell = goal; cell != start; cell = previous[cell])
            {
                points.Insert(0, Center(cell));
            }
            points.Insert(0, Center(start));
            if (goal == CellOf(target))
            {
                points[points.Count - 1] = new Vector3(target.x, floor, target.z);
            }
            Vector3 from = position;
            for (int i = -1; i < points.Count - 1;)
            {
                int j = i + 1;
                while (j + 1 < points.Count && Clear(from, points[j + 1]))
                {
                    j++;
                }
                corners.Add(new Vector3(points[j].x, position.y, points[j].z));
                from = points[j];
                i = j;
            }
        }

        bool Clear(Vector3 from, Vector3 to)
        {
            float length = (to - from).magnitude;
            for (float travelled = Size / 4; travelled < length + Size / 4; travelled += Size / 4)
            {
                if (!Free(from + (to - from) * Mathf.Min(travelled / length, 1)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
