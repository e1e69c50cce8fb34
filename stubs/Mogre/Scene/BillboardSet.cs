// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>One billboard of a set: position, own size (or the set's default).</summary>
    public class Billboard
    {
        private float mWidth, mHeight;

        internal Billboard(BillboardSet owner, Vector3 position)
        {
            ParentSet = owner;
            Position = position;
        }

        internal BillboardSet ParentSet { get; private set; }
        public Vector3 Position { get; private set; }
        internal bool HasOwnDimensions { get; private set; }
        internal float Width { get { return HasOwnDimensions ? mWidth : ParentSet.DefaultWidth; } }
        internal float Height { get { return HasOwnDimensions ? mHeight : ParentSet.DefaultHeight; } }

        public void SetDimensions(float width, float height)
        {
            HasOwnDimensions = true;
            mWidth = width;
            mHeight = height;
        }
    }

    /// <summary>A set of billboards sharing a material; bounds cover the billboards' positions and sizes.</summary>
    public class BillboardSet : MovableObject
    {
        private readonly List<Billboard> mBillboards = new List<Billboard>();
        private string mMaterialName = "BaseWhite";

        public BillboardSet(string name, uint poolSize = 20, bool externalDataSource = false) : base(name)
        {
            DefaultWidth = 100f;
            DefaultHeight = 100f;
            BillboardOrigin = BillboardOrigin.BBO_CENTER;
        }

        public override string MovableType { get { return "BillboardSet"; } }

        /// <summary>The material name; setting a name no material has is an error, as in Ogre.</summary>
        public string MaterialName
        {
            get { return mMaterialName; }
            set { mMaterialName = MaterialManager.Singleton.RequireName(value, "BillboardSet::setMaterialName"); }
        }
        public BillboardOrigin BillboardOrigin { get; set; }
        public bool CullIndividually { get; set; }
        public bool UseAccurateFacing { get; set; }
        internal float DefaultWidth { get; set; }
        internal float DefaultHeight { get; set; }

        public void SetDefaultDimensions(float width, float height)
        {
            DefaultWidth = width;
            DefaultHeight = height;
        }

        /// <summary>A new billboard (the pool grows as needed).</summary>
        public Billboard CreateBillboard(Vector3 position)
        {
            Billboard b = new Billboard(this, position);
            mBillboards.Add(b);
            return b;
        }

        public Billboard CreateBillboard(float x, float y, float z) { return CreateBillboard(new Vector3(x, y, z)); }
        public Billboard CreateBillboard(float x, float y, float z, ColourValue colour) { return CreateBillboard(new Vector3(x, y, z)); }

        public void Clear() { mBillboards.Clear(); }

        public override AxisAlignedBox BoundingBox
        {
            get
            {
                AxisAlignedBox box = new AxisAlignedBox();
                foreach (Billboard b in mBillboards)
                {
                    float r = System.Math.Max(b.Width, b.Height);
                    Vector3 adjust = new Vector3(r, r, r);
                    box.Merge(b.Position - adjust);
                    box.Merge(b.Position + adjust);
                }
                return box;
            }
        }
    }
}
