/// <summary>
/// Kinds of map tile: blocks, which may be locked, lasers and team goals.
/// </summary>
public enum TileType
{
    Block,
    Laser,
    Goal
}
