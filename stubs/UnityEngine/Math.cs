// Stand-in for the Unity engine: vectors, rotation, colour, Mathf and Random, with only the members the game's scripts and the example call.
using System;

namespace UnityEngine {

    public struct Vector2 {

        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero {
            get { return new Vector2(0, 0); }
        }

        public float sqrMagnitude {
            get { return x * x + y * y; }
        }

        public float magnitude {
            get { return (float)Math.Sqrt(sqrMagnitude); }
        }

        public Vector2 normalized {
            get {
                var result = this;
                result.Normalize();
                return result;
            }
        }

        public void Normalize() {
            var length = magnitude;
            this = length > 1e-5f ? this / length : zero;
        }

        public static float Distance(Vector2 a, Vector2 b) {
            return (a - b).magnitude;
        }

        public static Vector2 ClampMagnitude(Vector2 vector, float maxLength) {
            return vector.sqrMagnitude > maxLength * maxLength ? vector.normalized * maxLength : vector;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float d) {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator /(Vector2 a, float d) {
            return new Vector2(a.x / d, a.y / d);
        }

        /// <summary>
        /// This comparison is exact; Unity's Vector2 == treats vectors closer than a small
        /// tolerance as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2 a, Vector2 b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            return other is Vector2 vector && this == vector;
        }

        public override int GetHashCode() {
            return x.GetHashCode() ^ y.GetHashCode() << 2;
        }

        public override string ToString() {
            return "(" + x + ", " + y + ")";
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion {

        public Vector3 eulerAngles;

        /// <summary>
        /// Unity turns the angles into a rotation and reads eulerAngles back in the range 0 to 360
        /// degrees; this stub keeps the three numbers as given.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color {

        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Min(float a, float b) {
            return Math.Min(a, b);
        }

        public static int Min(int a, int b) {
            return Math.Min(a, b);
        }

        public static int Max(int a, int b) {
            return Math.Max(a, b);
        }

        public static int RoundToInt(float f) {
            return (int)Math.Round(f);
        }
    }

    public static class Random {

        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }
}
