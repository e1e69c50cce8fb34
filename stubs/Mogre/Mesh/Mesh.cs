// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A mesh: sub-meshes, shared vertices, bounds, skeleton link, poses and animations.</summary>
    public class Mesh : ResourcePtr
    {
        public class SubMeshIterator : Implementation.VectorIterator<SubMesh>
        {
            internal SubMeshIterator(IEnumerable<SubMesh> items) : base(items) { }
        }

        public class PoseIterator : Implementation.VectorIterator<Pose>
        {
            internal PoseIterator(IEnumerable<Pose> items) : base(items) { }
        }

        public VertexData sharedVertexData;

        private readonly List<SubMesh> mSubMeshes = new List<SubMesh>();
        private readonly PoseList mPoses = new PoseList();
        private readonly NameMap<Animation> mAnimations = new NameMap<Animation>();
        private AxisAlignedBox mBounds = new AxisAlignedBox();
        private string mSkeletonName = "";

        internal Mesh(string name, string group) : base(name, group) { }

        /// <summary>True while the mesh stands for a unit cube because its file's contents are not read.</summary>
        internal bool IsPlaceholder { get; set; }

        public AxisAlignedBox Bounds { get { return mBounds; } }

        internal void _setBounds(AxisAlignedBox bounds)
        {
            mBounds = new AxisAlignedBox(bounds);
        }

        // ---- sub-meshes ----

        internal SubMesh CreateSubMesh()
        {
            SubMesh sm = new SubMesh(this);
            mSubMeshes.Add(sm);
            return sm;
        }

        public ushort NumSubMeshes { get { return (ushort)mSubMeshes.Count; } }
        public SubMesh GetSubMesh(ushort index) { return mSubMeshes[index]; }
        public SubMeshIterator GetSubMeshIterator() { return new SubMeshIterator(mSubMeshes); }

        public bool IsEdgeListBuilt { get; internal set; }

        // ---- skeleton ----

        internal string SkeletonName
        {
            get { return mSkeletonName; }
            set { mSkeletonName = value ?? ""; }
        }

        internal bool HasSkeleton { get { return mSkeletonName.Length > 0; } }

        internal Skeleton Skeleton
        {
            get { return HasSkeleton ? SkeletonManager.Singleton.Load(mSkeletonName, Group) : null; }
        }

        // ---- poses ----

        internal Pose CreatePose(ushort target, string name = "")
        {
            Pose p = new Pose(target, name);
            mPoses.Add(p);
            return p;
        }

        public PoseList GetPoseList() { return mPoses; }
        public Pose GetPose(ushort index) { return mPoses[index]; }
        public PoseIterator GetPoseIterator() { return new PoseIterator(mPoses); }

        // ---- animations ----

        public Animation CreateAnimation(string name, float length)
        {
            return mAnimations.Add(name, new Animation(name, length), "An animation with the name " + name + " already exists", "Mesh::createAnimation");
        }

        internal ushort NumAnimations { get { return (ushort)mAnimations.Count; } }
        internal Animation GetAnimation(ushort index) { return mAnimations[index]; }
        public bool HasAnimation(string name) { return mAnimations.Contains(name); }
        public Animation GetAnimation(string name) { return mAnimations.Get(name, "No animation entry found named " + name, "Mesh::getAnimation"); }
        internal bool HasVertexAnimation { get { return mAnimations.Values.Exists(a => a.NumVertexTracks > 0); } }

        /// <summary>A copy under another name (geometry buffers shared, sub-mesh settings copied).</summary>
        public MeshPtr Clone(string newName, string newGroup = "")
        {
            MeshPtr copy = MeshManager.Singleton.CreateManual(newName, newGroup.Length > 0 ? newGroup : Group);
            // Vertex and index data are handed over as the same objects, while Ogre's clone copies
            // them, so a change to a buffer in the copy shows in this mesh too.
            copy.sharedVertexData = sharedVertexData;
            foreach (SubMesh sm in mSubMeshes)
            {
                SubMesh c = copy.CreateSubMesh();
                c.MaterialName = sm.MaterialName;
                c.useSharedVertices = sm.useSharedVertices;
                c.vertexData = sm.vertexData;
                c.indexData = sm.indexData;
                c.operationType = sm.operationType;
            }
            copy._setBounds(mBounds);
            copy.mSkeletonName = mSkeletonName;
            copy.IsPlaceholder = IsPlaceholder;
            // The copy holds the same Pose and Animation objects as this mesh, while Ogre's clone
            // makes copies of its poses and animations.
            copy.mPoses.AddRange(mPoses);
            foreach (Animation a in mAnimations.Values) copy.mAnimations.Add(a.Name, a, null, null);
            return copy;
        }
    }

    /// <summary>The handle callers hold on a mesh (the mesh itself here).</summary>
    public class MeshPtr : Mesh
    {
        internal MeshPtr(string name, string group) : base(name, group) { }
    }
}
