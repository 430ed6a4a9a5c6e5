public enum LaserState
{
    Off,
    WarmingUp,
    On
}

public enum LaserHitType
{
    None,
    Player,
    Goal
}

/// <summary>
/// Where a laser's beam stops: what it hits, how many path points it uses, and the number of the
/// player or the team of the goal that it hits.
/// </summary>
public struct LaserHit
{
    public LaserHitType Type;
    public int Length;
    public int HitPlayerNumber;

    public LaserHit(LaserHitType type, int length, int hitPlayerNumber)
    {
        Type = type;
        Length = length;
        HitPlayerNumber = hitPlayerNumber;
    }
}
