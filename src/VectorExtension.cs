using UnityEngine;

static class VectorExtension
{
    /// <summary>
    /// The unit vector along the larger component; zero stays zero.
    /// </summary>
    public static Vector2 SnapToAxisAndNormalise(this Vector2 vector2)
    {
        if (Mathf.Abs(vector2.x) > Mathf.Abs(vector2.y))
        {
            return new Vector2(Mathf.Sign(vector2.x), 0);
        }
        return vector2.y == 0 ? vector2 : new Vector2(0, Mathf.Sign(vector2.y));
    }
}
