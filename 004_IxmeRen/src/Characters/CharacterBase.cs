#region Using Directives

using Mogre;
using MogreNewt;
using System.Windows.Forms;

using System;
using System.Collections.Generic;

#endregion

namespace IxmeRen.Characters
{
    /// <summary>
    /// Base class that all inherit from for creating some sort of movable
    /// character.
    /// </summary>
    public class CharacterBase : CreationObject
    {
        #region Delegates

        /// <summary>
        /// Takes no arguments, so handlers get no details of the death.
        /// </summary>
        public delegate void KilledHandler();

        #endregion

        #region Enums

        /// <summary>
        /// Selector for how to control the character's movement
        /// </summary>
        public enum MovementControlTypes
        {
            /// <summary>
            /// Mouse axis options affect the model's heading (left and right)
            /// and the mouse will affect the camera's pitch (up and down)
            /// </summary>
            Relative,
            /// <summary>
            /// Mouse axis options affect the model's heading (left and right)
            /// and up and down movement.  Absolute model oriented movement.
            /// </summary>
            Absolute,
            /// <summary>
            /// Mouse axis options affect the model's heading (left and right)
            /// and up and down movement.  Circular model oriented movement.
            /// </summary>
            Circular,
            /// <summary>
            /// The subclass gives the movement directions; the mouse does not turn the model.
            /// </summary>
            Static
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Style of movement to use
        /// </summary>
        protected MovementControlTypes movementControlType;

        /// <summary>
        /// Boolean to determine if the character should jump on the next frame
        /// </summary>
        protected bool jump;

        /// <summary>
        /// Determines if the character is allowed to jump
        /// </summary>
        protected bool canJump = true;

        /// <summary>
        /// Scale of the downward force applied when in the air
        /// </summary>
        protected float gravity = 1f;

        /// <summary>
        /// The movement vector used to build the forces on the body
        /// </summary>
        protected Vector3 translateVector = Vector3.ZERO;

        /// <summary>
        /// Scale used for movement
        /// </summary>
        protected float moveScale = 50f;

        /// <summary>
        /// Newton material id
        /// </summary>
        protected MaterialID characterMat;

        /// <summary>
        /// Newton material object
        /// </summary>
        protected MaterialPair characterPair;

        /// <summary>
        /// Amount of force to apply when jumping
        /// </summary>
        protected float jumpForce;

        /// <summary>
        /// Amount of force to use in moving when on the ground and free to move
        /// </summary>
        protected float movementSpeed;

        /// <summary>
        /// Amount of force to use in moving when in the air and free to move
        /// </summary>
        protected float movementSpeedAir;

        /// <summary>
        /// Amount of friction to use when on the ground
        /// </summary>
        protected float terrainFriction;

        /// <summary>
        /// Amount of friction to use when in the air
        /// </summary>
        protected float airFriction;

        /// <summary>
        /// Sets the speed of change for the heading of the character
        /// </summary>
        private float turnSpeed;

        /// <summary>
        /// The character's name of the object
        /// </summary>
        protected string characterName;

        /// <summary>
        /// The height of where the entity is placed vs. the ground
        /// </summary>
        private float groundHeight;

        /// <summary>
        /// Determines whether of the character is animated using mesh
        /// animations
        /// </summary>
        private bool animated;

        /// <summary>
        /// Determines if the animation transition has ended or not
        /// </summary>
        private bool inCurrentAnimation;

        /// <summary>
        /// the amount of time used to transition from one mesh animation to
        /// another
        /// </summary>
        private float animTransTime;

        /// <summary>
        /// The speed of the transition from one mesh animation to another
        /// </summary>
        private float animTransSpeed = 4f;

        /// <summary>
        /// Contains the currently running mesh animation
        /// </summary>
        protected AnimationState currentAnimation;

        /// <summary>
        /// Contains the list of mesh animations availible to use
        /// </summary>
        private Dictionary<string, AnimationState> animations;

        /// <summary>
        /// Used to determine if the character is above the ground or not
        /// </summary>
        private bool grounded;

        /// <summary>
        /// Used to determine the height of the ground vs. where the character
        /// is seen
        /// </summary>
        private float heightOfGround;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets how high off the ground this character is
        /// </summary>
        protected float GroundHeight
        {
            get { return groundHeight; }
            set { groundHeight = value; }
        }

        /// <summary>
        /// Determines if the character's mesh is animated or not
        /// </summary>
        public bool Animated
        {
            get { return animated; }
            set { animated = value; }
        }

        /// <summary>
        /// The speed that the character head in the current direction
        /// </summary>
        protected float TurnSpeed
        {
            get { return turnSpeed; }
            set { turnSpeed = value; }
        }
        /// <summary>
        /// Gets/sets the amount of friction applied to the player when on the
        /// ground
        /// </summary>
        public float TerrainFriction
        {
            get { return terrainFriction; }
            set { terrainFriction = value; }
        }
        /// <summary>
        /// Gets/sets the amount of friction applied to the player when in the
        /// air
        /// </summary>
        public float AirFriction
        {
            get { return airFriction; }
            set { airFriction = value; }
        }
        /// <summary>
        /// Gets/sets the force used to determine how fast the character's
        /// engine kicks in
        /// </summary>
        public float MovementSpeed
        {
            get { return movementSpeed; }
            set { movementSpeed = value; }
        }
        /// <summary>
        /// Gets/sets the force used to determine how fast the character's
        /// movements are when in the air
        /// </summary>
        public float MovementSpeedAir
        {
            get { return movementSpeedAir; }
            set { movementSpeedAir = value; }
        }
        /// <summary>
        /// Gets/sets the force that the character's jump will push them up
        /// </summary>
        public float JumpForce
        {
            get { return jumpForce; }
            set { jumpForce = value; }
        }
        /// <summary>
        /// Sets the terrain softness, higher values do not allow for as much
        /// penetration of the terrain.
        /// </summary>
        public float TerrainSoftness
        {
            set { characterPair.SetDefaultSoftness(value); }
        }
        /// <summary>
        /// Sets the terrain elasticity, higher values are more rigid and
        /// rough, less elasticity means less bounce.
        /// </summary>
        public float TerrainElasticity
        {
            set { characterPair.SetDefaultElasticity(value); }
        }
        /// <summary>
        /// Returns true if the character is on the ground or not
        /// </summary>
        public bool Grounded
        {
            get { return grounded; }
        }
        /// <summary>
        /// Returns the height from the ground
        /// </summary>
        public float HeightOfGround
        {
            get { return heightOfGround; }
        }
        /// <summary>
        /// Returns all the animations currently available for use
        /// </summary>
        public Dictionary<string, AnimationState> Animations
        {
            get { return animations; }
        }

        #endregion

        #region Constructors

        public CharacterBase(EngineGameState gameState, string id,
            string mesh, string material, Vector3 scale)
            : this(gameState, id, mesh, material, scale, MaterialTypes.Character, 
                CollisionTypes.Box)
        {
        }

        public CharacterBase(EngineGameState gameState, string id,
            string mesh, string material, Vector3 scale, MaterialTypes matType,
            CollisionTypes colType)
            : this(gameState, id, mesh, material, scale, matType,
            colType, false, null)
        {
        }

        /// <summary>
        /// Main constructor for any characters to be created, instantiates a
        /// new character from parameters
        /// </summary>
        /// <param name="gameState">the current game state</param>
        /// <param name="id">the id (name) of the character</param>
        /// <param name="mesh">the mesh to use for the character</param>
        /// <param name="material">the material to use for the character</param>
        /// <param name="scale">the scale to use for the character</param>
        /// <param name="matType">the Newton material type to use for the
        /// character</param>
        /// <param name="colType">the collision type to use for the character
        /// </param>
        /// <param name="animated">whether the character is animated with mesh
        /// animations or not</param>
        /// <param name="initialAnimation">the mesh animation to start with,
        /// if any</param>
        public CharacterBase(EngineGameState gameState, string id,
            string mesh, string material, Vector3 scale, MaterialTypes matType,
            CollisionTypes colType, bool animated, string initialAnimation)
            : base(gameState, id, mesh, material, Vector3.ZERO,
            Quaternion.IDENTITY, scale, -1, matType, colType)
        {
            // Relative is the default. CalculateDirection has no branch for Circular, so with
            // Circular the direction vectors stay as the caller passed them unless a subclass
            // overrides it.
            movementControlType = MovementControlTypes.Relative;
            Type = ObjectTypes.NonPlayerCharacter;

            Body.AngularDamping = new Vector3(2, 2, 2);
            Body.LinearDamping = 2;
            // Auto-freeze is off so a resting body keeps receiving force callbacks and can still
            // respond to input.
            Body.AutoFreeze = false;

            Body.ForceCallback +=
                new ForceCallbackHandler(Player_ForceCallback);

            // The character gets its own material group so its pairing with terrain can be tuned
            // apart from other bodies.
            characterMat = gameState.MaterialIDManager.AddNewID(matType);
            Body.MaterialGroupID = characterMat;
            
            characterPair =
                gameState.MaterialIDManager.AddNewPair(matType, MaterialTypes.Terrain);
            // Contact friction with terrain is zeroed. Ground and air friction are instead applied
            // as linear damping in the force callback.
            characterPair.SetDefaultFriction(0, 0);

            terrainFriction = 1;
            airFriction = 0;

            movementSpeed = 1;
            movementSpeedAir = 0.25f;
            
            turnSpeed = 1;

            this.animated = animated;
            if (animated)
            {
                // Only created for animated characters. Otherwise Animations returns null.
                animations = new Dictionary<string, AnimationState>();
                if (Entity.AllAnimationStates != null)
                {
                    AnimationStateIterator it =
                        Entity.AllAnimationStates.GetAnimationStateIterator();
                    while (it.MoveNext())
                    {
                        CEDebug.WriteLine(it.Current.AnimationName);
                        // Every state is enabled and looping at weight 0, so blending only has to
                        // move weights.
                        it.Current.Loop = true;
                        it.Current.Enabled = true;
                        it.Current.Weight = 0;
                        // Dictionary.Add throws if the mesh reports two animations with the same
                        // name.
                        animations.Add(it.Current.AnimationName, it.Current);
                        // The name match ignores case. If nothing matches, currentAnimation stays
                        // null and every weight stays 0.
                        if (initialAnimation != null && it.Current.AnimationName.ToLower() ==
                            initialAnimation.ToLower())
                        {
                            currentAnimation = it.Current;
                            it.Current.Weight = 1;
                            inCurrentAnimation = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region IDisposable Members

        public override void Dispose()
        {
            // The material named from this ID is removed before base disposal.
            MaterialManager.Singleton.Remove("manual1Material" + ID);
            base.Dispose();
        }

        #endregion

        /// <summary>
        /// Gets called before ForceCallback. Good for doing force calculations
        /// </summary>
        protected virtual void ForceCallback()
        {
        }
        
        /// <summary>
        /// Allows you to change up direction, forward direction, and strafe
        /// direction given the settings of the character
        /// </summary>
        /// <param name="direction">the forward direction to use</param>
        /// <param name="strafe">the strafe direction to use</param>
        /// <param name="up">the upwards direction to use</param>
        protected virtual void CalculateDirection(ref Vector3 direction,
            ref Vector3 strafe, ref Vector3 up)
        {
            // Relative uses the body's current orientation, so "forward" turns with the character.
            // Absolute always uses world axes.
            if (movementControlType == MovementControlTypes.Relative)
            {
                // get relative space directions
                direction = Body.Orientation * Vector3.UNIT_Z;
                strafe = Body.Orientation * Vector3.UNIT_X;
                up = Body.Orientation * Vector3.UNIT_Y;
            }
            else if (movementControlType == MovementControlTypes.Absolute)
            {
                // get world space directions
                direction = Vector3.UNIT_Z;
                strafe = Vector3.UNIT_X;
                up = Vector3.UNIT_Y;
            }
        }

        /// <summary>
        /// Gets called after CalculateForce, used to adjust the object's force
        /// elements. Called only if InputEnabled is true
        /// </summary>
        /// <param name="body">the Newton body to transform</param>
        protected virtual void ForceCallback2(Body body)
        {
        }

        /// <summary>
        /// Main force callback for the character, used to determine the forces
        /// used to move the character.
        /// </summary>
        /// <param name="body">the Newton body to transform</param>
        protected void Player_ForceCallback(Body body)
        {
            // While input is disabled this callback adds no force, and the subclass hooks are not
            // called.
            if (gameState.InputEnabled)
            {
                // Prejump, call the character's own callback
                ForceCallback();

                // Need directions compensated for object transform
                // and to make sure motion is relative to object's body
                Vector3 direction = Vector3.ZERO;
                Vector3 strafe = Vector3.ZERO;
                Vector3 up = Vector3.ZERO;

                CalculateDirection(ref direction, ref strafe, ref up);

                // Used in raycasting for ground detection
                Vector3 r2 = PositionBiased -
                    new Vector3(0, (Size.y * 0.25f), 0);

                Vector3 r1 = PositionBiased -
                    new Vector3(0, (GroundHeight + Size.y * 0.75f), 0);

                // Logic to determine if the character should be affected by
                // the ground, either in the air or on the ground
                grounded = false;
                // Without gravity the character counts as grounded even if the ray hits nothing.
                if (!IsGravityEnabled)
                {
                    grounded = true;
                }
                BasicRaycast rayCast = new BasicRaycast(World, r2, r1);
                for (int i = 0; i < rayCast.HitCount; i++)
                {
                    // The character's own body is skipped. mDistance is a fraction of the ray, and
                    // only hits in its first 55% count as ground.
                    if (rayCast.GetInfoAt(i).mBody != body &&
                        rayCast.GetInfoAt(i).mDistance <= .55f)
                    {
                        grounded = true;
                        // Interpolates the hit height along the ray. Example: r2.y 10, r1.y 8.5
                        // and distance 0.4 give 10 - 1.5 * 0.4 = 9.4.
                        heightOfGround = r2.y + (r1.y - r2.y)
                            * rayCast.GetInfoAt(i).mDistance;
                        // The first qualifying hit wins, in the order the raycast returns them.
                        break;
                    }
                }

                // Allow jumping
                if (grounded)
                {
                    // A jump request is consumed only on the ground. Set while airborne, it stays
                    // pending and fires on the next grounded callback.
                    if (jump)
                    {
                        // Replaces the vertical component rather than adding to it.
                        translateVector.y = JumpForce;
                        jump = false;
                    }

                    // check if the body is on a surface at first, and apply
                    // friction
                    body.LinearDamping = terrainFriction * 2;

                    // Apply movement force
                    translateVector *= MovementSpeed;
                }

				// check if in air, apply less movement and friction
			    if (!grounded)
			    {
			        // translateVector is a field and is not reset here. While airborne its y drops
			        // by 100 * gravity on every callback until something resets it.
			        translateVector.y -= 100f * gravity;

			        body.LinearDamping = airFriction * 2;

			        // Apply movement force
			        translateVector *= MovementSpeed;
			    }

            	// Apply the callback for the subclass, called after movement
                // determined, and transform is setup
                ForceCallback2(body);

                // get body linear velocity
                Vector3 vel = body.Velocity;

                // calculate linear force from input
                Vector3 v1 = direction * translateVector.z;
                // Each axis vector is scaled by its own input component: z drives forward, x
                // drives strafe and y drives up.
                Vector3 v2 = strafe * translateVector.x;
                Vector3 v3 = up * translateVector.y;

                // The gap between target and current velocity, divided by the time step, is the
                // acceleration that closes it in one step. It is halved below. Example: target z
                // 10, velocity z 4 and step 1/60 give 6 * 60 * 0.5 = 180 per unit mass.
                Vector3 total = (v1 - vel) / World.TimeStep;
                Vector3 total2 = (v2 - vel) / World.TimeStep;
                // Not divided by the time step, so the vertical correction is much weaker per unit
                // of velocity gap than the horizontal one.
                Vector3 total3 = (v3 - vel);

                total = total * .5f;
                total2 = total2 * .5f;
                total3 *= .5f;

                // Only the horizontal parts of the forward and strafe terms are kept, and only the
                // vertical part of the up term, so the axes don't fight.
                Vector3 horizForce = new Vector3(total.x, 0, total.z);
                Vector3 horizForce2 = new Vector3(total2.x, 0, total2.z);
                Vector3 vertForce = new Vector3(0, total3.y, 0);

                // Scaling by mass turns the acceleration into a force, so heavier bodies respond
                // the same way.
                horizForce *= body.Mass;
                horizForce2 *= body.Mass;
                vertForce *= body.Mass;

                Vector3 finalForce = horizForce + horizForce2 + vertForce;

                // apply force to body
                body.AddForce(finalForce);
            }
        }

        #region Frame Listeners

        /// <summary>
        /// Empty hooks for subclasses. Nothing here calls them.
        /// </summary>
        public virtual void FrameStarted(float elapsedTime)
        {
        }

        public virtual void FrameEnded()
        {
        }

        #endregion

        /// <summary>
        /// Set or change the current animation for the character's mesh
        /// </summary>
        /// <param name="animName">name of the animation to use</param>
        /// <param name="elapsedTime">time passed since last call (in ms)</param>
        /// <exception cref="exception">Hopefully throws an exception or gives
        /// a proper warning when an animation with the given name doesn't
        /// exist.</exception>
        public void SetAnimationState(string animName, float elapsedTime)
        {
            // Plays at normal speed.
            SetAnimationState(animName, elapsedTime, 1.0f);
        }

        public void SetAnimationState(string animName, float elapsedTime, float speed)
        {
            // Does nothing for non-animated characters, whose animation dictionary is null.
            if (!animated)
                return;

            // The box is informational only. The lookup below still throws KeyNotFoundException
            // for the missing name.
            if (!animations.ContainsKey(animName))
            {
                MessageBox.Show("Could not find animation: " + animName);
            }

            AnimationState newAnimation = animations[animName];

            // A switch restarts the blend. Asking again for the current animation continues any
            // blend in progress.
            if (currentAnimation != newAnimation)
            {
                currentAnimation = newAnimation;
                // All states are set to loop in the constructor, so this reset only applies if a
                // caller turned Loop off.
                if (!newAnimation.Loop)
                {
                    newAnimation.TimePosition = 0;
                }

                inCurrentAnimation = false;
                // The timer runs down by elapsedTime * animTransSpeed per call. Example: at speed
                // 4 and elapsedTime 0.05, the new weight rises 0.2 per call and the timer reaches
                // 0 after 5 calls.
                animTransTime = 1.0f;
            }

            if (!inCurrentAnimation)
            {
                foreach (AnimationState animState in animations.Values)
                {
                    if (animState == currentAnimation)
                    {
                        animState.Weight += elapsedTime * animTransSpeed;

                        if (animState.Weight > 1.0f)
                        {
                            animState.Weight = 1.0f;
                        }
                    }
                    else
                    {
                        // The timer is checked before it is decremented below, so old weights snap
                        // to 0 on the call after it runs out. Only this branch ends the
                        // transition, so it needs at least one other animation in the dictionary.
                        if (animTransTime <= 0.0f)
                        {
                            animState.Weight = 0.0f;
                            inCurrentAnimation = true;
                        }
                        else
                        {
                            animState.Weight -= elapsedTime * animTransSpeed;

                            if (animState.Weight < 0.0f)
                            {
                                animState.Weight = 0.0f;
                            }
                        }
                    }
                }

                if (animTransTime > 0.0f)
                {
                    animTransTime -= elapsedTime * animTransSpeed;
                }
            }

            // Only the current animation's time advances. The others keep their position while
            // fading out. A zero elapsed time skips the call.
            if (animated && currentAnimation != null && elapsedTime != 0f)
                currentAnimation.AddTime(elapsedTime * speed);
        }
    }
}
