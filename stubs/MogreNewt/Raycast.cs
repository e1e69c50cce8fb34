// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// rays hit the world-space bounds of the bodies.
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    /// <summary>Casts a segment from start to end through the world; hits sorted nearest first.</summary>
    public class BasicRaycast : IDisposable
    {
        /// <summary>A hit: the body and the distance as a fraction of the segment.</summary>
        public class BasicRaycastInfo
        {
            public Body mBody;
            public float mDistance;
        }

        private readonly List<BasicRaycastInfo> mHits = new List<BasicRaycastInfo>();

        public BasicRaycast(World world, Vector3 start, Vector3 end)
        {
            Vector3 dir = end - start;
            foreach (Body body in world.mBodies)
            {
                Vector3 min, max;
                body.GetBounds(out min, out max);
                float enter = 0, leave = 1;
                bool hit = true;
                for (int a = 0; a < 3 && hit; a++)
                {
                    float s = Get(start, a), d = Get(dir, a), lo = Get(min, a), hi = Get(max, a);
                    if (System.Math.Abs(d) < 1e-9f) { hit = s >= lo && s <= hi; continue; }
                    float t0 = (lo - s) / d, t1 = (hi - s) / d;
                    if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
                    enter = System.Math.Max(enter, t0);
                    leave = System.Math.Min(leave, t1);
                    hit = enter <= leave;
                }
                if (hit) mHits.Add(new BasicRaycastInfo { mBody = body, mDistance = enter });
            }
            mHits.Sort((x, y) => x.mDistance.CompareTo(y.mDistance));
        }

        private static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        public int HitCount { get { return mHits.Count; } }

        public BasicRaycastInfo GetInfoAt(int index) { return mHits[index]; }

        public void Dispose() { }
    }
}
