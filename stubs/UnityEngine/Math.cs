// Stand-in for the Unity engine: vectors, rotations, Mathf and Random. Unity's axes: x right, y up, z forward.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        /// <summary>A vector too short to have a direction gives zero.</summary>
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Project(Vector3 vector, Vector3 onNormal)
        {
            float length = Dot(onNormal, onNormal);
            return length < 1e-10f ? zero : onNormal * (Dot(vector, onNormal) / length);
        }

        internal N.Vector3 Numerics => new N.Vector3(x, y, z);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
        Quaternion(N.Quaternion q) => this.q = q;

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.normalized.Numerics, angle * Mathf.PI / 180));

        /// <summary>Turns forward onto the direction, keeping up upward. A zero vector gives no turn.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 direction = forward.normalized;
            if (direction.magnitude == 0)
                return identity;
            return AngleAxis((float)(Math.Atan2(direction.x, direction.z) * 180 / Math.PI), Vector3.up)
                * AngleAxis((float)(-Math.Asin(direction.y) * 180 / Math.PI), Vector3.right);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp01(t)));

        /// <summary>The angle in degrees of the turn from a to b.</summary>
        public static float Angle(Quaternion a, Quaternion b) =>
            (float)(2 * Math.Acos(Math.Min(Math.Abs(N.Quaternion.Dot(a.q, b.q)), 1)) * 180 / Math.PI);

        internal static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));

        /// <summary>a * b turns by b, then by a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            N.Vector3 v = N.Vector3.Transform(point.Numerics, rotation.q);
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int RoundToInt(float f) => (int)Math.Round(f);

        /// <summary>Eases from one value to the other: slow at both ends.</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            return Lerp(from, to, t * t * (3 - 2 * t));
        }

        /// <summary>2-D gradient noise in 0..1: a hashed unit gradient at each whole-number corner.</summary>
        public static float PerlinNoise(float x, float y)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0, u = Fade(fx), v = Fade(fy);
            float bottom = Lerp(Gradient(x0, y0, fx, fy), Gradient(x0 + 1, y0, fx - 1, fy), u);
            float top = Lerp(Gradient(x0, y0 + 1, fx, fy - 1), Gradient(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
            // The result comes from this stub's own hash and is clamped to 0..1, so it differs
            // from Unity's PerlinNoise, which gives other values for the same point and can stray
            // slightly outside 0..1.
            return Clamp01(0.5f + Lerp(bottom, top, v) * 0.7071f);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        static float Gradient(int ix, int iy, float dx, float dy)
        {
            uint h = (uint)(ix * 374761393 + iy * 668265263);
            h = (h ^ (h >> 13)) * 1274126177;
            double angle = (h ^ (h >> 16)) / (double)uint.MaxValue * 2 * Math.PI;
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>max is included.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(random.Next() / (double)(int.MaxValue - 1));
    }
}
