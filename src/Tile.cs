using System;
using UnityEngine;

/// <summary>
/// Convenient constructor, getters and setters for an entry of the Map array.
/// </summary>
public class Tile
{
    public int Id;                      // Uniquely identifies a tile even if it moves
    public TileType Type;
    public int RotationCount;
    public bool IsBeingGrabbed;         // Can't be moved around or have anything done to it
    public int GrabbingPlayerNumber;    // Which player has it locked
    public MoveType CurrentMove;        // Empty if it isn't moving
    public int PlayerNumber;            // -1 if not a floor or laser
    public bool IsLocked;
}

/// <summary>
/// Width/height of the field, its tiles and the player spawns - the template of the map for the current level.
/// IT'S A STRUCT - passed by value, not reference. Make sure not to modify copies you've fetched.
/// </summary>
public struct Map
{
    /// <summary>
    /// The fields are readonly, but the array is shared, so copies of Map still edit the same
    /// tiles.
    /// </summary>
    public readonly Tile[,] Tiles;
    public readonly Coordinate[] PlayerSpawns;

    /// <summary>
    /// laserCount is not used.
    /// </summary>
    public Map(int width, int height, int laserCount)
    {
        Tiles = new Tile[width, height];
        // There is always one spawn slot per possible player, whatever the map.
        PlayerSpawns = new Coordinate[GameController.MaxPlayerCount];
    }

    public int Width
    {
        get { return Tiles.GetLength(0); }
    }

    public int Height
    {
        get { return Tiles.GetLength(1); }
    }

    public void ClearTile(Coordinate coord)
    {
        // A null entry marks an empty cell. Coordinates are not range-checked here, so values out
        // of range throw IndexOutOfRangeException.
        Tiles[coord.X, coord.Y] = null;
    }

    public void SetTile(Coordinate coord, Tile tile)
    {
        Tiles[coord.X, coord.Y] = tile;
    }

    public Tile GetTile(Coordinate coord)
    {
        return Tiles[coord.X, coord.Y];
    }
}
