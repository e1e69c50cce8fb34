/*
 * Spawns and runs one projectile or pickup in the Mogre scene and the Newton physics world. The
 * constructor picks mesh, scale, particle effect and collision shape by WeaponType. When an owner
 * is given, it places the body relative to the owner and launches it with the owner's velocity.
 * WeaponManager calls update each frame, which steers tracking and fired shots. Once the timeout
 * has passed, update tears down the node, entity, effect and body and returns false, and Die
 * forces that teardown.
 */
using System;
using Mogre;
using MogreNewt;

namespace Motoclash
{
    public class Weapon
    {
        /// <summary>
        /// Only ITEM_DROP, ITEM_FIRE and ITEM_TRACKING get the "Item" name prefix and their own
        /// meshes; the other ITEM_ values fall through to the default missile setup.
        /// </summary>
        public enum WeaponType
        {
            NONE,
            WEAPON_DROP,
            WEAPON_FIRE,
            WEAPON_TRACKING,
            WEAPON_DEFENSIVE,
            ITEM_DROP,
            ITEM_FIRE,
            ITEM_TRACKING,
            ITEM_DEFENSIVE,
            ITEM_HEALTH,
            ITEM_BOOST

        };

        SceneNode mNode;
        Body mBody;
        World World;
        SceneManager SceneManager;
        /// <summary>
        /// A value of 0 or less disables expiry in update; otherwise the weapon is destroyed once
        /// mTimeAlive exceeds it.
        /// </summary>
        float mTimeout;
        float mDamage;
        SceneNode mCurrentTarget;

        SceneNode mOwner;
        MogreNewt.Body mOwnerBody;

        float mTimeAlive;

        WeaponType mType;
        ParticleSystem mEffect;

        /// <summary>
        /// The owner body's velocity captured at launch; WEAPON_FIRE keeps pushing along it in
        /// update.
        /// </summary>
        Vector3 mOriginalVector;

        public Weapon(SceneManager mgr, World world, String mesh, uint entitynum, MaterialID material, SceneNode owner, Body ownerbody, WeaponType type, float damage, float timeout, bool canHitOwner)
        {
            string name;
            // The entity name is the prefix plus entitynum, e.g. "Weapon7", and the scene node
            // adds "Node"; update relies on that suffix when it strips four characters to find the
            // entity.
            if (type == WeaponType.ITEM_DROP || type == WeaponType.ITEM_FIRE || type == WeaponType.ITEM_TRACKING)
                name = "Item" + entitynum;
            else
                name = "Weapon" + entitynum;

            float mass = 80;
            Vector3 scale;

            scale = new Vector3(5.0f, 5.0f, 5.0f);

            SceneManager = mgr;

            // Every branch, including default, assigns mesh, so the mesh argument is replaced by
            // the type's own mesh; types not listed get the WEAPON_FIRE setup.
            switch (type)
            {
                case WeaponType.ITEM_FIRE:
                    mesh = "STD_item.mesh";
                    break;

                case WeaponType.ITEM_TRACKING:
                    mesh = "TRACK_item.mesh";
                    break;

                case WeaponType.ITEM_DROP:
                    mesh = "BOMB_item.mesh";
                    break;

                case WeaponType.WEAPON_DROP:
                    mesh = "bomb.mesh";
                    // A timeout of 0 means a dropped bomb never expires by time; it lives until
                    // Die is called or it falls below y = 0.
                    timeout = 0;
                    scale = new Vector3(1, 1, 1);
                    break;

                case WeaponType.WEAPON_TRACKING:
                    mesh = "missile.mesh";
                    mEffect = SceneManager.CreateParticleSystem(name + ".sparks", "Sparks2");
                    break;

                default:
                case WeaponType.WEAPON_FIRE:
                    mesh = "missile.mesh";
                    mEffect = SceneManager.CreateParticleSystem(name + ".sparks", "Sparks");
                    scale = new Vector3(1, 1, 1);
                    break;
            }



            Entity entity = mgr.CreateEntity(name, mesh);
            mNode = mgr.RootSceneNode.CreateChildSceneNode(name + "Node");
            mNode.AttachObject(entity);
            mNode.SetScale(scale);

            try
            {
                if (mEffect != null)
                {
                    mNode.AttachObject(mEffect);
                }
            }
            catch (NullReferenceException e)
            {
                LogManager.Singleton.LogMessage(e.Message);
            }

            MogreNewt.Collision col;
            Vector3 inertia;

            // Bombs collide as an ellipsoid and everything else as a box, both sized by scale: 5
            // for items and tracking missiles, 1 for bombs and fired missiles.
            if (type == WeaponType.WEAPON_DROP)
            {
                col = new MogreNewt.CollisionPrimitives.Ellipsoid(world, scale);
                inertia = MogreNewt.MomentOfInertia.CalcEllipsoidSolid(mass, scale);
            }
            else
            {
                col = new MogreNewt.CollisionPrimitives.Box(world, scale);
                inertia = MogreNewt.MomentOfInertia.CalcBoxSolid(mass, scale);
            }

            mBody = new Body(world, col);
            col.Dispose();
            // Stores this Weapon on the body, so code that holds only the body can get the Weapon
            // back.
            mBody.setUserData(this);
            mBody.setMaterialGroupID(material);
            mBody.setMassMatrix(mass, inertia);
            mBody.IsGravityEnabled = true;
            mBody.attachToNode(mNode);

            mType = type;
            mOwner = owner;
            mOwnerBody = ownerbody;
            mTimeout = timeout;
            mDamage = damage;
            mCurrentTarget = null;
            World = world;
            SceneManager = mgr;

            // Only owned weapons are placed and launched; items have no owner and stay where
            // CreateItem puts them.
            if (owner != null)
            {
                Vector3 p;
                if (mType == WeaponType.WEAPON_DROP)
                {
                    p = new Vector3(-20.0f, 0, 0);
                }
                else if (mType == WeaponType.WEAPON_TRACKING)
                {
                    // Tracking missiles get a timeout of 20 whatever value was passed in.
                    mTimeout = 20.0f;
                    mBody.setLinearDamping(0.0f);
                    p = new Vector3(15, 5, 0);
                }
                else
                {
                    mBody.setLinearDamping(0.0f);
                    p = new Vector3(15, 1, 0);
                }
                // p is an offset in the owner's local frame, rotated into world space; with
                // identity orientation, the fire offset (15, 1, 0) spawns the shot 15 along x and
                // 1 along y from the owner.
                mBody.setPositionOrientation(owner.Position + (owner.Orientation * p), owner.Orientation);

                // The shot starts with the owner body's velocity; fire and tracking types then get
                // 100 added along the owner's local x.
                mOriginalVector = mOwnerBody.getVelocity();
                mBody.setVelocity(mOriginalVector);

                if (mType == WeaponType.WEAPON_FIRE || mType == WeaponType.WEAPON_TRACKING)
                {
                    Vector3 ownerPos = new Vector3();
                    Quaternion orient = new Quaternion();
                    ownerbody.getPositionOrientation(ref ownerPos, ref orient);

                    mBody.setVelocity(mBody.getVelocity() + orient * new Vector3(100.0f, 0, 0));
                }
            }
        }

        public Vector3 Position
        {
            get { return mNode.Position; }
        }

        /// <summary>
        /// Becomes false once update has destroyed the node after the timeout.
        /// </summary>
        public bool Valid
        {
            get
            {
                if(mNode != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        
        }

        public SceneNode Node
        {
            get { return mNode; }
        }

        public void SetScale(Vector3 scale)
        {
            mNode.SetScale(scale);
        }

        public float Damage
        {
            get { return mDamage; }
        }

        /// <summary>
        /// Only the position changes; the body's current orientation is read back and kept.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            Vector3 p = new Vector3(); Quaternion q = new Quaternion();
            mBody.getPositionOrientation(ref p, ref q);
            mBody.setPositionOrientation(position, q);
        }

        public void ZeroVelocity()
        {
            mBody.setVelocity(Vector3.ZERO);
        }

        public WeaponType Type
        {
            get { return mType; }
        }

        /// <summary>
        /// Puts mTimeAlive past a timeout of 1, so the next timeout check (2 + elapsed &gt; 1)
        /// destroys the weapon, even for bombs and items whose timeout was 0.
        /// </summary>
        public void Die()
        {
            mTimeAlive = 2.0f;
            mTimeout = 1.0f;
        }

        /// <summary>
        /// Returns false when the weapon is already gone or has just been destroyed, which tells
        /// WeaponManager to drop it.
        /// </summary>
        public bool update(float elapsed)
        {
            if (mNode == null || mBody == null)
            {
                return false;
            }

            // Falling below y = 0 calls Die, so the teardown below runs in this same call.
            if (mNode.Position.y < 0)
            {
                Die();
            }
            mTimeAlive += elapsed;

            if (mTimeout > 0 && mTimeAlive > mTimeout)
            {
                if (mNode != null)
				{
					mNode.DetachAllObjects();
					// Strips the 4-character "Node" suffix to get the entity name, e.g.
					// "Item3Node" becomes "Item3".
					SceneManager.DestroyEntity(mNode.Name.Substring(0, mNode.Name.Length - 4));
					if (mEffect != null)
					{
						SceneManager.DestroyParticleSystem(mEffect);
						mEffect = null;
					}
					if (mBody != null)
					{
						mBody.Dispose();
						mBody = null;
					}
					// The node is removed from the root, destroyed by name, and only then cleared.
					SceneManager.RootSceneNode.RemoveChild(mNode);
					SceneManager.DestroySceneNode(mNode.Name);
					mNode = null;

					MotoWindow.Instance.FreeWeapon();
				}
                return false;
            }

            // Items have no owner, so they only age and never steer.
            if (mOwner == null) return true;

            Vector3 ppos = new Vector3();
            Quaternion porientation = new Quaternion();

            // Each frame the target is whatever MotoWindow.ClosestCar returns for this position
            // and owner; the impulse is elapsed × 150 along the unit direction, e.g. 3 per frame
            // at elapsed 0.02.
            if (mType == WeaponType.WEAPON_TRACKING)
            {
                mCurrentTarget = MotoWindow.Instance.ClosestCar(mNode.Position, mOwner);
                if (mCurrentTarget != null)
                {
                    mBody.getPositionOrientation(ref ppos, ref porientation);
                    mBody.addImpulse(elapsed * 150 * (mCurrentTarget.Position - mNode.Position).NormalisedCopy, ppos);
                }
            }
            else if (mType == WeaponType.WEAPON_FIRE)
            {
                // Fired shots are pushed along the launch velocity only while their speed is under
                // 100; elapsed 0.02 with mOriginalVector (50, 0, 0) adds an impulse of (100, 0,
                // 0).
                Vector3 f = mBody.getVelocity();
                if (f.Length < 100.0f)
                {
                    mBody.getPositionOrientation(ref ppos, ref porientation);
                    mBody.addImpulse(elapsed * 100.0f * mOriginalVector, ppos);
                }
            }
            return true;
        }

    };
}
