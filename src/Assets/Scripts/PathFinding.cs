/*
 * Grid path search over Map: GetPathAStar runs A* between two tiles and writes a smoothed list of
 * positions, and FindEmptyNode floods outward from a tile to find a passable one at least a given
 * distance away. Search nodes come from a preallocated pool and are cached per map node, so both
 * searches begin by releasing every node and clearing the cache. The frontier, cache and neighbor
 * list are fields, so each call overwrites the previous search's state. Walkable samples the grid
 * along a line and is used both to allow diagonal steps and to drop intermediate waypoints.
 */
using System.Collections.Generic;
using UnityEngine;
using PriorityQueue;

public class PathFinding
{
    private Map map;
    private List<PathNode> neighborNodes = new List<PathNode>(8);
    /// <summary>
    /// 65536 preallocated nodes; a search that touches more map nodes than this makes Acquire
    /// throw.
    /// </summary>
    private Pool<PathNode> pathNodePool = new Pool<PathNode>(65536);
    private Dictionary<MapNode, PathNode> cache = new Dictionary<MapNode, PathNode>(2000);
    private HeapPriorityQueue<PathNode> frontier = new HeapPriorityQueue<PathNode>(2000);

    public PathFinding(Map map)
    {
        this.map = map;
    }

    public Map Map
    {
        get { return map; }
    }

    private void ResetCache()
    {
        pathNodePool.ReleaseAll();
        cache.Clear();
    }

    /// <summary>
    /// Adds the node at (x, y) if it is passable, or if it is the goal even when impassable, which
    /// lets a search end on a blocked tile. The cache gives each map node a single PathNode per
    /// search, so its Cost, From and flags carry over between visits.
    /// </summary>
    void AddNeighborNode(List<PathNode> nodes, int x, int y, PathNode goal)
    {
        var node = map.GetNode(x, y);
        if (node.IsPassable || goal != null && node == goal.Node)
        {
            PathNode pathNode;
            if (!cache.TryGetValue(node, out pathNode))
            {
                pathNode = pathNodePool.Acquire();
                pathNode.Reset();
                pathNode.Node = node;
                cache[node] = pathNode;
            }
            nodes.Add(pathNode);
        }
    }

    /// <summary>
    /// Like AddNeighborNode, but the diagonal is kept only when Walkable clears the line from the
    /// current node; its samples cover both orthogonal tiles beside the step, so paths do not cut
    /// across blocked corners.
    /// </summary>
    void AddDiagonalNeighborNode(List<PathNode> nodes, PathNode startNode, int x, int y, PathNode goal)
    {
        var node = map.GetNode(x, y);
        if (node.IsPassable || goal != null && node == goal.Node)
        {
            PathNode pathNode;
            if (!cache.TryGetValue(node, out pathNode))
            {
                pathNode = pathNodePool.Acquire();
                pathNode.Reset();
                pathNode.Node = node;
                cache[node] = pathNode;
            }
            if (Walkable(startNode.Node.Position, pathNode.Node.Position))
            {
                nodes.Add(pathNode);
            }
        }
    }

    /// <summary>
    /// Returns the shared neighborNodes list, which the next call clears, so callers must finish
    /// with it first. Orthogonal neighbors are always tried; diagonals only when a goal is given,
    /// so FindEmptyNode (null goal) spreads in four directions.
    /// </summary>
    public List<PathNode> GetNeighbors(PathNode node, PathNode goal)
    {
        neighborNodes.Clear();
        var x = (int)node.Node.Position.x;
        var y = (int)node.Node.Position.y;
        AddNeighborNode(neighborNodes, x + 1, y, goal);
        AddNeighborNode(neighborNodes, x, y - 1, goal);
        AddNeighborNode(neighborNodes, x - 1, y, goal);
        AddNeighborNode(neighborNodes, x, y + 1, goal);
        if (goal != null)
        {
            AddDiagonalNeighborNode(neighborNodes, node, x + 1, y + 1, goal);
            AddDiagonalNeighborNode(neighborNodes, node, x - 1, y + 1, goal);
            AddDiagonalNeighborNode(neighborNodes, node, x - 1, y - 1, goal);
            AddDiagonalNeighborNode(neighborNodes, node, x + 1, y - 1, goal);
        }
        return neighborNodes;
    }

    /// <summary>
    /// Manhattan distance, e.g. 7 from (0,0) to (3,4). Step costs are squared lengths (1
    /// orthogonal, 2 diagonal), so it never exceeds the true remaining cost.
    /// </summary>
    public float Heuristic(PathNode goal, PathNode next)
    {
        return Mathf.Abs(goal.Node.Position.x - next.Node.Position.x) +
            Mathf.Abs(goal.Node.Position.y - next.Node.Position.y);
    }

    /// <summary>
    /// Flood from the start tile through passable neighbors, returning the first dequeued passable
    /// node at least minDistance from startPosition. Every entry has priority 0, so visiting order
    /// depends on how the queue orders ties; Closed here marks nodes already queued. Returns false
    /// if the start node IsNull or the reachable area holds no qualifying node.
    /// </summary>
    public bool FindEmptyNode(Vector2 startPosition, float minDistance, out MapNode emptyNode)
    {
        emptyNode = null;
        ResetCache();
        
        PathNode root = pathNodePool.Acquire();
        root.Reset();
        root.Node = map.GetNode(startPosition);
        cache[root.Node] = root;
        if (root.Node.IsNull)
            return false;

        frontier.Clear();
        frontier.Enqueue(root, 0);

        while (frontier.Count > 0)
        {
            var current = frontier.Dequeue();
            if (current.Node.IsPassable && Vector2.Distance(startPosition, current.Node.Position) >= minDistance)
            {
                emptyNode = current.Node;
                return true;
            }
            var neighbors = GetNeighbors(current, null);
            for (int i = 0; i < neighbors.Count; ++i)
            {
                var next = neighbors[i];
                if (next.Closed)
                    continue;
                next.Closed = true;
                frontier.Enqueue(next, 0);
            }
        }
        return false;
    }

    /// <summary>
    /// Fills path from goal back toward start, ending with startPosition, and fills used with each
    /// node whose cost was set; returns whether the goal was reached. If either position maps to an
    /// IsNull node, it returns false with both lists empty.
    /// </summary>
    public bool GetPathAStar(Vector2 startPosition, Vector2 endPosition, List<Vector2> path, List<PathNode> used, PathFindingMode mode)
    {
        path.Clear();
        used.Clear();
        ResetCache();

        PathNode start = pathNodePool.Acquire();
        start.Reset();
        start.Node = map.GetNode(startPosition);
        // Start and goal are cached before the search so neighbor expansion reuses these same
        // objects.
        cache[start.Node] = start;
        
        PathNode goal = pathNodePool.Acquire();
        goal.Reset();
        goal.Node = map.GetNode(endPosition);
        cache[goal.Node] = goal;
        
        if (start.Node.IsNull || goal.Node.IsNull)
            return false;

        frontier.Clear();
        frontier.Enqueue(start, 0);

        start.Opened = true;

        bool found = false;
        while (frontier.Count > 0)
        {
            var current = frontier.Dequeue();
            // A node is closed when dequeued; its cost is then final and later relaxations skip
            // it.
            current.Closed = true;
            if (current.Node == goal.Node)
            {
                found = true;
                break;
            }

            var neighbors = GetNeighbors(current, goal);
            for (int i = 0; i < neighbors.Count; ++i)
            {
                var next = neighbors[i];
                if (next.Closed)
                    continue;

                // sqrMagnitude yields 1 for orthogonal steps and 2 for diagonal ones.
                float step = (next.Node.Position - current.Node.Position).sqrMagnitude;
                float cost = current.Cost + step;

                // Set cost and parent on first sight or when a cheaper route appears; a node
                // already queued has its priority lowered in place.
                if (!next.Opened || cost < next.Cost)
                {
                    used.Add(next);

                    next.Cost = cost;
                    next.From = current;
                    
                    float priority = cost + Heuristic(goal, next);

                    if (!next.Opened)
                    {
                        frontier.Enqueue(next, priority);
                        next.Opened = true;
                    }
                    else
                    {
                        frontier.UpdatePriority(next, priority);
                    }
                }
            }
        }

        if (found)
        {
            // Touch mode ends one node short of the goal, so a click on a blocked tile leads to
            // the tile beside it.
            if (mode == PathFindingMode.Touch && goal.From != null)
            {
                goal = goal.From;
            }
            // Two passes; the second can remove waypoints that became skippable after the first
            // pass shortened the chain.
            Smooth(goal);
            Smooth(goal);
            // Follows parent links from the goal and stops before the start node, whose exact
            // startPosition is appended afterwards.
            for (PathNode node = goal; node.From != null; node = node.From)
            {
                path.Add(node.Node.Position);
            }
            path.Add(startPosition);
        }
        return found;
    }

    /// <summary>
    /// Moves from checkPosition toward nextPosition in 0.2-unit steps, testing the four tiles under
    /// a square of half-width 0.48 around each sample, and stops once 1 unit or less remains.
    /// Points 3 units apart get samples at roughly 0.2, 0.4 … 2.0; points 1 unit apart or closer
    /// are never sampled and count as walkable.
    /// </summary>
    public bool Walkable(Vector2 checkPosition, Vector2 nextPosition)
    {
        var direction = nextPosition - checkPosition;
        var magnitude = direction.magnitude;
        direction.Normalize();
        direction *= 0.2f;

        for (; magnitude > 1f; magnitude -= 0.2f)
        {
            checkPosition += direction;
            int x = Mathf.RoundToInt(checkPosition.x - 0.48f);
            int y = Mathf.RoundToInt(checkPosition.y - 0.48f);
            if (!map.GetNode(x, y).IsPassable)
                break;
            x = Mathf.RoundToInt(checkPosition.x - 0.48f);
            y = Mathf.RoundToInt(checkPosition.y + 0.48f);
            if (!map.GetNode(x, y).IsPassable)
                break;
            x = Mathf.RoundToInt(checkPosition.x + 0.48f);
            y = Mathf.RoundToInt(checkPosition.y - 0.48f);
            if (!map.GetNode(x, y).IsPassable)
                break;
            x = Mathf.RoundToInt(checkPosition.x + 0.48f);
            y = Mathf.RoundToInt(checkPosition.y + 0.48f);
            if (!map.GetNode(x, y).IsPassable)
                break;
        }
        // Breaking out leaves magnitude above 1, so false means a sample hit an impassable tile.
        return magnitude <= 1f;
    }

    /// <summary>
    /// String-pulling along the parent chain: the anchor tries to link straight to the node two
    /// steps back; if Walkable allows it the middle node is skipped, otherwise the middle node
    /// becomes the new anchor. Example: A-&gt;B-&gt;C-&gt;D with a clear line from A to C becomes
    /// A-&gt;C, then A to D is tried.
    /// </summary>
    void Smooth(PathNode checkPoint)
    {
        var current = checkPoint.From;
        if (current == null)
            return;
        for (; current.From != null; current = current.From)
        {
            if (Walkable(checkPoint.Node.Position, current.From.Node.Position))
                checkPoint.From = current.From;
            else
                checkPoint = current;
        }
    }
}
