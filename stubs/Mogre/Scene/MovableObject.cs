// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An object that can be attached to a scene node (or a bone's tag point); it has local bounds.</summary>
    public class MovableObject : Implementation.Wrapper
    {
        private static int sNameCount;

        private string mName;
        private Node mParentNode;

        protected internal MovableObject(string name)
        {
            mName = name ?? "Unnamed_" + (++sNameCount);
            Visible = true;
            CastShadows = true;
        }

        public string Name { get { return mName; } }
        public virtual string MovableType { get { return "MovableObject"; } }

        public Node ParentNode { get { return mParentNode; } }

        /// <summary>The scene node the object hangs on; for a bone's tag point, the owning entity's node.</summary>
        public SceneNode ParentSceneNode
        {
            get
            {
                TagPoint tp = mParentNode as TagPoint;
                if (tp != null) return tp.ParentEntity == null ? null : tp.ParentEntity.ParentSceneNode;
                return mParentNode as SceneNode;
            }
        }

        internal bool IsAttached { get { return mParentNode != null; } }

        /// <summary>Attached to a node that hangs under its scene manager's root.</summary>
        internal bool IsInScene
        {
            get
            {
                SceneNode sn = ParentSceneNode;
                return sn != null && sn.IsInSceneGraph;
            }
        }

        internal virtual void _notifyAttached(Node parent) { mParentNode = parent; }

        public virtual bool Visible { get; set; }
        public bool CastShadows { get; set; }
        public object UserObject { get; set; }

        /// <summary>Bounds in the object's own space; a null box for objects without extent.</summary>
        public virtual AxisAlignedBox BoundingBox { get { return new AxisAlignedBox(); } }

        /// <summary>The local bounds moved into world space by the parent node.</summary>
        internal AxisAlignedBox GetWorldBoundingBox()
        {
            AxisAlignedBox local = BoundingBox;
            if (mParentNode == null) return local;
            Vector3 pos, scale;
            Quaternion ori;
            mParentNode._getWorldTransform(out pos, out ori, out scale);
            return local.Transformed(pos, ori, scale);
        }

        internal void DetachFromParent()
        {
            SceneNode sn = mParentNode as SceneNode;
            if (sn != null) sn.DetachObject(this);
            else mParentNode = null;
        }
    }
}
