// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    /// <summary>A constraint between bodies, applied after each integration step.</summary>
    public abstract class Joint : IDisposable
    {
        protected readonly World mWorld;

        protected Joint(World world)
        {
            mWorld = world;
            world.mJoints.Add(this);
        }

        internal abstract void Apply(float timestep);

        public void Dispose() { mWorld.mJoints.Remove(this); }
    }

    namespace BasicJoints
    {
        /// <summary>Keeps the body's pin axis fixed: it may only spin about the pin.</summary>
        public class UpVector : Joint
        {
            private readonly Body mBody;
            private readonly Vector3 mPin;

            public UpVector(World world, Body body, Vector3 pin) : base(world)
            {
                mBody = body;
                mPin = pin.NormalisedCopy;
            }

            internal override void Apply(float timestep)
            {
                mBody.Omega = mPin * mBody.Omega.DotProduct(mPin);
            }
        }
    }

    /// <summary>One contact point: position, normal (from body0 towards body1) and normal speed.</summary>
    public class Material
    {
        internal Vector3 mPosition, mNormal;
        internal float mNormalSpeed;

        internal Material(Vector3 position, Vector3 normal, float normalSpeed)
        {
            mPosition = position;
            mNormal = normal;
            mNormalSpeed = normalSpeed;
        }

        public void GetContactPositionAndNormal(out Vector3 position, out Vector3 normal)
        {
            position = mPosition;
            normal = mNormal;
        }
    }

    /// <summary>
    /// Two bodies whose world-space bounds overlap. The contact lies at the centre of the overlap,
    /// its normal along the axis of least overlap.
    /// </summary>
    public class ContactJoint
    {
        public class ContactEnumerator : ListEnumerator<Material>
        {
            internal ContactEnumerator(List<Material> items) : base(items) { }
        }

        private readonly List<Material> mContacts = new List<Material>();

        internal ContactJoint(Body body0, Body body1)
        {
            Body0 = body0;
            Body1 = body1;
        }

        public Body Body0 { get; private set; }
        public Body Body1 { get; private set; }

        public ContactEnumerator GetContacts() { return new ContactEnumerator(mContacts); }

        internal Material Contact { get { return mContacts[0]; } }

        /// <summary>
        /// The touching pairs of the world. With respond, each contact goes through its material
        /// pair's callback and, unless that returns 0, the bodies are pushed apart and their
        /// approaching speed removed.
        /// </summary>
        internal static List<ContactJoint> Find(World world, bool respond)
        {
            List<ContactJoint> joints = new List<ContactJoint>();
            Body[] bodies = world.mBodies.ToArray();
            for (int i = 0; i < bodies.Length; i++)
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    Body b0 = bodies[i], b1 = bodies[j];
                    if (b0.mWorld == null || b1.mWorld == null || (b0.Mass <= 0 && b1.Mass <= 0)) continue;
                    ContactJoint joint = Touch(b0, b1);
                    if (joint == null) continue;
                    MaterialPair pair = world.GetPair(b0.MaterialGroupID ?? world.DefaultMaterialID, b1.MaterialGroupID ?? world.DefaultMaterialID);
                    if (respond && pair != null && pair.Callback != null && !pair.Callback.Run(joint)) continue;
                    if (b0.mWorld == null || b1.mWorld == null) continue;
                    if (respond) joint.Respond();
                    joints.Add(joint);
                }
            return joints;
        }

        private static ContactJoint Touch(Body b0, Body b1)
        {
            Vector3 min0, max0, min1, max1;
            b0.GetBounds(out min0, out max0);
            b1.GetBounds(out min1, out max1);
            Vector3 lo = new Vector3(System.Math.Max(min0.x, min1.x), System.Math.Max(min0.y, min1.y), System.Math.Max(min0.z, min1.z));
            Vector3 hi = new Vector3(System.Math.Min(max0.x, max1.x), System.Math.Min(max0.y, max1.y), System.Math.Min(max0.z, max1.z));
            Vector3 overlap = hi - lo;
            if (overlap.x < 0 || overlap.y < 0 || overlap.z < 0) return null;

            Vector3 axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? Vector3.UNIT_X : overlap.y <= overlap.z ? Vector3.UNIT_Y : Vector3.UNIT_Z;
            Vector3 c0 = (min0 + max0) * 0.5f, c1 = (min1 + max1) * 0.5f;
            Vector3 normal = (c1 - c0).DotProduct(axis) < 0 ? -axis : axis;
            ContactJoint joint = new ContactJoint(b0, b1);
            joint.mDepth = overlap.DotProduct(axis);
            joint.mContacts.Add(new Material((lo + hi) * 0.5f, normal, (b0.Velocity - b1.Velocity).DotProduct(normal)));
            return joint;
        }

        private float mDepth;

        /// <summary>Separates the bodies along the normal, by their share of inverse mass.</summary>
        private void Respond()
        {
            float im0 = Body0.InverseMass, im1 = Body1.InverseMass, sum = im0 + im1;
            if (sum <= 0) return;
            Vector3 n = Contact.mNormal;
            Body0.Shift(n * (-mDepth * im0 / sum));
            Body1.Shift(n * (mDepth * im1 / sum));
            float approach = (Body0.Velocity - Body1.Velocity).DotProduct(n);
            if (approach <= 0) return;
            Body0.Velocity -= n * (approach * im0 / sum);
            Body1.Velocity += n * (approach * im1 / sum);
        }
    }
}
