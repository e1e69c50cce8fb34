// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    /// <summary>
    /// A collision shape, held as points in its own space (box corners, hull vertices, mesh
    /// vertices); its bounds at a body's pose are the bounds of those points moved to the pose.
    /// </summary>
    public abstract class Collision : IDisposable
    {
        internal Vector3[] mPoints = new Vector3[0];

        protected Collision(World world) { }

        /// <summary>Points in shape space, placed by a local orientation and offset.</summary>
        protected void SetPoints(IList<Vector3> points, Quaternion orient, Vector3 pos)
        {
            mPoints = new Vector3[points.Count];
            for (int i = 0; i < mPoints.Length; i++) mPoints[i] = orient * points[i] + pos;
        }

        internal void GetWorldBounds(Vector3 position, Quaternion orientation, out Vector3 min, out Vector3 max)
        {
            min = max = position;
            for (int i = 0; i < mPoints.Length; i++)
            {
                Vector3 p = orientation * mPoints[i] + position;
                if (i == 0) { min = max = p; continue; }
                min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
                max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
            }
        }

        /// <summary>The 8 corners of the box min..max.</summary>
        internal static Vector3[] Corners(Vector3 min, Vector3 max)
        {
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; i++)
                c[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            return c;
        }

        public void Dispose() { }
    }

    /// <summary>Inertia of solid shapes about their centre.</summary>
    public static class MomentOfInertia
    {
        public static Vector3 CalcBoxSolid(float mass, Vector3 size)
        {
            Vector3 s = size * size;
            return new Vector3(s.y + s.z, s.x + s.z, s.x + s.y) * (mass / 12f);
        }

        /// <summary>size holds the three radii.</summary>
        public static Vector3 CalcEllipsoidSolid(float mass, Vector3 size)
        {
            Vector3 s = size * size;
            return new Vector3(s.y + s.z, s.x + s.z, s.x + s.y) * (mass / 5f);
        }
    }
}
