/*
 * Tests the A* path search, the free-tile search and the heap priority queue on a small hand-drawn
 * map. NewMap builds that map from Rows, with the last row as y = 0. The wall at x = 3 for y 2 and
 * 3 forces detours, and the walled pocket at x = 7 serves as a target that cannot be reached. Each
 * test builds its own map or queue.
 */
using System.Collections.Generic;
using PriorityQueue;
using UnityEngine;
using Xunit;

public class PathFindingTests {

    // # wall, . floor; the top row is the highest y. The pocket at x = 7 is walled off; the map is open at 1 4.
    private static readonly string[] Rows = {
        "#.#######",
        "#..#..#.#",
        "#..#..#.#",
        "#.....#.#",
        "#########",
    };

    private static Map NewMap() {
        var map = new GameObject("Map").AddComponent<Map>();
        map.SetDimensions(Rows[0].Length, Rows.Length);
        for (int y = 0; y < Rows.Length; y++)
            for (int x = 0; x < Rows[0].Length; x++)
                map.SetPassable(x, y, Rows[Rows.Length - 1 - y][x] == '.');
        return map;
    }

    [Fact]
    public void AStarGoesAroundWallsStopsBesideAClickedWallAndFindsNoPathWalledOffOrOffTheMap() {
        var map = NewMap();
        var pathFinding = new PathFinding(map);
        var path = new List<Vector2>();
        var used = new List<PathNode>();

        // From 1 3 to 5 3 the wall at x = 3 forces a detour through y = 1. The path comes back
        // target first and start last.
        Assert.True(pathFinding.GetPathAStar(new Vector2(1, 3), new Vector2(5, 3), path, used, PathFindingMode.Target));
        Assert.Equal(new Vector2(5, 3), path[0]);
        Assert.Equal(new Vector2(1, 3), path[path.Count - 1]);
        // Each segment is sampled at 5% steps, which checks that no step, diagonal ones included,
        // cuts a wall corner.
        for (int i = 1; i < path.Count; i++) {
            for (float t = 0; t <= 1; t += 0.05f)
                Assert.True(map.GetPassable(path[i] + (path[i - 1] - path[i]) * t), "step " + path[i] + " to " + path[i - 1] + " crosses a wall");
        }

        // In Touch mode a clicked wall at 3 3 yields a path that ends on a floor tile within 1.5
        // of it.
        Assert.True(pathFinding.GetPathAStar(new Vector2(1, 3), new Vector2(3, 3), path, used, PathFindingMode.Touch));
        Assert.True(map.GetPassable(path[0]));
        Assert.True(Vector2.Distance(path[0], new Vector2(3, 3)) < 1.5f);

        // The pocket at x = 7 is unreachable, and the failed search leaves the reused path list
        // empty. A point off the map at 1 9 fails too.
        Assert.False(pathFinding.GetPathAStar(new Vector2(1, 3), new Vector2(7, 2), path, used, PathFindingMode.Target));
        Assert.Empty(path);
        Assert.False(pathFinding.GetPathAStar(new Vector2(1, 3), new Vector2(1, 9), path, used, PathFindingMode.Touch));
    }

    [Fact]
    public void FindEmptyNodeReturnsTheNearestFreeTileAtLeastTheDistanceAway() {
        var pathFinding = new PathFinding(NewMap());

        MapNode node;
        // From 1 1 both 3 1 and 1 3 are exactly 2 away, and the expected 3 1 pins which one wins.
        // From 7 2 the floor at 5 2 is 2 away but behind the wall, so only reachable tiles count,
        // and the pocket has none far enough.
        Assert.True(pathFinding.FindEmptyNode(new Vector2(1, 1), 2f, out node));
        Assert.Equal(new Vector2(3, 1), node.Position);
        Assert.False(pathFinding.FindEmptyNode(new Vector2(7, 2), 2f, out node));
    }

    [Fact]
    public void QueueTakesTheLowestPriorityFirstAndTiesInInsertionOrder() {
        var queue = new HeapPriorityQueue<PathNode>(8);
        var nodes = new PathNode[5];
        double[] priorities = { 5, 1, 3, 1, 4 };
        for (int i = 0; i < nodes.Length; i++) {
            nodes[i] = new PathNode();
            queue.Enqueue(nodes[i], priorities[i]);
        }
        // After these changes the queue holds priorities 0, 1, 1 and 9. Nodes 1 and 3 share
        // priority 1 and leave in the order they were added.
        queue.UpdatePriority(nodes[0], 0);
        queue.UpdatePriority(nodes[2], 9);
        queue.Remove(nodes[4]);

        Assert.False(queue.Contains(nodes[4]));
        Assert.Equal(new[] { nodes[0], nodes[1], nodes[3], nodes[2] }, new[] { queue.Dequeue(), queue.Dequeue(), queue.Dequeue(), queue.Dequeue() });
        Assert.Equal(0, queue.Count);
    }
}
