/*
 * One grid cell; the shared static Null instance stands for lookups outside the map.
 */
using UnityEngine;

public class MapNode {

    public bool IsPassable;
    public bool IsDoor;

    public bool IsNull;

    public Vector2 Position;

    public static MapNode Null = new MapNode() { IsNull = true };

}
