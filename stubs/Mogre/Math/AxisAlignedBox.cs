// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An axis-aligned box: null (empty) or finite.</summary>
    public class AxisAlignedBox
    {
        /// <summary>
        /// Only null and finite extents exist in this stub, while Ogre's box also has an infinite
        /// extent.
        /// </summary>
        internal enum Extent { EXTENT_NULL, EXTENT_FINITE }

        private Vector3 mMin = new Vector3(-0.5f, -0.5f, -0.5f);
        private Vector3 mMax = new Vector3(0.5f, 0.5f, 0.5f);
        private Extent mExtent = Extent.EXTENT_NULL;

        internal AxisAlignedBox() { }
        public AxisAlignedBox(float mx, float my, float mz, float Mx, float My, float Mz) { SetExtents(new Vector3(mx, my, mz), new Vector3(Mx, My, Mz)); }
        internal AxisAlignedBox(AxisAlignedBox other) { mMin = other.mMin; mMax = other.mMax; mExtent = other.mExtent; }

        public Vector3 Minimum { get { return mMin; } }
        public Vector3 Maximum { get { return mMax; } }
        internal bool IsNull { get { return mExtent == Extent.EXTENT_NULL; } }
        public Vector3 Center { get { return (mMax + mMin) * 0.5f; } }
        public Vector3 Size { get { return mExtent == Extent.EXTENT_FINITE ? mMax - mMin : Vector3.ZERO; } }

        /// <summary>
        /// This stub does not check that min is at most max on each axis, while Ogre asserts this
        /// in debug builds.
        /// </summary>
        internal void SetExtents(Vector3 min, Vector3 max) { mExtent = Extent.EXTENT_FINITE; mMin = min; mMax = max; }

        public float Volume()
        {
            Vector3 d = Size;
            return d.x * d.y * d.z;
        }

        /// <summary>The eight corners (Ogre's order).</summary>
        public Vector3[] GetAllCorners()
        {
            return new Vector3[] {
                mMin,
                new Vector3(mMin.x, mMax.y, mMin.z),
                new Vector3(mMax.x, mMax.y, mMin.z),
                new Vector3(mMax.x, mMin.y, mMin.z),
                mMax,
                new Vector3(mMin.x, mMax.y, mMax.z),
                new Vector3(mMin.x, mMin.y, mMax.z),
                new Vector3(mMax.x, mMin.y, mMax.z) };
        }

        internal void Merge(Vector3 point)
        {
            if (mExtent == Extent.EXTENT_NULL) SetExtents(point, point);
            else { mMax.MakeCeil(point); mMin.MakeFloor(point); }
        }

        /// <summary>The box around this box moved by a node's scale, rotation and position.</summary>
        internal AxisAlignedBox Transformed(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            AxisAlignedBox result = new AxisAlignedBox();
            if (mExtent == Extent.EXTENT_NULL) return result;
            foreach (Vector3 corner in GetAllCorners())
                result.Merge(orientation * (corner * scale) + position);
            return result;
        }

        public override string ToString() { return "AxisAlignedBox(min=" + mMin + ", max=" + mMax + ")"; }
    }
}
