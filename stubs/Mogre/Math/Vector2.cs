// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A 2D vector of floats.</summary>
    [System.Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static readonly Vector2 ZERO = new Vector2(0, 0);

        public float Length { get { return (float)System.Math.Sqrt(x * x + y * y); } }
        public float CrossProduct(Vector2 v) { return x * v.y - y * v.x; }
        public Vector2 Perpendicular { get { return new Vector2(-y, x); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.x * s, a.y * s); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }
}
