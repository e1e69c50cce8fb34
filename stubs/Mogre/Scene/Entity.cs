// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An instance of a mesh in the scene: sub-entities with materials, bounds, animation states, bones.</summary>
    public class Entity : MovableObject
    {
        private readonly MeshPtr mMesh;
        private readonly List<SubEntity> mSubEntities = new List<SubEntity>();
        private readonly AnimationStateSet mAnimationStates;
        private readonly SkeletonInstance mSkeleton;
        private readonly List<TagPoint> mTagPoints = new List<TagPoint>();

        internal Entity(string name, MeshPtr mesh) : base(name)
        {
            mMesh = mesh;
            foreach (SubMesh sm in mesh.GetSubMeshIterator()) mSubEntities.Add(new SubEntity(this, sm));
            mAnimationStates = new AnimationStateSet();
            if (mesh.HasSkeleton)
            {
                mSkeleton = new SkeletonInstance(mesh.Skeleton);
                foreach (Animation anim in mSkeleton.Animations) mAnimationStates.CreateAnimationState(anim.Name, 0f, anim.Length);
            }
            for (ushort i = 0; i < mesh.NumAnimations; i++)
            {
                Animation anim = mesh.GetAnimation(i);
                mAnimationStates.CreateAnimationState(anim.Name, 0f, anim.Length);
            }
        }

        public override string MovableType { get { return "Entity"; } }

        public MeshPtr GetMesh() { return mMesh; }

        /// <summary>Poses the entity's own bones from its enabled skeletal animation states (tracks are matched by bone handle).</summary>
        internal void _updateAnimation()
        {
            if (mSkeleton == null) return;
            // Only skeletal states are applied in this stub. Ogre's Entity also applies vertex and
            // pose animation states from the mesh, and those are ignored here.
            List<AnimationState> enabled = mAnimationStates.EnabledStates.FindAll(s => mSkeleton.HasAnimation(s.AnimationName));
            if (enabled.Count == 0) return;
            foreach (Bone b in mSkeleton.GetBoneIterator()) b.ResetToInitialState();
            foreach (AnimationState state in enabled)
                foreach (NodeAnimationTrack t in mSkeleton.GetAnimation(state.AnimationName).NodeTracks)
                    t.ApplyToNode(mSkeleton.GetBone(t.Handle), state.TimePosition, state.Weight);
        }

        /// <summary>
        /// These bounds are the mesh bounds alone. Ogre also merges in the bounds of objects
        /// attached to bones, so attached objects do not enlarge this box.
        /// </summary>
        public override AxisAlignedBox BoundingBox { get { return new AxisAlignedBox(mMesh.Bounds); } }

        /// <summary>Sets the material of every sub-entity (the name is kept even when no such material exists, as Ogre does).</summary>
        public void SetMaterialName(string name)
        {
            foreach (SubEntity se in mSubEntities) se.SetMaterialName(name);
        }

        public bool NormaliseNormals { get; set; }
        public bool DisplaySkeleton { get; set; }

        // ---- skeleton ----

        public bool HasSkeleton { get { return mSkeleton != null; } }
        public SkeletonInstance Skeleton { get { return mSkeleton; } }
        public bool HasVertexAnimation { get { return mMesh.HasVertexAnimation; } }

        public TagPoint AttachObjectToBone(string boneName, MovableObject obj)
        {
            if (mSkeleton == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "This entity's mesh has no skeleton to attach object to.", "Entity::attachObjectToBone");
            if (obj.IsAttached)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Object already attached to a sceneNode or a Bone", "Entity::attachObjectToBone");
            // Ogre also rejects an object whose name matches one already attached to this entity;
            // this stub makes no such name check.
            Bone bone = mSkeleton.GetBone(boneName);
            TagPoint tp = new TagPoint(this);
            bone.AddChild(tp);
            mTagPoints.Add(tp);
            tp.ChildObject = obj;
            obj._notifyAttached(tp);
            return tp;
        }

        public void DetachObjectFromBone(MovableObject obj)
        {
            TagPoint tp = mTagPoints.Find(t => t.ChildObject == obj);
            if (tp == null) return;
            mTagPoints.Remove(tp);
            if (tp.Parent != null) tp.Parent.RemoveChild(tp);
            obj._notifyAttached(null);
        }

        // ---- animation ----

        public AnimationStateSet AllAnimationStates { get { return mAnimationStates; } }

        /// <summary>The named state; a placeholder mesh (contents not read) gets the state made on first request.</summary>
        public AnimationState GetAnimationState(string name)
        {
            // In Ogre, an unknown state name throws ERR_ITEM_NOT_FOUND. Creating the state on
            // demand for a placeholder mesh is behaviour of this stub only.
            if (!mAnimationStates.HasAnimationState(name) && mMesh.IsPlaceholder)
                return mAnimationStates.CreateAnimationState(name, 0f, 0f);
            return mAnimationStates.GetAnimationState(name);
        }
    }

    /// <summary>The part of an entity drawn with one sub-mesh's geometry and one material.</summary>
    internal class SubEntity
    {
        internal SubEntity(Entity parent, SubMesh subMesh)
        {
            Parent = parent;
            MaterialName = subMesh.MaterialName;
        }

        internal Entity Parent { get; private set; }
        public string MaterialName { get; private set; }

        public void SetMaterialName(string name)
        {
            MaterialName = name;
            if (MaterialManager.Singleton.GetByName(name) == null)
                LogManager.Singleton.LogMessage("Can't assign material " + name + " to SubEntity of " + Parent.Name + " because this Material does not exist. Have you forgotten to define it in a .material script?");
        }
    }
}
