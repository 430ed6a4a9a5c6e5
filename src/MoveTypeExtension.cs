using UnityEngine;

static class MoveTypeExtension
{
    /// <summary>
    /// Is this one of the directional push moves?
    /// </summary>
    public static bool IsPush(this MoveType moveType)
    {
        switch(moveType)
        {
            case MoveType.PushUp:
            case MoveType.PushRight:
            case MoveType.PushDown:
            case MoveType.PushLeft:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Test in which among the four cardinal directions a Vector2 points in, and *magically* return a MoveType of the relevant PushX type.
    /// </summary>
    public static MoveType Vector2ToPushMoveType(Vector2 vector2)
    {
        // After snapping to an axis, only one component is non-zero, so at most one test matches.
        // A zero vector gives None.
        vector2 = vector2.SnapToAxisAndNormalise();
        if(vector2.x > 0.5f)
        {
            return MoveType.PushRight;
        }
        if(vector2.x < -0.5f)
        {
            return MoveType.PushLeft;
        }
        if(vector2.y > 0.5f)
        {
            return MoveType.PushUp;
        }
        if(vector2.y < -0.5f)
        {
            return MoveType.PushDown;
        }
        return MoveType.None;
    }
}
