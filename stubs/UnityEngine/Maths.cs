// Stand-in for the Unity engine (UnityEngine), which can't be had here: vectors, rotations,
// colours, curves, random numbers and time, with System.Numerics doing the maths.
using System;
using Numerics = System.Numerics;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 forward => new Vector3(0, 0, 1);

    internal Numerics.Vector3 N => new Numerics.Vector3(x, y, z);

    internal static Vector3 From(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);

    public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);

    public static Vector3 operator *(Vector3 a, float d) => From(a.N * d);

    /// <summary>
    /// As in Unity, vectors closer than 1e-5 count as equal.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b) => Numerics.Vector3.Distance(a.N, b.N) < 1e-5f;

    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && this == v;

    public override int GetHashCode() => N.GetHashCode();

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => From(Numerics.Vector3.Lerp(a.N, b.N, Mathf.Clamp01(t)));

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var distance = Numerics.Vector3.Distance(current.N, target.N);
        // A negative maxDistanceDelta leaves current where it is, because Lerp clamps the fraction
        // to 0. Unity's MoveTowards would instead move away from target.
        return distance <= maxDistanceDelta ? target : Lerp(current, target, maxDistanceDelta / distance);
    }
}

public struct Quaternion
{
    readonly Numerics.Quaternion N;

    Quaternion(Numerics.Quaternion q)
    {
        N = q;
    }

    public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

    /// <summary>
    /// Turns z degrees about z, then x about x, then y about y, as Unity does.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z)
    {
        const float toRadians = MathF.PI / 180;
        return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * toRadians, x * toRadians, z * toRadians));
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(Numerics.Quaternion.Slerp(a.N, b.N, Mathf.Clamp01(t)));

    internal static Quaternion Inverse(Quaternion q) => new Quaternion(Numerics.Quaternion.Inverse(q.N));

    /// <summary>
    /// The rotation that turns the z axis to forward, keeping the y axis up.
    /// </summary>
    internal static Quaternion LookRotation(Vector3 forward)
    {
        var world = Numerics.Matrix4x4.CreateWorld(Numerics.Vector3.Zero, -forward.N, Numerics.Vector3.UnitY);
        return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(world));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.N * b.N);

    public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.From(Numerics.Vector3.Transform(point.N, rotation.N));
}

public struct Color
{
    internal float r;
    internal float g;
    internal float b;
    internal float a;

    public Color(float r, float g, float b, float a = 1)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1);
}

public static class Mathf
{
    public static int Min(int a, int b) => Math.Min(a, b);

    public static int Max(int a, int b) => Math.Max(a, b);

    public static float Abs(float f) => Math.Abs(f);

    public static float Sign(float f) => f >= 0 ? 1 : -1;

    public static int RoundToInt(float f) => (int)Math.Round(f);

    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);

    public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
}

public static class Random
{
    /// <summary>
    /// A number from min to max, both included.
    /// </summary>
    public static float Range(float min, float max) => min + (float)System.Random.Shared.NextDouble() * (max - min);

    /// <summary>
    /// A number from min to max, max excluded.
    /// </summary>
    public static int Range(int min, int max) => max <= min ? min : System.Random.Shared.Next(min, max);

    public static Vector3 insideUnitSphere
    {
        get
        {
            while (true)
            {
                var point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                if (point.N.LengthSquared() <= 1)
                {
                    return point;
                }
            }
        }
    }
}

public struct Keyframe
{
    public float time;
    public float value;

    public Keyframe(float time, float value)
    {
        this.time = time;
        this.value = value;
    }
}

/// <summary>
/// Straight lines between the keyframes, flat past the ends.
/// </summary>
public class AnimationCurve
{
    readonly Keyframe[] _keys;

    public AnimationCurve(params Keyframe[] keys) => _keys = keys;

    public float Evaluate(float time)
    {
        // A curve built with no keys throws here on _keys[0], whereas Unity's Evaluate gives 0 for
        // an empty curve.
        if (time <= _keys[0].time)
        {
            return _keys[0].value;
        }
        for (var i = 1; i < _keys.Length; ++i)
        {
            if (time <= _keys[i].time)
            {
                var from = _keys[i - 1];
                return from.value + (_keys[i].value - from.value) * (time - from.time) / (_keys[i].time - from.time);
            }
        }
        return _keys[_keys.Length - 1].value;
    }
}
