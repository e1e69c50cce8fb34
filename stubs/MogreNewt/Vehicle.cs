// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// vehicles hold their chassis and tires and get their user callback each step; the tires do not
// yet touch the ground (no suspension or tire forces).
using System;
using System.Collections.Generic;
using Mogre;

namespace MogreNewt
{
    /// <summary>A chassis body with tires (the older lower-case API).</summary>
    public class Vehicle : IDisposable
    {
        /// <summary>A wheel mounted on the chassis at a pose, with its suspension and slip settings.</summary>
        public class Tire
        {
            protected Vehicle m_vehicle;
            protected SceneNode m_node;
            protected Vector3 m_pin;
            protected float m_mass, m_width, m_radius, m_shock, m_spring, m_length;
            internal Quaternion mOrient = Quaternion.IDENTITY;
            internal Vector3 mPosition = Vector3.ZERO;
            private Radian mSteering = new Radian(0);
            private float mMaxSideSlipSpeed, mSideSlipCoefficient, mMaxLongitudinalSlipSpeed, mLongitudinalSlipCoefficient;

            public Tire(Vector3 pin, float mass, float width, float radius, float shock, float spring, float length)
            {
                m_pin = pin;
                m_mass = mass;
                m_width = width;
                m_radius = radius;
                m_shock = shock;
                m_spring = spring;
                m_length = length;
            }

            protected virtual void OnAttached(Vehicle vehicle) { }
            protected virtual void OnDetached(Vehicle vehicle) { }

            internal void Attach(Vehicle vehicle) { m_vehicle = vehicle; OnAttached(vehicle); }
            internal void Detach(Vehicle vehicle) { OnDetached(vehicle); m_vehicle = null; }

            public void attachToNode(SceneNode node) { m_node = node; }
            public SceneNode getOgreNode() { return m_node; }

            /// <summary>The node takes the tire's pose on the chassis.</summary>
            public void updateNode()
            {
                if (m_node == null || m_vehicle == null) return;
                Body chassis = m_vehicle.m_chassis;
                m_node.Position = chassis.Position + chassis.Orientation * mPosition;
                m_node.Orientation = chassis.Orientation * mOrient * new Quaternion(mSteering, Vector3.UNIT_Y);
            }

            /// <summary>1 while the tire has no ground under it (always, as the tires cast no rays yet).</summary>
            public int isAirBorne() { return 1; }
            public float getOmega() { return 0; }
            public float getNormalLoad() { return 0; }
            public float getLongitudinalSpeed() { return 0; }

            public void setMaxSideSlipSpeed(float speed) { mMaxSideSlipSpeed = speed; }
            public void setSideSlipCoefficient(float coef) { mSideSlipCoefficient = coef; }
            public void setMaxLongitudinalSlipSpeed(float speed) { mMaxLongitudinalSlipSpeed = speed; }
            public void setLongitudinalSlipCoefficient(float coef) { mLongitudinalSlipCoefficient = coef; }
            public void setSteeringAngle(Radian angle) { mSteering = angle; }
        }

        protected Body m_chassis;
        protected List<Tire> m_tires = new List<Tire>();

        public Vehicle() { }

        /// <summary>Takes the chassis, joins the world and calls setup.</summary>
        public void init(Body chassis, Vector3 up)
        {
            m_chassis = chassis;
            chassis.World.mVehicles.Add(this);
            setup();
        }

        public virtual void setup() { }

        /// <summary>Called once per world step.</summary>
        public virtual void userCallback() { }

        internal void Step(float timestep) { userCallback(); }

        public Body getChassisBody() { return m_chassis; }

        public void AttachTire(Tire tire, Quaternion orient, Vector3 pos)
        {
            tire.mOrient = orient;
            tire.mPosition = pos;
            m_tires.Add(tire);
            tire.Attach(this);
            tire.updateNode();
        }

        public void DetachAllTires()
        {
            foreach (Tire tire in m_tires.ToArray()) tire.Detach(this);
            m_tires.Clear();
        }

        /// <summary>Leaves the world; the chassis body is disposed.</summary>
        public void destroy()
        {
            if (m_chassis == null) return;
            if (m_chassis.World != null) m_chassis.World.mVehicles.Remove(this);
            DetachAllTires();
            m_chassis.Dispose();
            m_chassis = null;
        }

        protected virtual void OnDisposing() { }

        public void Dispose()
        {
            OnDisposing();
            destroy();
        }
    }
}
