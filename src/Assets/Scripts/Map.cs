/*
 * Holds a rectangular grid of MapNode cells, stored row by row in one flat array, with lookups by
 * integer cell or by world position rounded to the nearest cell. SetDimensions must run before any
 * other call, because it allocates the array and gives every node its coordinates. Every access
 * goes through GetGridIndex, so coordinates outside the grid read as MapNode.Null or impassable,
 * and writes to them are ignored.
 */
using UnityEngine;

public class Map : MonoBehaviour {

    public Vector2 PlayerSpawn;
    public int Width;
    public int Height;

    public MapNode[] Grid;

    public void SetDimensions(int width, int height) {
        Width = width;
        Height = height;
        Grid = new MapNode[width * height];
        for (int i=0; i<Grid.Length; i++) {
            // For example, with width 5, index 7 becomes position (2, 1).
            Grid[i] = new MapNode() { Position = new Vector2(i % width, i / width) };
        }
    }

    private int GetGridIndex(int x, int y) {

        if (x < 0 || x >= Width || y < 0 || y >= Height)
            return -1;

        // Row-major order: with width 5, cell (2, 1) is at index 1 * 5 + 2 = 7.
        return y * Width + x;
    }

    public MapNode GetNode(int x, int y) {
        
        int index = GetGridIndex(x, y);

        if (index < 0)
            return MapNode.Null;

        return Grid[index];
    }

    public MapNode GetNode(Vector2 position) {

        // Rounds to the nearest cell; for example, (2.4, 0.6) maps to cell (2, 1).
        int x = Mathf.RoundToInt(position.x);
        int y = Mathf.RoundToInt(position.y);

        int index = GetGridIndex(x, y);
        if (index < 0)
            return MapNode.Null;

        return Grid[index];
    }

    public bool GetPassable(int x, int y) {

        int index = GetGridIndex(x, y);
        if (index < 0)
            return false;

        return Grid[index].IsPassable;

    }

    public bool GetPassable(Vector2 position) {

        int x = Mathf.RoundToInt(position.x);
        int y = Mathf.RoundToInt(position.y);

        int index = GetGridIndex(x, y);
        if (index < 0)
            return false;  // Assume out of bounds is a wall

        return Grid[index].IsPassable;
    }

    public void SetPassable(int x, int y, bool passable) {

        int index = GetGridIndex(x, y);
        if (index < 0)
            return;

        Grid[index].IsPassable = passable;

    }
}
