// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>
    /// A node of a transform hierarchy: local position/orientation/scale and the derived (world)
    /// transform through its parents, computed when asked.
    /// </summary>
    public class Node : Implementation.Wrapper
    {
        public enum TransformSpace { TS_LOCAL, TS_PARENT, TS_WORLD }

        /// <summary>Receives node events (only kept here).</summary>
        public class Listener { }

        public class ChildNodeIterator : Implementation.MapIterator<string, Node>
        {
            internal ChildNodeIterator(IEnumerable<Node> nodes) : base(Pairs(nodes, n => n.Name)) { }
        }

        private static int sNameCount;
        private Listener mListener;

        private readonly string mName;
        private Node mParent;
        private readonly List<Node> mChildren = new List<Node>();
        private Vector3 mPosition = Vector3.ZERO;
        private Quaternion mOrientation = Quaternion.IDENTITY;
        private Vector3 mScale = Vector3.UNIT_SCALE;
        private Vector3 mInitialPosition = Vector3.ZERO;
        private Quaternion mInitialOrientation = Quaternion.IDENTITY;
        private Vector3 mInitialScale = Vector3.UNIT_SCALE;

        internal Node(string name)
        {
            mName = name ?? "Unnamed_" + (++sNameCount);
        }

        public string Name { get { return mName; } }
        public Node Parent { get { return mParent; } }

        public void SetListener(Listener listener) { mListener = listener; }

        // ---- local transform ----

        public virtual Vector3 Position { get { return mPosition; } set { mPosition = value; } }
        public virtual Quaternion Orientation { get { return mOrientation; } set { mOrientation = value; mOrientation.Normalise(); } }

        public void SetPosition(float x, float y, float z) { Position = new Vector3(x, y, z); }
        public void SetOrientation(float w, float x, float y, float z) { Orientation = new Quaternion(w, x, y, z); }

        public Vector3 GetScale() { return mScale; }
        public void SetScale(Vector3 scale) { mScale = scale; }
        public void SetScale(float x, float y, float z) { mScale = new Vector3(x, y, z); }
        internal void Scale(Vector3 scale) { mScale = mScale * scale; }
        public void Scale(float x, float y, float z) { mScale = mScale * new Vector3(x, y, z); }

        public void Translate(Vector3 d, TransformSpace relativeTo = TransformSpace.TS_PARENT)
        {
            switch (relativeTo)
            {
                case TransformSpace.TS_LOCAL:
                    Position = mPosition + mOrientation * d;
                    break;
                case TransformSpace.TS_WORLD:
                    Position = mParent == null ? mPosition + d
                        : mPosition + (mParent._getDerivedOrientation().Inverse() * d) / mParent._getDerivedScale();
                    break;
                default:
                    Position = mPosition + d;
                    break;
            }
        }

        internal void Rotate(Quaternion q, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
        {
            Quaternion qnorm = q;
            qnorm.Normalise();
            switch (relativeTo)
            {
                case TransformSpace.TS_PARENT:
                    Orientation = qnorm * mOrientation;
                    break;
                case TransformSpace.TS_WORLD:
                    Quaternion derived = _getDerivedOrientation();
                    Orientation = mOrientation * derived.Inverse() * qnorm * derived;
                    break;
                default:
                    Orientation = mOrientation * qnorm;
                    break;
            }
        }

        internal void Rotate(Vector3 axis, Radian angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
        {
            Rotate(new Quaternion(angle, axis), relativeTo);
        }

        public virtual void Yaw(Radian angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL) { Rotate(Vector3.UNIT_Y, angle, relativeTo); }
        public void Pitch(Radian angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL) { Rotate(Vector3.UNIT_X, angle, relativeTo); }

        /// <summary>
        /// The world orientation that turns localDirection onto the world direction targetDir;
        /// with a fixed yaw axis the result keeps that axis up, else it is the shortest turn from current.
        /// </summary>
        internal static Quaternion DirectionToOrientation(Vector3 targetDir, Quaternion current, bool yawFixed, Vector3 yawAxis, Vector3 localDirection)
        {
            targetDir.Normalise();
            if (yawFixed)
            {
                Vector3 xVec = yawAxis.CrossProduct(targetDir);
                xVec.Normalise();
                Vector3 yVec = targetDir.CrossProduct(xVec);
                yVec.Normalise();
                Quaternion unitZToTarget = new Quaternion(xVec, yVec, targetDir);
                return unitZToTarget * localDirection.GetRotationTo(Vector3.UNIT_Z);
            }
            Vector3 currentDir = current * localDirection;
            if ((currentDir + targetDir).SquaredLength < 0.00005f)
                return new Quaternion(-current.y, -current.z, current.w, current.x);
            return currentDir.GetRotationTo(targetDir) * current;
        }

        // ---- initial state (used by animations) ----

        internal void SetInitialState()
        {
            mInitialPosition = mPosition;
            mInitialOrientation = mOrientation;
            mInitialScale = mScale;
        }

        public void ResetToInitialState()
        {
            Position = mInitialPosition;
            Orientation = mInitialOrientation;
            mScale = mInitialScale;
        }

        // ---- derived (world) transform ----

        internal Quaternion _getDerivedOrientation()
        {
            // Each call works the world orientation out afresh through every parent, and a node
            // always inherits its parent's orientation and scale. Ogre instead keeps derived
            // values cached, recomputes them only when they are marked out of date, and lets a
            // node switch off inheriting orientation or scale.
            if (mParent == null) return mOrientation;
            return mParent._getDerivedOrientation() * mOrientation;
        }

        internal Vector3 _getDerivedScale()
        {
            if (mParent == null) return mScale;
            return mParent._getDerivedScale() * mScale;
        }

        internal Vector3 _getDerivedPosition()
        {
            // The world position is also rebuilt from the parent chain on every call, as parent
            // world orientation times (parent world scale times local position) plus parent world
            // position. Ogre returns a cached derived position that it refreshes only after a
            // change.
            if (mParent == null) return mPosition;
            return mParent._getDerivedOrientation() * (mParent._getDerivedScale() * mPosition) + mParent._getDerivedPosition();
        }

        /// <summary>The full world transform (a tag point adds its entity's node).</summary>
        internal virtual void _getWorldTransform(out Vector3 position, out Quaternion orientation, out Vector3 scale)
        {
            position = _getDerivedPosition();
            orientation = _getDerivedOrientation();
            scale = _getDerivedScale();
        }

        public Vector3 WorldPosition { get { return _getDerivedPosition(); } }
        public Quaternion WorldOrientation { get { return _getDerivedOrientation(); } }

        // ---- children ----

        public virtual void AddChild(Node child)
        {
            if (child.mParent != null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS,
                    "Node '" + child.Name + "' already was a child of '" + child.mParent.Name + "'.", "Node::addChild");
            mChildren.Add(child);
            child.mParent = this;
        }

        public Node GetChild(ushort index) { return index < mChildren.Count ? mChildren[index] : null; }

        public Node GetChild(string name)
        {
            Node n = mChildren.Find(c => c.Name == name);
            if (n == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Child node named " + name + " does not exist.", "Node::getChild");
            return n;
        }

        public ChildNodeIterator GetChildIterator() { return new ChildNodeIterator(mChildren); }

        internal List<Node> Children { get { return new List<Node>(mChildren); } }

        public virtual Node RemoveChild(Node child)
        {
            if (child != null && mChildren.Remove(child))
            {
                child.mParent = null;
            }
            return child;
        }

        internal void RemoveAllChildren()
        {
            foreach (Node c in mChildren.ToArray()) RemoveChild(c);
        }
    }
}
