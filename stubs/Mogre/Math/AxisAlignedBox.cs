// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An axis-aligned box: null (empty), finite or infinite.</summary>
    public class AxisAlignedBox
    {
        internal enum Extent { EXTENT_NULL, EXTENT_FINITE, EXTENT_INFINITE }

        private Vector3 mMin = new Vector3(-0.5f, -0.5f, -0.5f);
        private Vector3 mMax = new Vector3(0.5f, 0.5f, 0.5f);
        private Extent mExtent = Extent.EXTENT_NULL;

        internal AxisAlignedBox() { }
        internal AxisAlignedBox(Vector3 min, Vector3 max) { SetExtents(min, max); }
        public AxisAlignedBox(float mx, float my, float mz, float Mx, float My, float Mz) { SetExtents(new Vector3(mx, my, mz), new Vector3(Mx, My, Mz)); }
        internal AxisAlignedBox(AxisAlignedBox other) { mMin = other.mMin; mMax = other.mMax; mExtent = other.mExtent; }

        public static AxisAlignedBox BOX_NULL { get { return new AxisAlignedBox(); } }
        public static AxisAlignedBox BOX_INFINITE { get { AxisAlignedBox b = new AxisAlignedBox(); b.SetInfinite(); return b; } }

        public Vector3 Minimum { get { return mMin; } set { mExtent = Extent.EXTENT_FINITE; mMin = value; } }
        public Vector3 Maximum { get { return mMax; } set { mExtent = Extent.EXTENT_FINITE; mMax = value; } }
        internal bool IsNull { get { return mExtent == Extent.EXTENT_NULL; } }
        internal bool IsFinite { get { return mExtent == Extent.EXTENT_FINITE; } }
        internal bool IsInfinite { get { return mExtent == Extent.EXTENT_INFINITE; } }
        public Vector3 Center { get { return (mMax + mMin) * 0.5f; } }
        public Vector3 Size { get { return mExtent == Extent.EXTENT_FINITE ? mMax - mMin : Vector3.ZERO; } }
        internal Vector3 HalfSize { get { return Size * 0.5f; } }

        internal void SetExtents(Vector3 min, Vector3 max) { mExtent = Extent.EXTENT_FINITE; mMin = min; mMax = max; }
        internal void SetNull() { mExtent = Extent.EXTENT_NULL; }
        internal void SetInfinite() { mExtent = Extent.EXTENT_INFINITE; }

        public float Volume()
        {
            if (mExtent == Extent.EXTENT_INFINITE) return float.PositiveInfinity;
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
            else if (mExtent == Extent.EXTENT_FINITE) { mMax.MakeCeil(point); mMin.MakeFloor(point); }
        }

        internal void Merge(AxisAlignedBox box)
        {
            if (box.mExtent == Extent.EXTENT_NULL || mExtent == Extent.EXTENT_INFINITE) return;
            if (box.mExtent == Extent.EXTENT_INFINITE) { mExtent = Extent.EXTENT_INFINITE; return; }
            if (mExtent == Extent.EXTENT_NULL) { SetExtents(box.mMin, box.mMax); return; }
            mMin.MakeFloor(box.mMin);
            mMax.MakeCeil(box.mMax);
        }

        internal bool Intersects(Vector3 v)
        {
            if (mExtent == Extent.EXTENT_NULL) return false;
            if (mExtent == Extent.EXTENT_INFINITE) return true;
            return v.x >= mMin.x && v.x <= mMax.x && v.y >= mMin.y && v.y <= mMax.y && v.z >= mMin.z && v.z <= mMax.z;
        }

        internal bool Intersects(AxisAlignedBox b)
        {
            if (IsNull || b.IsNull) return false;
            if (IsInfinite || b.IsInfinite) return true;
            return !(mMax.x < b.mMin.x || mMax.y < b.mMin.y || mMax.z < b.mMin.z || mMin.x > b.mMax.x || mMin.y > b.mMax.y || mMin.z > b.mMax.z);
        }

        /// <summary>The box around this box moved by a node's scale, rotation and position.</summary>
        internal AxisAlignedBox Transformed(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            AxisAlignedBox result = new AxisAlignedBox();
            if (mExtent != Extent.EXTENT_FINITE) { result.mExtent = mExtent; return result; }
            foreach (Vector3 corner in GetAllCorners())
                result.Merge(orientation * (corner * scale) + position);
            return result;
        }

        public override string ToString() { return "AxisAlignedBox(min=" + mMin + ", max=" + mMax + ")"; }
    }
}
