// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    public delegate void ForceCallbackHandler(Body body);

    /// <summary>
    /// A rigid body: a collision shape with mass (0 = static), pose, velocity and spin. The node it
    /// is attached to follows it.
    /// </summary>
    public partial class Body : IDisposable
    {
        /// <summary>The contact joints the body is part of after the last update.</summary>
        public class ContactJointEnumerator : ListEnumerator<ContactJoint>
        {
            internal ContactJointEnumerator(List<ContactJoint> items) : base(items) { }
        }

        internal World mWorld;
        private Collision mCollision;
        private float mMass;
        private Vector3 mInertia = Vector3.ZERO;
        private Vector3 mPosition = Vector3.ZERO;
        private Quaternion mOrientation = Quaternion.IDENTITY;
        private Vector3 mVelocity = Vector3.ZERO, mOmega = Vector3.ZERO;
        private Vector3 mForce = Vector3.ZERO;
        private Node mNode;

        public Body(World world, Collision collision) : this(world, collision, 0) { }

        public Body(World world, Collision collision, int bodyType)
        {
            mWorld = world;
            mCollision = collision;
            Type = bodyType;
            LinearDamping = 0.1f;
            AngularDamping = new Vector3(0.1f, 0.1f, 0.1f);
            AutoFreeze = true;
            world.mBodies.Add(this);
        }

        public event ForceCallbackHandler ForceCallback;

        internal World World { get { return mWorld; } }
        public int Type { get; set; }
        public object UserData { get; set; }
        public MaterialID MaterialGroupID { get; set; }
        public bool IsGravityEnabled { get; set; }
        public bool AutoFreeze { get; set; }
        public int ContinuousCollisionMode { get; set; }
        public float LinearDamping { get; set; }
        public Vector3 AngularDamping { get; set; }

        public float Mass { get { return mMass; } }

        public void SetMassMatrix(float mass, Vector3 inertia)
        {
            mMass = mass;
            mInertia = inertia;
        }

        public Vector3 Position { get { return mPosition; } }
        public Quaternion Orientation { get { return mOrientation; } }

        public void SetPositionOrientation(Vector3 position, Quaternion orientation)
        {
            mPosition = position;
            mOrientation = orientation;
            UpdateNode();
        }

        public Vector3 Velocity { get { return mVelocity; } set { mVelocity = value; } }
        public Vector3 Omega { get { return mOmega; } set { mOmega = value; } }

        /// <summary>Force for this step; only meaningful inside the force callback.</summary>
        public void AddForce(Vector3 force) { mForce += force; }

        /// <summary>Changes the velocity by delta at once, and the spin by the lever arm to worldPos.</summary>
        public void AddImpulse(Vector3 delta, Vector3 worldPos)
        {
            if (mMass <= 0) return;
            mVelocity += delta;
            mOmega += InverseInertia((worldPos - mPosition).CrossProduct(delta * mMass));
        }

        public Node OgreNode { get { return mNode; } }

        public void AttachToNode(Node node) { mNode = node; }

        public IEnumerable<ContactJoint> ContactJoints { get { return GetContactJoints(); } }

        public ContactJointEnumerator GetContactJoints()
        {
            List<ContactJoint> joints = new List<ContactJoint>();
            if (mWorld != null)
                foreach (ContactJoint joint in mWorld.mContacts)
                    if (joint.Body0 == this || joint.Body1 == this) joints.Add(joint);
            return new ContactJointEnumerator(joints);
        }

        /// <summary>World-space bounds of the shape at the body's pose.</summary>
        internal void GetBounds(out Vector3 min, out Vector3 max)
        {
            if (!mBoundsValid || mBoundsPosition != mPosition || !mBoundsOrientation.Equals(mOrientation))
            {
                mCollision.GetWorldBounds(mPosition, mOrientation, out mBoundsMin, out mBoundsMax);
                mBoundsPosition = mPosition;
                mBoundsOrientation = mOrientation;
                mBoundsValid = true;
            }
            min = mBoundsMin;
            max = mBoundsMax;
        }

        // The bounds last worked out, kept while the body stays at that pose.
        private Vector3 mBoundsMin, mBoundsMax, mBoundsPosition;
        private Quaternion mBoundsOrientation;
        private bool mBoundsValid;

        internal bool Inside(Vector3 min, Vector3 max)
        {
            Vector3 bmin, bmax;
            GetBounds(out bmin, out bmax);
            return bmin.x >= min.x && bmin.y >= min.y && bmin.z >= min.z && bmax.x <= max.x && bmax.y <= max.y && bmax.z <= max.z;
        }

        internal float InverseMass { get { return mMass > 0 ? 1f / mMass : 0f; } }

        /// <summary>World-space v through the inverse inertia, whose axes turn with the body.</summary>
        private Vector3 InverseInertia(Vector3 v)
        {
            v = mOrientation.Inverse() * v;
            return mOrientation * new Vector3(mInertia.x > 0 ? v.x / mInertia.x : 0, mInertia.y > 0 ? v.y / mInertia.y : 0, mInertia.z > 0 ? v.z / mInertia.z : 0);
        }

        /// <summary>Moves the body by d without touching its velocity (contact separation).</summary>
        internal void Shift(Vector3 d) { mPosition += d; }

        /// <summary>Force callback, then semi-implicit Euler: velocity first, then pose.</summary>
        internal void Integrate(float dt)
        {
            if (mMass <= 0) return;
            mForce = Vector3.ZERO;
            if (IsGravityEnabled) mForce += World.Gravity * mMass;
            if (ForceCallback != null) ForceCallback(this);
            if (mWorld == null) return;

            mVelocity += mForce * (dt / mMass);
            mVelocity *= System.Math.Max(0f, 1f - LinearDamping * dt);
            mOmega *= new Vector3(System.Math.Max(0f, 1f - AngularDamping.x * dt), System.Math.Max(0f, 1f - AngularDamping.y * dt), System.Math.Max(0f, 1f - AngularDamping.z * dt));

            mPosition += mVelocity * dt;
            float speed = mOmega.Length;
            if (speed > 0)
            {
                Quaternion q = new Quaternion(new Radian(speed * dt), mOmega / speed) * mOrientation;
                float len = (float)System.Math.Sqrt(q.w * q.w + q.x * q.x + q.y * q.y + q.z * q.z);
                mOrientation = new Quaternion(q.w / len, q.x / len, q.y / len, q.z / len);
            }
        }

        /// <summary>The attached node takes the body's pose.</summary>
        internal void UpdateNode()
        {
            if (mNode == null) return;
            mNode.Position = mPosition;
            mNode.Orientation = mOrientation;
        }

        public void Dispose()
        {
            if (mWorld == null) return;
            mWorld.mBodies.Remove(this);
            mWorld.mContacts.RemoveAll(j => j.Body0 == this || j.Body1 == this);
            mWorld = null;
        }
    }
}
