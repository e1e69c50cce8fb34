// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A bone of a skeleton (a node with a handle).</summary>
    public class Bone : Node
    {
        internal Bone(string name, ushort handle) : base(name) { Handle = handle; }

        internal ushort Handle { get; private set; }
    }

    /// <summary>A point on a bone that an object is attached to; its world transform goes through the entity's node.</summary>
    public class TagPoint : Bone
    {
        internal TagPoint(Entity parentEntity) : base(null, 0) { ParentEntity = parentEntity; }

        internal Entity ParentEntity { get; private set; }
        internal MovableObject ChildObject { get; set; }

        internal override void _getWorldTransform(out Vector3 position, out Quaternion orientation, out Vector3 scale)
        {
            Vector3 pos = _getDerivedPosition(), sc = _getDerivedScale();
            Quaternion ori = _getDerivedOrientation();
            SceneNode node = ParentEntity.ParentSceneNode;
            if (node == null)
            {
                position = pos; orientation = ori; scale = sc;
                return;
            }
            Vector3 npos, nscale;
            Quaternion nori;
            node._getWorldTransform(out npos, out nori, out nscale);
            position = nori * (nscale * pos) + npos;
            orientation = nori * ori;
            scale = nscale * sc;
        }
    }

    /// <summary>A skeleton: bones (by handle and name) and animations.</summary>
    public class Skeleton : ResourcePtr
    {
        public class BoneIterator : Implementation.VectorIterator<Bone>
        {
            internal BoneIterator(IEnumerable<Bone> items) : base(items) { }
        }

        private readonly NameMap<Bone> mBones = new NameMap<Bone>();
        internal readonly NameMap<Animation> mAnimations = new NameMap<Animation>();

        internal Skeleton(string name, string group) : base(name, group) { }

        internal Bone CreateBone(string name, ushort handle)
        {
            // Only the name is checked for a clash here. Ogre's createBone also refuses a handle
            // that is already in use or that reaches its bone limit (OGRE_MAX_NUM_BONES).
            return mBones.Add(name, new Bone(name, handle), "A bone with the name " + name + " already exists", "Skeleton::createBone");
        }

        internal Bone GetBone(ushort handle) { return mBones.Values.Find(b => b.Handle == handle); }

        internal Bone GetBone(string name) { return mBones.Get(name, "Bone named '" + name + "' not found.", "Skeleton::getBone"); }

        public BoneIterator GetBoneIterator() { return new BoneIterator(mBones.Values); }

        internal Animation CreateAnimation(string name, float length)
        {
            return mAnimations.Add(name, new Animation(name, length), "An animation with the name " + name + " already exists", "Skeleton::createAnimation");
        }

        public ushort NumAnimations { get { return (ushort)mAnimations.Count; } }
        public Animation GetAnimation(ushort index) { return mAnimations[index]; }
        public Animation GetAnimation(string name) { return mAnimations.Get(name, "No animation entry found named " + name, "Skeleton::getAnimation"); }
        internal List<Animation> Animations { get { return mAnimations.Values; } }
        internal bool HasAnimation(string name) { return mAnimations.Contains(name); }
    }

    /// <summary>An entity's own copy of a skeleton's bones (same names, handles, hierarchy and pose); animations are shared.</summary>
    public class SkeletonInstance : Skeleton
    {
        internal SkeletonInstance(Skeleton master) : base(master.Name, master.Group)
        {
            foreach (Bone b in master.GetBoneIterator())
            {
                Bone copy = CreateBone(b.Name, b.Handle);
                copy.Position = b.Position;
                copy.Orientation = b.Orientation;
                copy.SetScale(b.GetScale());
                copy.SetInitialState();
            }
            foreach (Bone b in master.GetBoneIterator())
                if (b.Parent is Bone) GetBone(b.Parent.Name).AddChild(GetBone(b.Name));
            foreach (Animation a in master.Animations) mAnimations.Add(a.Name, a, null, null);
        }
    }

    /// <summary>Skeletons by name, read from their files (see SkeletonSerializer).</summary>
    internal class SkeletonManager : ResourceManager
    {
        private static SkeletonManager sSingleton;

        internal SkeletonManager() { sSingleton = this; }

        /// <summary>
        /// The first use creates the manager here, since the constructor stores itself as the
        /// singleton. In Ogre the manager is made by Root, and getSingleton asserts that it exists
        /// rather than creating one.
        /// </summary>
        internal static SkeletonManager Singleton { get { return sSingleton ?? new SkeletonManager(); } }

        internal Skeleton GetByName(string name) { return (Skeleton)Find(name); }

        internal Skeleton Load(string name, string group)
        {
            Skeleton skel = GetByName(name);
            if (skel != null) return skel;
            LogManager.Singleton.LogMessage("Skeleton: Loading " + name);
            using (DataStreamPtr stream = ResourceGroupManager.Singleton.OpenResource(name, group))
            {
                skel = new Skeleton(name, group);
                new SkeletonSerializer().ImportSkeleton(stream, skel);
            }
            Register(skel).Load();
            return skel;
        }
    }
}
