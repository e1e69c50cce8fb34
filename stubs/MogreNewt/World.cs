// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    public delegate void LeaveWorldEventHandler(World sender, Body body);

    /// <summary>
    /// The physics world: its bodies, materials, joints and vehicles. Each Update step runs the
    /// force callbacks, integrates the bodies, resolves the contacts and moves the attached nodes.
    /// </summary>
    public partial class World : IDisposable
    {
        public enum SolverModelMode { Adaptive }

        /// <summary>Bodies iterated newest first.</summary>
        public class BodyEnumerator : ListEnumerator<Body>
        {
            internal BodyEnumerator(List<Body> items) : base(items) { }
        }

        internal static readonly Vector3 Gravity = new Vector3(0, -9.8f, 0);

        internal readonly List<Body> mBodies = new List<Body>();
        internal readonly List<Joint> mJoints = new List<Joint>();
        internal readonly List<Vehicle> mVehicles = new List<Vehicle>();
        internal readonly Dictionary<long, MaterialPair> mPairs = new Dictionary<long, MaterialPair>();
        internal List<ContactJoint> mContacts = new List<ContactJoint>();
        internal int mMaterialCount;
        private Vector3 mMin = new Vector3(-100, -100, -100), mMax = new Vector3(100, 100, 100);
        private MaterialID mDefaultMaterial;

        public World()
        {
            mDefaultMaterial = new MaterialID(this);
        }

        public event LeaveWorldEventHandler LeaveWorld;

        public MaterialID DefaultMaterialID { get { return mDefaultMaterial; } }

        /// <summary>Length of the last step.</summary>
        public float TimeStep { get; private set; }

        internal SolverModelMode SolverModel { get; private set; }

        public void SetSolverModel(SolverModelMode model) { SolverModel = model; }

        public void SetWorldSize(Vector3 min, Vector3 max) { mMin = min; mMax = max; }

        public void SetWorldSize(AxisAlignedBox box) { SetWorldSize(box.Minimum, box.Maximum); }

        public BodyEnumerator GetBodies()
        {
            List<Body> bodies = new List<Body>(mBodies);
            bodies.Reverse();
            return new BodyEnumerator(bodies);
        }

        /// <summary>One step: forces, integration, joints, contacts, vehicles, nodes.</summary>
        public void Update(float timestep)
        {
            TimeStep = timestep;
            foreach (Body body in mBodies.ToArray()) body.Integrate(timestep);
            foreach (Joint joint in mJoints.ToArray()) joint.Apply(timestep);
            mContacts = ContactJoint.Find(this, true);
            foreach (Vehicle vehicle in mVehicles.ToArray()) vehicle.Step(timestep);
            foreach (Body body in mBodies.ToArray())
            {
                body.UpdateNode();
                if (LeaveWorld != null && body.mWorld == this && !body.Inside(mMin, mMax)) LeaveWorld(this, body);
            }
        }

        /// <summary>Finds the touching pairs for the current poses without moving anything.</summary>
        public void CollisionUpdate()
        {
            mContacts = ContactJoint.Find(this, false);
        }

        internal MaterialPair GetPair(MaterialID a, MaterialID b)
        {
            MaterialPair pair;
            mPairs.TryGetValue(PairKey(a, b), out pair);
            return pair;
        }

        internal static long PairKey(MaterialID a, MaterialID b)
        {
            long lo = System.Math.Min(a.ID, b.ID), hi = System.Math.Max(a.ID, b.ID);
            return (hi << 32) | lo;
        }

        public void Dispose()
        {
            foreach (Body body in mBodies.ToArray()) body.Dispose();
            mJoints.Clear();
            mVehicles.Clear();
            mContacts.Clear();
        }
    }

    /// <summary>Enumerator over a snapshot list, as Newton's body/joint/contact iterators.</summary>
    public class ListEnumerator<T> : IEnumerator<T>, IEnumerable<T>
    {
        private readonly List<T> mItems;
        private int mIndex = -1;

        internal ListEnumerator(List<T> items) { mItems = items; }

        public bool MoveNext() { return ++mIndex < mItems.Count; }
        public void Reset() { mIndex = -1; }
        public T Current { get { return mItems[mIndex]; } }
        object System.Collections.IEnumerator.Current { get { return Current; } }
        public void Dispose() { }
        public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
