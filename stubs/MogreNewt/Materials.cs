// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using Mogre;

namespace MogreNewt
{
    /// <summary>A material group of a world; bodies are given one to choose their material pair.</summary>
    public class MaterialID : IDisposable
    {
        public MaterialID(World world)
        {
            ID = world.mMaterialCount++;
        }

        internal int ID { get; private set; }

        public override string ToString() { return "MaterialID " + ID; }

        public void Dispose() { }
    }

    /// <summary>How two material groups meet: the callback run on each contact (friction, softness and elasticity are kept only).</summary>
    public partial class MaterialPair : IDisposable
    {
        public MaterialPair(World world, MaterialID mat1, MaterialID mat2)
        {
            world.mPairs[World.PairKey(mat1, mat2)] = this;
        }

        internal ContactCallback Callback { get; private set; }
        internal float StaticFriction, KineticFriction, Softness, Elasticity;

        public void SetContactCallback(ContactCallback callback) { Callback = callback; }

        public void SetDefaultFriction(float stat, float kinetic) { StaticFriction = stat; KineticFriction = kinetic; }

        public void SetDefaultSoftness(float softness) { Softness = softness; }

        public void SetDefaultElasticity(float elasticity) { Elasticity = elasticity; }

        public void Dispose() { }
    }

    /// <summary>
    /// Called for each contact of a material pair: UserBegin (0 skips the pair), UserProcess (0
    /// ignores the contact, so the bodies pass through), UserEnd. The bodies and the contact are
    /// set while it runs.
    /// </summary>
    public abstract partial class ContactCallback
    {
        protected Body m_body0, m_body1;
        private Material mContact;

        public virtual int UserBegin() { return 1; }

        public virtual int UserProcess() { return userProcess(); }

        public virtual void UserEnd() { }

        public Vector3 ContactPosition { get { return mContact.mPosition; } }
        public Vector3 ContactNormal { get { return mContact.mNormal; } }
        internal float ContactNormalSpeed { get { return mContact.mNormalSpeed; } }

        /// <summary>Runs the three calls for a joint; false when the contact is to be ignored.</summary>
        internal bool Run(ContactJoint joint)
        {
            m_body0 = joint.Body0;
            m_body1 = joint.Body1;
            mContact = joint.Contact;
            try
            {
                if (UserBegin() == 0) return false;
                int keep = UserProcess();
                UserEnd();
                return keep != 0;
            }
            finally
            {
                m_body0 = m_body1 = null;
            }
        }
    }
}
