/*
 * Builds a drivable car on the Newton vehicle base and steers it either from player input or from
 * a simple chase AI. The constructor makes the chassis body and its scene node (via MakeChassis),
 * then hangs sounds, a pointer billboard and a hidden fire effect on that node; setup attaches
 * four tires, of which the pair at positive x steers. userCallback, the vehicle hook, retunes tire
 * slip and damps sideways velocity, while update handles flipping, death, falling out of the world
 * and airborne gravity. For non-player cars, update then picks a goal and drives toward it through
 * turnCar, applyAcceleration and Fire. Health, weapon type and count, the fire timer and the goal
 * are the state these calls share.
 */
using System;

using MogreNewt;
using Mogre;
using FSLOgreCS;

namespace Motoclash
{
    /// <summary>
    /// The chassis body from MakeChassis is handed to init with a +y up vector; tires are added
    /// later in setup and the per-step tire tuning happens in userCallback.
    /// </summary>
    class Car : Vehicle
    {
        /// <summary>
        /// A tire that creates its own wheel mesh and scene node when attached and destroys them
        /// when detached; the steer flag decides whether it takes the steering angle and which tire
        /// counts each method uses.
        /// </summary>
        public class CarTire : Tire
        {
            protected bool mSteer;
            protected SceneManager mSceneManager;

            public bool IsSteeringTire
            {
                get
                {
                    return mSteer;
                }
            }

            public CarTire(SceneManager mgr, Vector3 pin, float mass, float width, float radius, float shock, float spring, float length, int colID, bool steer)
                : base(pin, mass, width, radius, shock, spring, length)
            {
                mSteer = steer;
                mSceneManager = mgr;
            }

            protected override void OnAttached(Vehicle vehicle)
            {
                // The static counter shared by all cars and tires gives every created entity a
                // distinct name.
                Entity ent = mSceneManager.CreateEntity("Tire" + (mEntityCount++).ToString(), "gt_wheel.mesh");
                SceneNode node = mSceneManager.RootSceneNode.CreateChildSceneNode();
                node.AttachObject(ent);
                // Radius scales the mesh in x and y and width scales it along z, the axis setup
                // uses for the tire pin.
                node.SetScale(new Vector3(m_radius, m_radius, m_width));
                attachToNode(node);

                base.OnAttached(vehicle);
            }

            protected override void OnDetached(Vehicle vehicle)
            {
                try
                {
                    // Expects the wheel entity created in OnAttached at index 0; any failure while
                    // tearing down is logged and the base detach still runs.
                    Entity ent = (Entity)m_node.GetAttachedObject(0);
                    m_node.DetachAllObjects();
                    m_node.Creator.DestroyEntity(ent);
                    m_node.ParentSceneNode.RemoveAndDestroyChild(m_node.Name);
                }
                catch (Exception e)
                {
                    LogManager.Singleton.LogMessage("Wheel detachment had a problem: " + e.Message);
                }

                base.OnDetached(vehicle);
            }

        }

        /// <summary>
        /// Appended to scene object names and incremented, so names stay unique across every car
        /// and tire in the scene manager.
        /// </summary>
        private static int mEntityCount = 0
        ;
        /// <summary>
        /// Starts at 100; AddHealth turns anything below 1 into -1, update treats a negative value
        /// as dead, and Fire refuses at zero or below.
        /// </summary>
        private float mHealth = 100.0f;
        private SceneManager mSceneManager;
        private World mWorld;
        private SceneNode mNode;
        private float mTorque;
        /// <summary>
        /// Stored by turnWheels and pushed to the steering tires only when userCallback runs.
        /// </summary>
        private Degree mSteering;
        /// <summary>
        /// AI target node; cleared whenever the weapon changes so update picks a new target of the
        /// right kind.
        /// </summary>
        private SceneNode mGoal;
        /// <summary>
        /// Seconds since the AI last chose a goal; above 5 the goal is chosen again.
        /// </summary>
        private float mRate = 0.0f;
        /// <summary>
        /// Seconds since the last shot; advanced every update and reset by Fire.
        /// </summary>
        private float mLastFire = 0.0f;
        /// <summary>
        /// Seconds spent upside down while alive; past 15 a righting impulse is applied.
        /// </summary>
        private float mUpsideDownTime = 0.0f;
        /// <summary>
        /// Seconds the AI car has been slow enough to count as stuck; between 2 and 6 it keeps
        /// counting and the car reverses.
        /// </summary>
        private float mStuckTime = 0.0f;
        /// <summary>
        /// Accumulated turning time for the AI; between 5 and 10 seconds the turn direction is
        /// flipped.
        /// </summary>
        private float mTurnTime = 0.0f;
        /// <summary>
        /// Shots left for the current weapon; Fire drops the weapon back to NONE when it reaches
        /// zero.
        /// </summary>
        public int weaponCount = 0;

        public Weapon.WeaponType WeaponType
        {
            get
            {
                return mCurrentWeapon;
            }
        }

        /// <summary>
        /// Truncates toward zero, so a dead car reports -1.
        /// </summary>
        public int Health
        {
            get
            {
                return (int)mHealth;
            }
        }

        Weapon.WeaponType mCurrentWeapon = Weapon.WeaponType.NONE;
        FSLSoundObject mGotItem, mGotHit, mCarHit;
        BillboardSet mBillboardSet;
        Billboard mPointer;
        ParticleSystem mFire;

        /// <summary>
        /// MakeChassis must run first because it sets mNode, which ChassisNode returns and every
        /// sound, billboard and particle system below attaches to.
        /// </summary>
        public Car(SceneManager mgr, World world, Vector3 pos, Quaternion orient)
        {
            /// Initialise the car.

            mSceneManager = mgr;
            mWorld = world;

            // Create chassis.
            Vector3 size = new Vector3(18, 2, 8);

            // Make body
            Body body = MakeChassis(size, pos, orient);
            // Stores this car as the body's user data so code holding only the body can reach the
            // car.
            body.setUserData(this);
            this.init(body, new Vector3(0, 1, 0));

            // Each sound is named after the chassis node plus a suffix so the three entities stay
            // distinct; item and hit use the same sound file.
            mGotItem =  FSLSoundManager.Instance.CreateSoundEntity("./media/sound/singlegunshot.wav", ChassisNode, ChassisNode.Name + ".ITEM", false);
            mGotHit =  FSLSoundManager.Instance.CreateSoundEntity("./media/sound/singlegunshot.wav", ChassisNode, ChassisNode.Name + ".HIT", false);
            mCarHit =  FSLSoundManager.Instance.CreateSoundEntity("./media/sound/explosion.wav", ChassisNode, ChassisNode.Name + ".HITCAR", false);

            // A billboard set sized for one billboard, created through MotoWindow's scene manager
            // rather than mSceneManager.
            mBillboardSet = MotoWindow.Instance.SM.CreateBillboardSet("CarBB" + (mEntityCount++).ToString(), 1);
            mBillboardSet.MaterialName = "GUI/Pointer";
            mPointer = mBillboardSet.CreateBillboard(new Vector3(0, 5, 0));
            mPointer.SetDimensions(4, 5);
            this.ChassisNode.AttachObject(mBillboardSet);
            mBillboardSet.UseAccurateFacing = true;

            // The fire effect stays hidden until update runs the death sequence.
            mFire = MotoWindow.Instance.SM.CreateParticleSystem("Fire" + (mEntityCount++).ToString(), "FireParticle");
            this.ChassisNode.AttachObject(mFire);
            mFire.Visible = false;

        }

        public void ShowBillboard(bool show)
        {
            mBillboardSet.Visible = show;
        }

        public void PlayGotItem()
        {
            mGotItem.Play();
        }

        public void PlayGotHit()
        {
            mGotHit.Play();
        }

        public void PlayHitCar()
        {
            mCarHit.Play();
        }

        /// <summary>
        /// Damage is a negative amount; for example 100 + (-99.5) = 0.5, which is below 1 and
        /// becomes -1, so a car is never left alive with a fraction of a point.
        /// </summary>
        public void AddHealth(float amount)
        {
            mHealth += amount;
            if (mHealth < 1.0f)
            {
                mHealth = -1;
            }
        }

        /// <summary>
        /// Used when getting different power-ups
        /// </summary>
        public void setCurrentWeapon(Weapon.WeaponType type)
        {
            switch (type)
            {
                case Weapon.WeaponType.ITEM_DROP:
                    type = Weapon.WeaponType.WEAPON_DROP;
                    weaponCount = 3;
                    break;
                case Weapon.WeaponType.ITEM_FIRE:
                    type = Weapon.WeaponType.WEAPON_FIRE;
                    weaponCount = 5;
                    break;
                case Weapon.WeaponType.ITEM_TRACKING:
                    type = Weapon.WeaponType.WEAPON_TRACKING;
                    weaponCount = 1;
                    break;
                case Weapon.WeaponType.NONE:
                    weaponCount = 0;
                    break;
                default:
                    break;
            }
            mCurrentWeapon = type;
            // Forces update to retarget: an unarmed car seeks pickups, an armed one seeks cars.
            mGoal = null;
        }

        /// <summary>
        /// Clean up any used resources
        /// </summary>
        protected override void OnDisposing()
        {
            if (m_chassis != null && m_chassis.getOgreNode() != null)
            {
                SceneNode pnode = m_chassis.getOgreNode() as SceneNode;
                for (ushort i = 0; i < pnode.NumAttachedObjects(); i++)
                {
                    try
                    {
                        Entity pent = (Entity)pnode.GetAttachedObject(i);
                        pnode.Creator.DestroyEntity(pent);
                    }
                    catch (NullReferenceException nre)
                    {
                        LogManager.Singleton.LogMessage(nre.Message);
                    }
                    catch (InvalidCastException ie)
                    {
                        LogManager.Singleton.LogMessage(ie.Message);
                    }
                }
                pnode.DetachAllObjects();
                pnode.ParentSceneNode.RemoveAndDestroyChild(pnode.Name);

                this.destroy();
            }
        }

        /// <summary>
        /// With a 0.35 s cooldown, once the cooldown has passed the timer resets even when there is
        /// no weapon. Each real shot uses one round, so ITEM_FIRE gives five shots before the
        /// weapon reverts to NONE.
        /// </summary>
        public void Fire()
        {
            if (mHealth <= 0.0f)
            { // No shooting for you! HA! (you're dead)
                return;
            }
            if (mLastFire > 0.35f)
            {
                if (WeaponType != Weapon.WeaponType.NONE)
                {
                    MotoWindow.Instance.WeaponManager.CreateWeapon("box.mesh", this.ChassisNode, this.getChassisBody(), MotoWindow.Instance.weaponMaterial, WeaponType, 50, 10, true);
                    --weaponCount;
                    if (weaponCount <= 0)
                    {
                        mCurrentWeapon = Weapon.WeaponType.NONE;
                    }
                }
                mLastFire = 0.0f;
            }
        }

        /// <summary>
        /// Drive forward, this is supposed to simulate forward acceleration
        /// </summary>
        /// <param name="magnitude">1 for moving forward, -1 for backwards</param>
        /// <param name="elapsed">time elsapsed last frame</param>
        public void applyAcceleration(float magnitude, float elapsed)
        {
            int count = 0;
            /// How many tires are touching the ground
            foreach (CarTire tire in m_tires)
            {
                if ((tire.isAirBorne() == 0) && (tire.IsSteeringTire == false))
                {
                    ++count;
                }
            }

            // Rotating the world velocity by the inverse orientation gives car-local velocity,
            // whose x is the forward/back axis used by all the drive code.
            Vector3 velocity = m_chassis.getOgreNode().Orientation.Inverse() * m_chassis.getVelocity();

            // Pushing against the current motion triples the force, and at local speeds under 30
            // it doubles; for example magnitude 20 while moving at x = -10 becomes 60.
            if ((magnitude > 0 && velocity.x < 0) || (magnitude < 0 && velocity.x > 0))
            { // Moving against the current velocity, help the player
                magnitude *= 3.0f;
            }
            else if (velocity.x < 30 && velocity.x > -30)
            {
                magnitude *= 2.0f;
            }
            if (count > 0)
            {

                // Caps local speed at ±80 by withholding the impulse; a zero magnitude falls into
                // the backward branch but adds nothing.
                if ((magnitude > 0 && velocity.x < 80) || (magnitude <= 0 && velocity.x > -80))
                {
                    m_chassis.addImpulse(
                        m_chassis.getOgreNode().Orientation * new Vector3(magnitude * elapsed, 0, 0),
                        m_chassis.getOgreNode().Position);

                }
            }
            else
            {
                // The push point is half the node's x scale along the car's x axis; with the
                // chassis scale of -4 that is local x = -2, so the vertical push pitches the car.
                if (magnitude > 0)
                {
                    m_chassis.addImpulse(
                        m_chassis.getOgreNode().Orientation * new Vector3(0.0f, 2.0f * elapsed, 0.0f),
                        m_chassis.getOgreNode().Position + m_chassis.getOgreNode().Orientation * new Vector3(this.m_chassis.getOgreNode().GetScale().x / 2, 0.0f, 0.0f));
                }
                else
                {
                    m_chassis.addImpulse(
                        m_chassis.getOgreNode().Orientation * new Vector3(0.0f, -2.0f * elapsed, 0.0f),
                        m_chassis.getOgreNode().Position + m_chassis.getOgreNode().Orientation * new Vector3(this.m_chassis.getOgreNode().GetScale().x / 2, 0.0f, 0.0f));
                }
            }
        }

        /// <summary>
        /// Turn the car left or right for using in arcades for drifting around corners
        /// </summary>
        /// <param name="magnitude"></param>
        /// <param name="elapsed"></param>
        public void turnCar(float magnitude, float elapsed)
        {
            // Which way should the car spin
            if (magnitude > 0)
            {
                this.turnWheels(new Degree(-30)); // wheel direction
            }
            else
            {
                this.turnWheels(new Degree(30)); // wheel direction
            }

            // Determine how many tires are planted
            int count = 0;
            foreach (CarTire tire in m_tires)
            {
                if ((tire.isAirBorne() == 0) && (tire.IsSteeringTire))
                {
                    ++count;
                }
            }

            // Turn the car
            if (count > 0)
            {
                Vector3 velocity = m_chassis.getVelocity();
                Vector3 pos = Vector3.ZERO;
                Quaternion orient = Quaternion.IDENTITY;
                m_chassis.getPositionOrientation(ref pos, ref orient);
                velocity = orient.Inverse() * velocity;

                // Scales turning by forward speed: zero when stopped, full at 20 or more, and
                // reversed when reversing; for example x = 10 gives 0.5, and with magnitude 30 and
                // elapsed 0.016 the impulse is 0.24.
                float disc = 0.05f * velocity.x;
                if (disc > 1) { disc = 1; }
                if (disc < -1) { disc = -1; }

                // With node scale x = -4 the point is Position + 5.5 along the car's x axis, the
                // same x distance setup gives the steering tires, so the car swings around its
                // rear.
                m_chassis.addImpulse(
                m_chassis.getOgreNode().Orientation * new Vector3(0.0f, 0.0f, disc * magnitude * elapsed),
                m_chassis.getOgreNode().Position - m_chassis.getOgreNode().Orientation * new Vector3(this.m_chassis.getOgreNode().GetScale().x - 1.5f, 0.0f, 0.0f));

            }
        }

        /// <summary>
        /// Ogre Newton Torque
        /// </summary>
        /// <param name="torque"></param>
        public void addTorque(float torque)
        {
            if ((mTorque > 0.0f && torque < 0.0f)
                || (mTorque < 0.0f && torque > 0.0f))
            {
                this.killTorque();
            }
            mTorque = torque;
            if (mTorque > 10000.0f)
            {
                mTorque = 10000.0f;
            }
            if (mTorque < -10000.0f)
            {
                mTorque = -10000.0f;
            }
        }

        public void killTorque()
        {
            mTorque = 0.0f;
        }

        /// <summary>
        /// Only records the angle; the steering tires receive it the next time userCallback runs.
        /// </summary>
        public void turnWheels(Degree turn)
        {
            mSteering = turn;
        }

        // Merely conforms the test implementation
        public override void setup()
        {
            /// Do a typical setup for a vehicle here. I.e. create tires, set everything up to start

            m_chassis.IsGravityEnabled = true;
            m_chassis.setAutoFreeze(0);
            m_chassis.setLinearDamping(0.01f);
            m_chassis.setAngularDamping(new Vector3(0.5f, 0.5f, 0.5f));

            Vector3 wheelOff = new Vector3(
                -m_chassis.getOgreNode().GetScale().x + 1.5f,
                -1.2f,
                -m_chassis.getOgreNode().GetScale().z - 0.6f);

            // Create the tires.
            for (int down = -1; down <= 1; down += 2)
            {
                for (int right = -1; right <= 1; right += 2)
                {
                    // Make tire properties

                    // Direction
                    Quaternion to = new Quaternion();
                    to.FromAngleAxis(new Degree((0)), Vector3.UNIT_Y);
                    Vector3 wheelPos = wheelOff * new Vector3(down + (down > 0 ? 0 : 0)/*wheel spacing*/, 0.5f/*wheel height*/, right);
                    // The pin runs along z, with its sign following down, so the two pairs get
                    // opposite pin directions.
                    Vector3 pin = new Vector3(0, 0, down);
                    // Mass
                    float mass = 100.0f;
                    float width = 1.26f;
                    float radius = 1.4136f;
                    float shock = 120.0f;
                    float spring = 7000;
                    float length = 0.5f;
                    int colID = 0;
                    bool steer = false;
                    // Only the pair at down = +1 (local x = +5.5) steers, and the other pair is
                    // what applyAcceleration counts as driving tires.
                    if (down > 0) steer = true;

                    // Create the tire.
                    CarTire tire = new CarTire(mSceneManager, pin, mass, width, radius, shock, spring, length, colID, steer);
                    AttachTire(tire, to, wheelPos);
                    // Relies on the wheel entity that OnAttached placed at index 0 of the tire's
                    // node.
                    tire.getOgreNode().GetAttachedObject(0).CastShadows = true;
                }
            }
        }

        /// <summary>
        /// Counts every grounded tire, steering or not, for the sideways damping below. Lateral
        /// slip is tuned from spin (getOmega × 1.488) and the square of the normal load;
        /// longitudinal slip is tuned from the longitudinal speed and the load.
        /// </summary>
        public override void userCallback()
        {
            int count = 0;
            /// Do a typical userCallback callback for a vehicle here.

            // Tweak tire properties for proper handling
            foreach (CarTire pTire in m_tires)
            {
                if (pTire.isAirBorne() == 0)
                {
                    ++count;
                }

                float omega = pTire.getOmega() * 0.372f * 4;
                float NLoad = pTire.getNormalLoad();

                /// Lateral forces
                pTire.setMaxSideSlipSpeed(omega * 0.1f);
                pTire.setSideSlipCoefficient(omega * NLoad * NLoad * 2.0f);

                /// Longitudinal forces
                omega = pTire.getLongitudinalSpeed();
                pTire.setMaxLongitudinalSlipSpeed(omega * 1.0f);
                pTire.setLongitudinalSlipCoefficient(omega * NLoad * 2.0f);

                if (pTire.IsSteeringTire)
                {
                    pTire.setSteeringAngle(mSteering);
                }
            }

            Vector3 velocity = m_chassis.getVelocity();
            Vector3 pos = Vector3.ZERO;
            Quaternion orient = Quaternion.IDENTITY;
            m_chassis.getPositionOrientation(ref pos, ref orient);
            // In car-local space z is the sideways axis, which is the component damped next.
            velocity = orient.Inverse() * velocity;
            // Sideways velocity loses count/12 per step; with all four tires down a third is
            // removed, with all four airborne nothing.
            velocity.z = velocity.z - ((count * velocity.z) / 12.0f);
            velocity = orient * velocity;
            m_chassis.setVelocity(velocity);
        }

        /// <summary>
        /// Perform updates for this time step
        /// </summary>
        public void update(float elapsed, bool isPlayer)
        {
            Vector3 newpos;
            SceneNode pnode = ChassisNode;
            int count = 0; // How many wheels are grounded
            // A point 100 units along the car's up axis is below the car only when that axis
            // points downward. Time accumulates only while alive, and the upward impulse is
            // applied 2 units off-centre along local z so it rolls the car back over.
            if ((ChassisNode.Position + ChassisNode.Orientation * new Vector3(0, 100, 0)).y < ChassisNode.Position.y)
            { // upside down, right this thing - after 15 seconds
                if (mHealth > 0.0f)
                {
                    mUpsideDownTime += elapsed;
                }
                if (mUpsideDownTime > 15.0f)
                {
                    m_chassis.addImpulse(new Vector3(0, 50, 0), ChassisNode.Position + ChassisNode.Orientation * new Vector3(0, 0, 2));
                    mUpsideDownTime = 0.0f;
                }
            }
            else
            {
                mUpsideDownTime = 0.0f;
            }

            // The death sequence runs only while tires remain attached: it detaches them, throws
            // the chassis up, plays the crash sound, shows the fire and reports the loss.
            if (mHealth < 0.0f)
            {
                if (m_tires.Count > 0)
                {
                    this.DetachAllTires();
                    m_chassis.addImpulse(new Vector3(0, 50, 0), ChassisNode.Position);
                    PlayHitCar();
                    mFire.Visible = true;
                    MotoWindow.Instance.Lost(this);
                }
            }

            foreach (CarTire pTire in m_tires)
            {
                /// Update tire graphic
                pTire.updateNode();

                // Rotate the wheel since you cant adjust torque
                if (pTire.IsSteeringTire)
                {
                    Quaternion temp = ChassisNode.Orientation;
                    newpos = temp.Inverse() * pTire.getOgreNode().Position;
                    newpos = pnode.Orientation * newpos;
                    pTire.getOgreNode().SetPosition(newpos.x, newpos.y, newpos.z);
                }

                // Count how many grounded wheels we have
                if (pTire.isAirBorne() == 0)
                {
                    ++count;
                }
            }

            newpos = pnode.Position;

            // A car below y = 0 is respawned at height 500 with z drawn from -300 up to but not
            // including 300, and with identity orientation.
            if (newpos.y < 0)
            {
                // reset position
                Random rand = new Random();
                newpos = new Vector3(0, 500, rand.Next(-300, 300));
                m_chassis.setPositionOrientation(newpos, Quaternion.IDENTITY);
            }

            // Add faux gravity if we are airborne
            if (count == 0)
            {
                m_chassis.addImpulse(new Vector3(0, -20 * elapsed, 0), newpos);
            }

            // Advanced for every car, so the player's Fire cooldown works too.
            mLastFire += elapsed;

            if (isPlayer == true)
            { // Stop updating stuff, the player doesnt need help
                return;
            }

            // Straightens the wheels each frame; any turnCar call below sets them again.
            turnWheels(new Degree(0));

            try
            {
                // A speed under 1 adds to the stuck time, and once past 2 s it keeps growing until
                // 6 s regardless of speed; after that any movement resets it. That gives about
                // four seconds of reversing with wheels at -30° before normal chasing resumes.
                if (mGoal != null)
                {
                    Vector3 v = m_chassis.getVelocity();
                    if (v.Length < 1 || (mStuckTime > 2 && mStuckTime < 6))
                    {
                        mStuckTime += elapsed;
                    }
                    else
                    {
                        mStuckTime = 0;
                    }
                    if (mStuckTime > 2)
                    { // We've been stuck for 2+ secs - back up and turn around
                        this.turnCar(30, elapsed);
                        this.applyAcceleration(-20, elapsed);
                        return;
                    }

                    // Steering

                    Vector3 goal = mGoal.Position;
                    goal.y = ChassisNode.Position.y;
                    Vector3 dir = goal - ChassisNode.Position;

                    Vector3 forward, left, up;

                    // Get the axes of the scene node's orientation
                    ChassisNode.Orientation.ToAxes(out forward, out left, out up);

                    float dotprodx = dir.DotProduct(forward);
                    // Goal straight ahead: atan2(d, 0) = 90, giving 0. Goal behind: -90 - 90 =
                    // -180, folded to 0 as well. Goal on +z: 0 - 90 = -90, which turns with +30.
                    float angule = Mogre.Math.ATan2(dotprodx, dir.DotProduct(up)).ValueDegrees - 90;

                    // move into -90 to 90 range
                    while (angule < -90)
                    {
                        angule += 180;
                    }
                    while (angule > 90)
                    {
                        angule -= 180;
                    }

                    // Check if we are turning in the correct direction
                    Vector3 dir2 = ChassisNode.Position + ChassisNode.Orientation * new Vector3(5, 0, 0);
                    bool right = true;
                    if ((goal - dir2).Length > dir.Length)
                    {
                        right = false;
                    }

                    // Hack for doing u-turn
                    if (mTurnTime > 5 && mTurnTime < 10)
                    {
                        right = !right;
                    }
                    if (mTurnTime > 10) { mTurnTime = 0.0f; }

                    bool straight = false;
                    if ((angule > 0.001f) || !right)
                    {
                        mTurnTime += elapsed;
                        this.turnCar(-30, elapsed);
                    }
                    else if (angule < -0.001f)
                    {
                        mTurnTime += elapsed;
                        this.turnCar(30, elapsed);
                    }
                    else
                    {
                        mTurnTime -= elapsed * 2;
                        this.turnWheels(new Degree(0));
                        straight = true;
                    }

                    // Shooting
                    if (WeaponType != Weapon.WeaponType.NONE)
                    {
                        if (mLastFire > 0.5f)
                        {
                            if (WeaponType == Weapon.WeaponType.WEAPON_DROP)
                            {
                                // The car should try to back over people
                                this.Fire();
                            }
                            else
                            {

                                if (straight)
                                {
                                    if ((mGoal.Position - ChassisNode.Position).Length < 150)
                                    {
                                        this.Fire();
                                    }
                                }
                            }
                        }
                    }

                    // Accelerates gently within 100 of the goal and hard otherwise;
                    // applyAcceleration still doubles or triples these at low speed.
                    if (dir.Length < 100)
                    {
                        this.applyAcceleration(2, elapsed);
                    }
                    else
                    {
                        this.applyAcceleration(20, elapsed);
                    }
                }
            }
            catch (NullReferenceException nre)
            {
                LogManager.Singleton.LogMessage(nre.Message);
                mGoal = null;
            }

            // An unarmed car targets the closest weapon pickup and an armed car the closest car;
            // the goal is refreshed whenever it is missing or older than 5 seconds.
            if ((mGoal == null) || (mRate > 5.0f))
            {
                if (WeaponType == Weapon.WeaponType.NONE)
                {
                    mGoal = MotoWindow.Instance.WeaponManager.getClosest(ChassisNode.Position);
                }
                else
                {
                    mGoal = MotoWindow.Instance.ClosestCar(ChassisNode.Position, ChassisNode);
                }
                mRate = 0;
            }
            mRate += elapsed;
        }

        /// <summary>
        /// Sets mNode, which ChassisNode returns, and attaches the physics body to it so the node
        /// follows the body; the mesh hangs on a child node shifted 0.5 in x.
        /// </summary>
        private Body MakeChassis(Vector3 size, Vector3 pos, Quaternion orient)
        {


            // Create the ogre graphics
            Entity ent1 = mSceneManager.CreateEntity("Chassis" + (mEntityCount++).ToString(), "GT.mesh");
            mNode = mSceneManager.RootSceneNode.CreateChildSceneNode("ChassisNode" + (mEntityCount++).ToString());
            SceneNode node1 = this.mNode.CreateChildSceneNode("ChassisCenter" + mEntityCount);
            node1.AttachObject(ent1);
            // Negative x and z scale turn the mesh round; setup derives the wheel offsets from
            // this scale, so both its sign and its size matter there.
            this.mNode.SetScale(-4, 4, -4);
            node1.SetPosition(node1.Position.x + 0.5f, node1.Position.y, node1.Position.z);


            // Create the newton collision body
            float mass = size.x * size.y * size.z * 2000;
            Vector3 inertia = new Vector3();
            inertia = MomentOfInertia.CalcBoxSolid(mass, size);

            ent1.NormaliseNormals = true; //slow, but fixes scaling
            ent1.CastShadows = true;

            Collision pColBody = new MogreNewt.CollisionPrimitives.Box(this.mWorld, size);
            Body chassis = new Body(this.mWorld, pColBody);
            pColBody.Dispose();
            chassis.attachToNode(this.mNode);
            chassis.setMassMatrix(mass, inertia);
            chassis.IsGravityEnabled = true;
            chassis.setPositionOrientation(pos, orient);


            return chassis;
        }


        /// <summary>
        /// Null until MakeChassis has run in the constructor.
        /// </summary>
        public SceneNode ChassisNode
        {
            get { return mNode; }
        }
    }
}
