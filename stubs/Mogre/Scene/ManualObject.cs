// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>Geometry built in code, in sections of one material each; its bounds come from the positions given.</summary>
    public class ManualObject : MovableObject
    {
        /// <summary>One Begin/End block: material, operation type and the vertex data given.</summary>
        public class ManualObjectSection
        {
            internal readonly List<Vector3> Positions = new List<Vector3>();
            internal readonly List<Vector3> Normals = new List<Vector3>();
            internal readonly List<Vector3> TextureCoords = new List<Vector3>();
            internal readonly List<uint> Indices = new List<uint>();

            internal ManualObjectSection(string materialName, RenderOperation.OperationTypes opType)
            {
                MaterialName = materialName;
                OperationType = opType;
            }

            internal string MaterialName { get; set; }
            internal RenderOperation.OperationTypes OperationType { get; private set; }
        }

        private readonly List<ManualObjectSection> mSections = new List<ManualObjectSection>();
        private ManualObjectSection mCurrent;
        private readonly AxisAlignedBox mBounds = new AxisAlignedBox();

        public ManualObject(string name) : base(name) { }

        public override string MovableType { get { return "ManualObject"; } }
        public override AxisAlignedBox BoundingBox { get { return new AxisAlignedBox(mBounds); } }

        /// <summary>
        /// The estimate is ignored here. In Ogre it only sizes the first vertex buffers, so the
        /// built geometry comes out the same.
        /// </summary>
        public void EstimateVertexCount(uint vcount) { }

        public void Begin(string materialName, RenderOperation.OperationTypes opType = RenderOperation.OperationTypes.OT_TRIANGLE_LIST)
        {
            if (mCurrent != null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "You cannot call begin() again until after you call end()", "ManualObject::begin");
            if (MaterialManager.Singleton.GetByName(materialName) == null)
                LogManager.Singleton.LogMessage("Can't assign material " + materialName + " to the ManualObject " + Name + " because this Material does not exist. Have you forgotten to define it in a .material script?");
            mCurrent = new ManualObjectSection(materialName, opType);
        }

        private ManualObjectSection Current
        {
            get
            {
                if (mCurrent == null)
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "You must call begin() before this method", "ManualObject");
                return mCurrent;
            }
        }

        public void Position(Vector3 pos)
        {
            Current.Positions.Add(pos);
            mBounds.Merge(pos);
        }

        public void Normal(Vector3 norm) { Current.Normals.Add(norm); }
        public void TextureCoord(float u, float v) { Current.TextureCoords.Add(new Vector3(u, v, 0)); }
        internal void Index(uint idx) { Current.Indices.Add(idx); }
        /// <summary>
        /// Ogre throws ERR_INVALIDPARAMS unless the current section is a triangle list. This stub
        /// adds the three indices whatever the section's operation type is.
        /// </summary>
        public void Triangle(uint i1, uint i2, uint i3) { Index(i1); Index(i2); Index(i3); }

        public ManualObjectSection End()
        {
            ManualObjectSection section = Current;
            mCurrent = null;
            if (section.Positions.Count == 0) return null;
            mSections.Add(section);
            return section;
        }

        public void SetMaterialName(uint subIndex, string name)
        {
            if (subIndex >= mSections.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Index out of bounds!", "ManualObject::setMaterialName");
            mSections[(int)subIndex].MaterialName = name;
        }
    }
}
