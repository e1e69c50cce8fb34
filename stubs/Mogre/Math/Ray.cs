// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A half line from Origin along Direction.</summary>
    public class Ray
    {
        private Vector3 mOrigin = Vector3.ZERO;
        private Vector3 mDirection = Vector3.UNIT_Z;

        internal Ray() { }

        public Vector3 Origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 Direction { get { return mDirection; } set { mDirection = value; } }

        public Vector3 GetPoint(float t) { return mOrigin + mDirection * t; }

        public Pair<bool, float> Intersects(Plane p)
        {
            float denom = p.normal.DotProduct(mDirection);
            // float.Epsilon is the smallest positive float, about 1.4e-45, so here almost no
            // direction counts as parallel to the plane. Ogre compares with the float machine
            // epsilon, about 1.2e-7.
            if (System.Math.Abs(denom) < float.Epsilon)
                return new Pair<bool, float>(false, 0f);
            float t = -(p.normal.DotProduct(mOrigin) + p.d) / denom;
            return new Pair<bool, float>(t >= 0f, t);
        }

        /// <summary>Slab test; the distance is 0 when the origin is inside the box.</summary>
        internal Pair<bool, float> Intersects(AxisAlignedBox box)
        {
            if (box.IsNull) return new Pair<bool, float>(false, 0f);
            float tMin = 0f, tMax = float.PositiveInfinity;
            Vector3 min = box.Minimum, max = box.Maximum;
            for (int i = 0; i < 3; i++)
            {
                float o = mOrigin[i], dir = mDirection[i];
                if (System.Math.Abs(dir) < 1e-12f)
                {
                    if (o < min[i] || o > max[i]) return new Pair<bool, float>(false, 0f);
                    continue;
                }
                float t1 = (min[i] - o) / dir, t2 = (max[i] - o) / dir;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return new Pair<bool, float>(false, 0f);
            }
            return new Pair<bool, float>(true, tMin);
        }
    }
}
