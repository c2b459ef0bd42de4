// Stand-in for the Unity engine (not available here): the vector math that src/ calls.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 left => new Vector2(-1, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public static Vector3 zero => new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * System.Math.Clamp(t, 0, 1);
        /// <summary>
        /// Prints only x and y, unlike Unity, whose Vector3 text also shows z.
        /// </summary>
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);

        public static float Repeat(float t, float length) => t - (float)System.Math.Floor(t / length) * length;
    }

    public struct Color
    {
        /// <summary>
        /// All zeros in this stub, unlike Unity's cyan (0, 1, 1, 1).
        /// </summary>
        public static Color cyan => new Color();
    }
}
