// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A node of a scene manager's graph; movable objects attach to it.</summary>
    public class SceneNode : Node
    {
        public class ObjectIterator : Implementation.MapIterator<string, MovableObject>
        {
            internal ObjectIterator(IEnumerable<MovableObject> objects) : base(Pairs(objects, o => o.Name)) { }
        }

        private readonly SceneManager mCreator;
        private readonly List<MovableObject> mObjects = new List<MovableObject>();
        private bool mYawFixed;
        private Vector3 mYawFixedAxis = Vector3.UNIT_Y;

        internal SceneNode(SceneManager creator, string name) : base(name)
        {
            mCreator = creator;
        }

        public SceneManager Creator { get { return mCreator; } }
        public SceneNode ParentSceneNode { get { return Parent as SceneNode; } }
        public bool ShowBoundingBox { get; set; }

        /// <summary>True when the node hangs (through its parents) under the root scene node.</summary>
        internal bool IsInSceneGraph
        {
            get
            {
                Node n = this;
                while (n.Parent != null) n = n.Parent;
                return mCreator != null && n == mCreator.RootSceneNode;
            }
        }

        public SceneNode CreateChildSceneNode() { return CreateChildSceneNode(null, Vector3.ZERO, Quaternion.IDENTITY); }
        public SceneNode CreateChildSceneNode(string name) { return CreateChildSceneNode(name, Vector3.ZERO, Quaternion.IDENTITY); }
        public SceneNode CreateChildSceneNode(Vector3 translate) { return CreateChildSceneNode(null, translate, Quaternion.IDENTITY); }

        internal SceneNode CreateChildSceneNode(string name, Vector3 translate, Quaternion rotate)
        {
            SceneNode child = name == null ? mCreator.CreateSceneNode() : mCreator.CreateSceneNode(name);
            child.Position = translate;
            child.Orientation = rotate;
            AddChild(child);
            return child;
        }

        public void RemoveAndDestroyChild(string name)
        {
            SceneNode child = (SceneNode)GetChild(name);
            child.RemoveAndDestroyAllChildren();
            RemoveChild(child);
            mCreator.DestroySceneNode(child);
        }

        public void RemoveAndDestroyAllChildren()
        {
            foreach (Node c in Children)
            {
                SceneNode child = (SceneNode)c;
                child.RemoveAndDestroyAllChildren();
                RemoveChild(child);
                mCreator.DestroySceneNode(child);
            }
        }

        // ---- attached objects ----

        public void AttachObject(MovableObject obj)
        {
            if (obj.IsAttached)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS,
                    "Object already attached to a SceneNode or a Bone", "SceneNode::attachObject");
            mObjects.Add(obj);
            obj._notifyAttached(this);
        }

        public ushort NumAttachedObjects() { return (ushort)mObjects.Count; }

        public MovableObject GetAttachedObject(ushort index)
        {
            if (index >= mObjects.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Object index out of bounds.", "SceneNode::getAttachedObject");
            return mObjects[index];
        }

        public ObjectIterator GetAttachedObjectIterator() { return new ObjectIterator(mObjects); }

        public void DetachObject(MovableObject obj)
        {
            if (mObjects.Remove(obj)) obj._notifyAttached(null);
        }

        public void DetachAllObjects()
        {
            foreach (MovableObject obj in mObjects) obj._notifyAttached(null);
            mObjects.Clear();
        }

        public void SetVisible(bool visible, bool cascade = true)
        {
            foreach (MovableObject obj in mObjects) obj.Visible = visible;
            if (!cascade) return;
            foreach (Node c in Children)
            {
                SceneNode child = c as SceneNode;
                if (child != null) child.SetVisible(visible, true);
            }
        }

        // ---- orientation helpers ----

        public void SetFixedYawAxis(bool useFixed) { SetFixedYawAxis(useFixed, Vector3.UNIT_Y); }

        public void SetFixedYawAxis(bool useFixed, Vector3 fixedAxis)
        {
            mYawFixed = useFixed;
            mYawFixedAxis = fixedAxis;
        }

        public override void Yaw(Radian angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
        {
            if (mYawFixed) Rotate(mYawFixedAxis, angle, TransformSpace.TS_PARENT);
            else Rotate(Vector3.UNIT_Y, angle, relativeTo);
        }

        public void SetDirection(Vector3 vec, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
        {
            SetDirection(vec, relativeTo, Vector3.NEGATIVE_UNIT_Z);
        }

        internal void SetDirection(Vector3 vec, TransformSpace relativeTo, Vector3 localDirectionVector)
        {
            if (vec == Vector3.ZERO) return;
            Vector3 targetDir = vec;
            if (relativeTo == TransformSpace.TS_LOCAL) targetDir = _getDerivedOrientation() * targetDir;
            else if (relativeTo == TransformSpace.TS_PARENT && Parent != null) targetDir = Parent._getDerivedOrientation() * targetDir;
            Quaternion target = DirectionToOrientation(targetDir, _getDerivedOrientation(), mYawFixed, mYawFixedAxis, localDirectionVector);
            if (Parent != null) Orientation = Parent._getDerivedOrientation().Inverse() * target;
            else Orientation = target;
        }

        // ---- auto tracking (applied each frame by the scene manager) ----

        internal SceneNode AutoTrackTarget { get; private set; }

        /// <summary>
        /// Unlike Ogre's setAutoTracking, this stub takes no local direction vector and no offset.
        /// _autoTrack always turns the node's negative Z axis toward the target's own derived
        /// position.
        /// </summary>
        public void SetAutoTracking(bool enabled, SceneNode target = null)
        {
            AutoTrackTarget = enabled ? target : null;
            if (mCreator != null) mCreator._notifyAutotrackingSceneNode(this, AutoTrackTarget != null);
        }

        internal void _autoTrack()
        {
            if (AutoTrackTarget != null)
                SetDirection(AutoTrackTarget._getDerivedPosition() - _getDerivedPosition(), TransformSpace.TS_WORLD, Vector3.NEGATIVE_UNIT_Z);
        }
    }
}
