/// <summary>
/// What a player does to a tile. The pushes follow the rotation counts: up, right, down, left.
/// </summary>
public enum MoveType
{
    None,
    PushUp,
    PushRight,
    PushDown,
    PushLeft,
    RotateClockwise,
    RotateCounterClockwise
}
