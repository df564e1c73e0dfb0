/*
 * Per-search A* state for one map node, reused from a pool; Reset clears cost, flags, parent and
 * node, not the three queue properties.
 */
using PriorityQueue;
using UnityEngine;

public class PathNode : IPriorityQueueNode
{
    public float Cost;
    public bool Closed;
    public bool Opened;
    public PathNode From;
    public MapNode Node;

    public double Priority { get; set; }

    public long InsertionIndex { get; set; }

    public int QueueIndex { get; set; }

    public void Reset()
    {
        Cost = 0;
        Closed = false;
        Opened = false;
        From = null;
        Node = null;
    }
}
