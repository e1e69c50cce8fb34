// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// a ray-cast vehicle. Each step the user callback runs, then every tire casts a ray down from its
// mount; a grounded tire pushes the chassis up with its spring and shock and grips sideways
// along its steered axle, up to its load.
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
            private bool mGrounded;
            private float mDrop, mNormalLoad, mLongitudinalSpeed, mSpin;

            /// <summary>
            /// pin: the axle in chassis space. shock and spring act per unit of the chassis mass the
            /// tire carries; length is the suspension travel.
            /// </summary>
            public Tire(Vector3 pin, float mass, float width, float radius, float shock, float spring, float length)
            {
                m_pin = pin;
                m_mass = mass;
                m_width = width;
                m_radius = radius;
                m_shock = shock;
                m_spring = spring;
                m_length = length;
                mDrop = length;
            }

            protected virtual void OnAttached(Vehicle vehicle) { }
            protected virtual void OnDetached(Vehicle vehicle) { }

            internal void Attach(Vehicle vehicle) { m_vehicle = vehicle; OnAttached(vehicle); }
            internal void Detach(Vehicle vehicle) { OnDetached(vehicle); m_vehicle = null; }

            public void attachToNode(SceneNode node) { m_node = node; }
            public SceneNode getOgreNode() { return m_node; }

            /// <summary>The node takes the tire's pose: below its mount by the suspension, steered and turned as it rolls.</summary>
            public void updateNode()
            {
                if (m_node == null || m_vehicle == null) return;
                Body chassis = m_vehicle.m_chassis;
                m_node.Position = chassis.Position + chassis.Orientation * (mPosition - m_vehicle.mUp * mDrop);
                m_node.Orientation = chassis.Orientation * new Quaternion(mSteering, m_vehicle.mUp) * mOrient * new Quaternion(new Radian(mSpin), m_pin);
            }

            /// <summary>0 while the tire touches the ground, 1 while it hangs free.</summary>
            public int isAirBorne() { return mGrounded ? 0 : 1; }

            /// <summary>Spin of the wheel (radians per second) as it rolls.</summary>
            public float getOmega() { return mLongitudinalSpeed / m_radius; }

            /// <summary>The force the ground pushes the tire with.</summary>
            public float getNormalLoad() { return mNormalLoad; }

            /// <summary>Speed of the ground contact along the tire's rolling direction.</summary>
            public float getLongitudinalSpeed() { return mLongitudinalSpeed; }

            public void setMaxSideSlipSpeed(float speed) { mMaxSideSlipSpeed = speed; }
            public void setSideSlipCoefficient(float coef) { mSideSlipCoefficient = coef; }
            public void setMaxLongitudinalSlipSpeed(float speed) { mMaxLongitudinalSlipSpeed = speed; }
            public void setLongitudinalSlipCoefficient(float coef) { mLongitudinalSlipCoefficient = coef; }
            public void setSteeringAngle(Radian angle) { mSteering = angle; }

            /// <summary>
            /// Casts the ray from the mount down by travel plus radius (the chassis and bodies the
            /// mount is inside are not ground). On ground: spring and shock give the load, pushing
            /// the chassis up at the mount, and the contact loses its sideways speed as far as the
            /// load allows (a friction of 1).
            /// </summary>
            internal void Step(float timestep, int tireCount)
            {
                Body chassis = m_vehicle.m_chassis;
                Quaternion q = chassis.Orientation;
                Vector3 up = q * m_vehicle.mUp;
                Vector3 mount = chassis.Position + q * mPosition;
                float reach = m_length + m_radius;
                mGrounded = false;
                BasicRaycast ray = new BasicRaycast(chassis.World, mount, mount - up * reach);
                for (int i = 0; i < ray.HitCount && !mGrounded; i++)
                {
                    BasicRaycast.BasicRaycastInfo hit = ray.GetInfoAt(i);
                    mGrounded = hit.mBody != chassis && hit.mDistance > 0;
                    if (mGrounded) mDrop = System.Math.Max(0, hit.mDistance * reach - m_radius);
                }
                if (!mGrounded)
                {
                    mDrop = m_length;
                    mNormalLoad = mLongitudinalSpeed = 0;
                    return;
                }

                // Spring and shock are taken implicitly (at the end of the step), which keeps stiff
                // settings stable; the ground only pushes.
                Vector3 contact = mount - up * (mDrop + m_radius);
                Vector3 velocity = chassis.Velocity + chassis.Omega.CrossProduct(contact - chassis.Position);
                float upSpeed = velocity.DotProduct(up);
                float newSpeed = (upSpeed + timestep * m_spring * (m_length - mDrop)) / (1 + timestep * m_shock + timestep * timestep * m_spring);
                float accel = System.Math.Max(0, (newSpeed - upSpeed) / timestep);
                mNormalLoad = accel * chassis.Mass / tireCount;
                chassis.AddImpulse(up * (accel * timestep / tireCount), mount);

                Vector3 axle = (q * (new Quaternion(mSteering, m_vehicle.mUp) * mOrient * m_pin)).NormalisedCopy;
                Vector3 rolling = up.CrossProduct(axle).NormalisedCopy;
                mLongitudinalSpeed = velocity.DotProduct(rolling);
                mSpin += getOmega() * timestep;
                float grip = System.Math.Min(System.Math.Abs(velocity.DotProduct(axle)) * 0.5f, accel * timestep) / tireCount;
                chassis.AddImpulse(axle * (velocity.DotProduct(axle) > 0 ? -grip : grip), contact);
            }
        }

        protected Body m_chassis;
        protected List<Tire> m_tires = new List<Tire>();
        internal Vector3 mUp = Vector3.UNIT_Y;

        public Vehicle() { }

        /// <summary>Takes the chassis and its up direction (chassis space), joins the world and calls setup.</summary>
        public void init(Body chassis, Vector3 up)
        {
            m_chassis = chassis;
            mUp = up.NormalisedCopy;
            chassis.World.mVehicles.Add(this);
            setup();
        }

        public virtual void setup() { }

        /// <summary>Called once per world step, before the tires act.</summary>
        public virtual void userCallback() { }

        internal void Step(float timestep)
        {
            userCallback();
            foreach (Tire tire in m_tires.ToArray())
                if (m_chassis != null && m_chassis.World != null) tire.Step(timestep, m_tires.Count);
        }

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
