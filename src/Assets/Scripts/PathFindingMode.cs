/// <summary>
/// Enumerates the pathfinding modes None, Target and Touch.
/// </summary>
public enum PathFindingMode { None, Target, Touch }
