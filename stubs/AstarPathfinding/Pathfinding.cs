// Stand-in for the A* Pathfinding Project (Pathfinding, global AstarPath): grid graphs laid in the XY
// plane whose cells are walkable when UnityEngine.Physics2D finds no collider of the collision mask there,
// and Seeker paths found with A* over those cells (computed at once; pathCallback is called before StartPath returns).
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    private static AstarPath current;

    public AstarData data = new AstarData();

    public static AstarPath active
    {
        get
        {
            if (current == null)
            {
                current = FindObjectOfType<AstarPath>();
            }
            return current;
        }
    }

    protected virtual void Awake()
    {
        current = this;
    }

    public void Scan()
    {
        foreach (NavGraph g in data.graphs)
        {
            g.ScanGraph();
        }
    }

    /// <summary>
    /// Applies the update at once, before returning. In the A* Pathfinding Project, graph updates
    /// are queued and carried out later, so code written against the library cannot expect
    /// walkability to have changed right after this call.
    /// </summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        if (ob == null)
        {
            return;
        }
        foreach (NavGraph g in data.graphs)
        {
            g.UpdateArea(ob);
        }
    }

    // The walkable node nearest the position, over all graphs.
    public NNInfo GetNearest(Vector3 position)
    {
        NNInfo best = default;
        float bestDistance = float.PositiveInfinity;
        foreach (NavGraph g in data.graphs)
        {
            NNInfo info = g.GetNearest(position);
            float d = GridGraph.Flat(info.position - position);
            if (info.node != null && d < bestDistance)
            {
                bestDistance = d;
                best = info;
            }
        }
        return best;
    }
}

namespace Pathfinding
{
    public enum NumNeighbours
    {
        Four,
        Eight,
        Six
    }

    public enum ColliderType
    {
        Sphere,
        Capsule,
        Ray
    }

    public delegate void OnPathDelegate(Path p);

    public class GraphCollision
    {
        /// <summary>
        /// Only type, diameter, mask and collisionCheck are read here. Sphere and Capsule both test
        /// a circle, and collisionOffset, heightCheck and use2D are ignored, so Physics2D is used
        /// even with use2D off; the library checks with 3D physics unless use2D is set.
        /// </summary>
        public ColliderType type = ColliderType.Capsule;
        public float diameter = 1f;
        public float collisionOffset;
        public LayerMask mask;
        public bool collisionCheck = true;
        public bool heightCheck = true;
        public bool use2D;

        // True when nothing of the mask overlaps a node of that size at that point.
        internal bool Check(Vector3 position, float nodeSize)
        {
            if (!collisionCheck)
            {
                return true;
            }
            if (type == ColliderType.Ray)
            {
                return Physics2D.OverlapPoint(position, mask) == null;
            }
            return Physics2D.OverlapCircle(position, diameter * nodeSize * 0.5f, mask) == null;
        }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;

        public GraphUpdateObject()
        {
        }

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }

    public class GraphNode
    {
        public Vector3 position;
        public bool Walkable = true;
        public int NodeIndex;
        public NavGraph Graph;
    }

    public class GridNode : GraphNode
    {
        public int XCoordinateInGrid;
        public int ZCoordinateInGrid;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;
    }

    public class AstarData
    {
        public NavGraph[] graphs = new NavGraph[0];

        public NavGraph AddGraph(Type type)
        {
            if (type == null || !typeof(NavGraph).IsAssignableFrom(type))
            {
                return null;
            }
            var graph = (NavGraph)Activator.CreateInstance(type);
            graph.graphIndex = graphs.Length;
            Array.Resize(ref graphs, graphs.Length + 1);
            graphs[graphs.Length - 1] = graph;
            return graph;
        }

        public bool RemoveGraph(NavGraph graph)
        {
            int index = Array.IndexOf(graphs, graph);
            if (index < 0)
            {
                return false;
            }
            var list = new List<NavGraph>(graphs);
            list.RemoveAt(index);
            graphs = list.ToArray();
            for (int i = 0; i < graphs.Length; i++)
            {
                graphs[i].graphIndex = i;
            }
            return true;
        }
    }

    public abstract class NavGraph
    {
        public int graphIndex;

        internal abstract void ScanGraph();

        internal abstract void UpdateArea(GraphUpdateObject ob);

        public abstract NNInfo GetNearest(Vector3 position);

        internal abstract Path FindPath(GraphNode start, Vector3 startPoint, Vector3 endPoint);
    }

    public class GridGraph : NavGraph
    {
        private static readonly int[] dx8 = { 0, 1, 0, -1, 1, 1, -1, -1 };
        private static readonly int[] dz8 = { -1, 0, 1, 0, -1, 1, 1, -1 };
        private static readonly int[] six = { 0, 1, 5, 2, 3, 7 };

        public Vector3 center;
        public int width = 10;
        public int depth = 10;
        public float nodeSize = 1f;
        public float aspectRatio = 1f;
        /// <summary>
        /// isometricAngle, rotation, maxClimb, maxSlope and erodeIterations are kept but never read
        /// here. The library uses them to place nodes, to mark nodes unwalkable by height and
        /// slope, and to erode walkable areas next to obstacles, so grids that set them come out
        /// differently.
        /// </summary>
        public float isometricAngle;
        public Vector3 rotation;
        public NumNeighbours neighbours = NumNeighbours.Eight;
        public float maxClimb;
        public float maxSlope = 90f;
        public int erodeIterations;
        public GraphCollision collision = new GraphCollision();
        public GridNode[] nodes = new GridNode[0];

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        private GridNode GetNode(int x, int z)
        {
            return x >= 0 && z >= 0 && x < width && z < depth && nodes.Length == width * depth ? nodes[z * width + x] : null;
        }

        internal override void ScanGraph()
        {
            nodes = new GridNode[Math.Max(0, width) * Math.Max(0, depth)];
            for (int z = 0; z < depth; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    var node = new GridNode { XCoordinateInGrid = x, ZCoordinateInGrid = z, NodeIndex = z * width + x, Graph = this, position = NodePosition(x, z) };
                    node.Walkable = collision.Check(node.position, nodeSize);
                    nodes[node.NodeIndex] = node;
                }
            }
        }

        internal override void UpdateArea(GraphUpdateObject ob)
        {
            if (!ob.updatePhysics)
            {
                return;
            }
            // The area is widened by the collision radius: nodes beside the bounds were blocked too.
            float r = collision.diameter * nodeSize * 0.5f + nodeSize;
            Vector3 min = ob.bounds.min - new Vector3(r, r, 0);
            Vector3 max = ob.bounds.max + new Vector3(r, r, 0);
            foreach (GridNode node in nodes)
            {
                Vector3 p = node.position;
                if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y)
                {
                    node.Walkable = collision.Check(p, nodeSize);
                }
            }
        }

        public override NNInfo GetNearest(Vector3 position)
        {
            GridNode best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (GridNode node in nodes)
            {
                if (!node.Walkable)
                {
                    continue;
                }
                float d = Flat(node.position - position);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = node;
                }
            }
            return best == null ? default : new NNInfo { node = best, position = best.position };
        }

        // A* from the start node to the node nearest the end; when the end cannot be reached the path
        // goes to the reachable node closest to it.
        internal override Path FindPath(GraphNode startNode, Vector3 startPoint, Vector3 endPoint)
        {
            var path = new Path();
            GraphNode endNode = GetNearest(endPoint).node;
            var start = startNode as GridNode;
            if (start == null || endNode == null)
            {
                path.Fail("Couldn't find a node close to the start or end point");
                return path;
            }
            var cost = new Dictionary<int, float> { [start.NodeIndex] = 0f };
            var parent = new Dictionary<int, int>();
            var closed = new HashSet<int>();
            var open = new PriorityQueue<int, float>();
            open.Enqueue(start.NodeIndex, Mathf.Sqrt(Flat(start.position - endNode.position)));
            int best = start.NodeIndex;
            float bestH = Flat(start.position - endNode.position);
            while (open.Count > 0)
            {
                int current = open.Dequeue();
                if (!closed.Add(current))
                {
                    continue;
                }
                GridNode node = nodes[current];
                float h = Flat(node.position - endNode.position);
                if (h < bestH)
                {
                    bestH = h;
                    best = current;
                }
                if (current == endNode.NodeIndex)
                {
                    break;
                }
                foreach (int dir in Directions())
                {
                    GridNode next = GetNode(node.XCoordinateInGrid + dx8[dir], node.ZCoordinateInGrid + dz8[dir]);
                    if (next == null || !next.Walkable || closed.Contains(next.NodeIndex))
                    {
                        continue;
                    }
                    if (dir >= 4 && neighbours == NumNeighbours.Eight && !(Walkable(node.XCoordinateInGrid + dx8[dir], node.ZCoordinateInGrid) && Walkable(node.XCoordinateInGrid, node.ZCoordinateInGrid + dz8[dir])))
                    {
                        continue;
                    }
                    float g = cost[current] + Mathf.Sqrt(Flat(next.position - node.position));
                    if (!cost.TryGetValue(next.NodeIndex, out float old) || g < old)
                    {
                        cost[next.NodeIndex] = g;
                        parent[next.NodeIndex] = current;
                        open.Enqueue(next.NodeIndex, g + Mathf.Sqrt(Flat(next.position - endNode.position)));
                    }
                }
            }
            bool reached = closed.Contains(endNode.NodeIndex);
            int last = reached ? endNode.NodeIndex : best;
            var chain = new List<GraphNode>();
            for (int i = last; ; i = parent[i])
            {
                chain.Add(nodes[i]);
                if (!parent.ContainsKey(i))
                {
                    break;
                }
            }
            chain.Reverse();
            path.path = chain;
            path.vectorPath = chain.ConvertAll(n => n.position);
            path.vectorPath[0] = new Vector3(startPoint.x, startPoint.y, start.position.z);
            if (reached && Flat(endNode.position - endPoint) <= nodeSize * nodeSize)
            {
                path.vectorPath[path.vectorPath.Count - 1] = new Vector3(endPoint.x, endPoint.y, endNode.position.z);
            }
            path.Complete();
            return path;
        }

        private bool Walkable(int x, int z)
        {
            GridNode n = GetNode(x, z);
            return n != null && n.Walkable;
        }

        private IEnumerable<int> Directions()
        {
            switch (neighbours)
            {
                case NumNeighbours.Four: return new[] { 0, 1, 2, 3 };
                case NumNeighbours.Six: return six;
                default: return new[] { 0, 1, 2, 3, 4, 5, 6, 7 };
            }
        }

        private Vector3 NodePosition(int x, int z)
        {
            return new Vector3(center.x + (x + 0.5f - width * 0.5f) * nodeSize * aspectRatio, center.y + (z + 0.5f - depth * 0.5f) * nodeSize, center.z);
        }

        // Squared distance in the XY plane.
        internal static float Flat(Vector3 d) => d.x * d.x + d.y * d.y;
    }

    public class Path
    {
        private bool done;

        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;
        public string errorLog = string.Empty;

        public bool IsDone() => done;

        internal void Fail(string message)
        {
            error = true;
            errorLog = message;
            done = true;
        }

        internal void Complete()
        {
            done = true;
        }
    }

    public class Seeker : MonoBehaviour
    {
        private Path current;

        public OnPathDelegate pathCallback;

        /// <summary>
        /// Already true when StartPath returns, because the path is finished before then. In the
        /// library it stays false until the path has been computed, usually a frame or more later.
        /// </summary>
        public bool IsDone() => current == null || current.IsDone();

        // Searches the graph whose walkable node is nearest the start point, then calls pathCallback.
        public Path StartPath(Vector3 start, Vector3 end)
        {
            AstarPath astar = AstarPath.active;
            NNInfo nearest = astar != null ? astar.GetNearest(start) : default;
            Path p;
            if (nearest.node == null)
            {
                p = new Path();
                p.Fail("No walkable node near the start point (no scanned graph?)");
            }
            else
            {
                p = nearest.node.Graph.FindPath(nearest.node, start, end);
            }
            current = p;
            pathCallback?.Invoke(p);
            return p;
        }
    }
}
