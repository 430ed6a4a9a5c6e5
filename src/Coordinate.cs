using UnityEngine;

/// <summary>
/// A cell of the map; x grows to the right, y upward.
/// </summary>
public struct Coordinate
{
    public int X;
    public int Y;

    public Coordinate(int x, int y)
    {
        X = x;
        Y = y;
    }
}

/// <summary>
/// Where a tile stands and how it is turned.
/// </summary>
public struct TransformInfo
{
    public Vector3 Position;
    public Quaternion Rotation;
}
