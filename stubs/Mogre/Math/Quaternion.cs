// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A rotation as a unit quaternion (w, x, y, z).</summary>
    [System.Serializable]
    public struct Quaternion
    {
        public float w, x, y, z;

        public Quaternion(float w, float x, float y, float z) { this.w = w; this.x = x; this.y = y; this.z = z; }
        public Quaternion(Radian angle, Vector3 axis) { w = x = y = z = 0; FromAngleAxis(angle, axis); }
        internal Quaternion(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis) { w = x = y = z = 0; FromAxes(xAxis, yAxis, zAxis); }

        public static readonly Quaternion IDENTITY = new Quaternion(1, 0, 0, 0);
        public static readonly Quaternion ZERO = new Quaternion(0, 0, 0, 0);

        public void FromAngleAxis(Radian angle, Vector3 axis)
        {
            float half = 0.5f * angle.ValueRadians;
            float s = (float)System.Math.Sin(half);
            w = (float)System.Math.Cos(half);
            x = s * axis.x; y = s * axis.y; z = s * axis.z;
        }

        /// <summary>Rotation matrix, rows by columns.</summary>
        internal float[,] ToMatrix()
        {
            float tx = x + x, ty = y + y, tz = z + z;
            float twx = tx * w, twy = ty * w, twz = tz * w;
            float txx = tx * x, txy = ty * x, txz = tz * x;
            float tyy = ty * y, tyz = tz * y, tzz = tz * z;
            return new float[,] {
                { 1f - (tyy + tzz), txy - twz, txz + twy },
                { txy + twz, 1f - (txx + tzz), tyz - twx },
                { txz - twy, tyz + twx, 1f - (txx + tyy) } };
        }

        internal void FromMatrix(float[,] m)
        {
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0f)
            {
                float root = (float)System.Math.Sqrt(trace + 1f);
                w = 0.5f * root;
                root = 0.5f / root;
                x = (m[2, 1] - m[1, 2]) * root;
                y = (m[0, 2] - m[2, 0]) * root;
                z = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = next[i], k = next[j];
                float root = (float)System.Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                float[] q = new float[3];
                q[i] = 0.5f * root;
                root = 0.5f / root;
                w = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
                x = q[0]; y = q[1]; z = q[2];
            }
        }

        internal void FromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            FromMatrix(new float[,] {
                { xAxis.x, yAxis.x, zAxis.x },
                { xAxis.y, yAxis.y, zAxis.y },
                { xAxis.z, yAxis.z, zAxis.z } });
        }

        public void ToAxes(out Vector3 xAxis, out Vector3 yAxis, out Vector3 zAxis)
        {
            float[,] m = ToMatrix();
            xAxis = new Vector3(m[0, 0], m[1, 0], m[2, 0]);
            yAxis = new Vector3(m[0, 1], m[1, 1], m[2, 1]);
            zAxis = new Vector3(m[0, 2], m[1, 2], m[2, 2]);
        }

        internal float Norm { get { return w * w + x * x + y * y + z * z; } }
        internal float Dot(Quaternion q) { return w * q.w + x * q.x + y * q.y + z * q.z; }

        internal float Normalise()
        {
            float len = Norm;
            float f = 1f / (float)System.Math.Sqrt(len);
            w *= f; x *= f; y *= f; z *= f;
            return len;
        }

        public Quaternion Inverse()
        {
            float norm = Norm;
            if (norm > 0f)
            {
                float inv = 1f / norm;
                return new Quaternion(w * inv, -x * inv, -y * inv, -z * inv);
            }
            return ZERO;
        }

        internal static Quaternion Slerp(float t, Quaternion p, Quaternion q, bool shortestPath = false)
        {
            float cos = p.Dot(q);
            Quaternion r = q;
            if (cos < 0f && shortestPath) { cos = -cos; r = -q; }
            if (System.Math.Abs(cos) < 1f - 1e-03f)
            {
                float sin = (float)System.Math.Sqrt(1f - cos * cos);
                float angle = (float)System.Math.Atan2(sin, cos);
                float inv = 1f / sin;
                float c0 = (float)System.Math.Sin((1f - t) * angle) * inv;
                float c1 = (float)System.Math.Sin(t * angle) * inv;
                return c0 * p + c1 * r;
            }
            Quaternion lerp = (1f - t) * p + t * r;
            lerp.Normalise();
            return lerp;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 qv = new Vector3(q.x, q.y, q.z);
            Vector3 uv = qv.CrossProduct(v);
            Vector3 uuv = qv.CrossProduct(uv);
            return v + uv * (2f * q.w) + uuv * 2f;
        }

        public static Quaternion operator *(float f, Quaternion q) { return new Quaternion(f * q.w, f * q.x, f * q.y, f * q.z); }
        public static Quaternion operator +(Quaternion a, Quaternion b) { return new Quaternion(a.w + b.w, a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Quaternion operator -(Quaternion q) { return new Quaternion(-q.w, -q.x, -q.y, -q.z); }

        public override string ToString() { return "(" + w + ", " + x + ", " + y + ", " + z + ")"; }
    }
}
