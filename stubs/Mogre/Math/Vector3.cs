// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A 3D vector of floats.</summary>
    [System.Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static readonly Vector3 ZERO = new Vector3(0, 0, 0);
        public static readonly Vector3 UNIT_X = new Vector3(1, 0, 0);
        public static readonly Vector3 UNIT_Y = new Vector3(0, 1, 0);
        public static readonly Vector3 UNIT_Z = new Vector3(0, 0, 1);
        internal static readonly Vector3 NEGATIVE_UNIT_Z = new Vector3(0, 0, -1);
        public static readonly Vector3 UNIT_SCALE = new Vector3(1, 1, 1);

        /// <summary>
        /// Any index other than 0 or 1, including negative or out-of-range ones, gives z here with
        /// no range check. Ogre's operator[] asserts that the index is below 3.
        /// </summary>
        internal float this[int i] { get { return i == 0 ? x : (i == 1 ? y : z); } }

        public float Length { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }
        internal float SquaredLength { get { return x * x + y * y + z * z; } }

        public float DotProduct(Vector3 v) { return x * v.x + y * v.y + z * v.z; }
        public Vector3 CrossProduct(Vector3 v) { return new Vector3(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x); }

        /// <summary>Normalises in place and returns the former length.</summary>
        public float Normalise()
        {
            float len = Length;
            if (len > 1e-08f) { float inv = 1f / len; x *= inv; y *= inv; z *= inv; }
            return len;
        }

        public Vector3 NormalisedCopy { get { Vector3 v = this; v.Normalise(); return v; } }

        public Vector3 Perpendicular
        {
            get
            {
                Vector3 perp = CrossProduct(UNIT_X);
                if (perp.SquaredLength < 1e-06f * 1e-06f) perp = CrossProduct(UNIT_Y);
                perp.Normalise();
                return perp;
            }
        }

        internal void MakeFloor(Vector3 v) { if (v.x < x) x = v.x; if (v.y < y) y = v.y; if (v.z < z) z = v.z; }
        internal void MakeCeil(Vector3 v) { if (v.x > x) x = v.x; if (v.y > y) y = v.y; if (v.z > z) z = v.z; }

        /// <summary>The shortest arc rotation that turns this direction onto dest.</summary>
        public Quaternion GetRotationTo(Vector3 dest)
        {
            Vector3 v0 = NormalisedCopy, v1 = dest.NormalisedCopy;
            float d = v0.DotProduct(v1);
            if (d >= 1f) return Quaternion.IDENTITY;
            if (d < 1e-6f - 1f)
            {
                Vector3 axis = UNIT_X.CrossProduct(this);
                if (axis.SquaredLength < 1e-12f) axis = UNIT_Y.CrossProduct(this);
                axis.Normalise();
                return new Quaternion(new Radian(Math.PI), axis);
            }
            float s = (float)System.Math.Sqrt((1 + d) * 2);
            Vector3 c = v0.CrossProduct(v1);
            Quaternion q = new Quaternion(s * 0.5f, c.x / s, c.y / s, c.z / s);
            q.Normalise();
            return q;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
        public static Vector3 operator /(Vector3 a, float f) { float inv = 1f / f; return new Vector3(a.x * inv, a.y * inv, a.z * inv); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector3 && (Vector3)obj == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }
}
