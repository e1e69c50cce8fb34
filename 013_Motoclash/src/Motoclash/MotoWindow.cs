/*
 * Runs a car-combat game on the Mogre framework: it builds the scene from a level file and paged
 * terrain, creates four cars (one or two driven from the keyboard), and steps a Newton physics
 * world in fixed 0.01-second slices each frame. Key events fill a pressed-state dictionary, and
 * HandleInput reads it once per frame to steer, fire and flip debug settings. Contacts between the
 * weapon and car material groups go through a nested callback that applies damage, hands out items
 * and refreshes the weapon GUI through the static Instance. Terrain tiles get Newton
 * tree-collision bodies when they load, cached to disk under the tile name, and these are
 * destroyed when the tile unloads. Frame-start listeners move the cameras behind the cars, size
 * the health bars and decide when the game ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Axiom;
using Mogre;
using MogreNewt;
using PLSM2Helper;
using MogreNewt.CollisionPrimitives;
using FSLOgreCS;

namespace Motoclash
{
    /// <summary>
    /// The framework base calls the overridden hooks below to configure, load resources, create
    /// cameras, viewports, input and the scene, and to register frame listeners; the fields here
    /// are shared by all of them.
    /// </summary>
    class MotoWindow : Mogre.Framework
    {
        #region Fields
        /// <summary>
        /// The constructor overwrites this, so the initializer has no effect. When true,
        /// mMainCar[1] is driven by the arrow keys and Right Control and gets its own viewport,
        /// health bar and win/lose message.
        /// </summary>
        bool useSplitScreen = true;
        /// <summary>
        /// Used as the length of mMainCar and in the end-of-game count. CreateScene fills indexes 0
        /// to 3 explicitly, so a different value needs matching car constructions there.
        /// </summary>
        int Opponents = 4;
        Random mRandom = new Random();
        /// <summary>
        /// CreateInput adds an entry for every KeyCodes value, so indexing by a key never throws
        /// after that. Several handlers reset an entry to false so that the action runs once per
        /// press instead of every frame.
        /// </summary>
        Dictionary<Axiom.Input.KeyCodes, bool> mKeys = new Dictionary<Axiom.Input.KeyCodes, bool>();

        private MogreNewt.World mNewtWorld;
        /// <summary>
        /// World bounds passed to setWorldSize in SetupResources: a cube from -10000 to 10000 on
        /// each axis.
        /// </summary>
        private Vector3 minWorld;
        private Vector3 maxWorld;

        private SceneNode rayLine;

        /// <summary>
        /// Set once by DoEndGame. From then on HandleInput only waits for Escape, Space or Enter to
        /// shut down.
        /// </summary>
        private bool GameEnded = false;
        /// <summary>
        /// Until this is true, physics is not stepped, driving input is ignored and the instruction
        /// overlays are re-shown after each viewport render.
        /// </summary>
        private bool GameStarted = false;

        //Physics simulation variable.
        private float mElapsed = 0.0f;

        /// <summary>
        /// Maps tile names of the form "terrain_X_Z" to their scene node. TileLoaded uses it to
        /// skip repeated load events, and TileUnloaded uses it to decide whether there is anything
        /// to tear down.
        /// </summary>
        Dictionary<string, SceneNode> mTileLoaded = new Dictionary<string, SceneNode>();
        /// <summary>
        /// Newton body per loaded tile, keyed by the same name as mTileLoaded, so that TileUnloaded
        /// can dispose it.
        /// </summary>
        Dictionary<string, Body> mBodyLoaded = new Dictionary<string,Body>();
        /// <summary>
        /// Load-tile handler and its wrapper. They are kept in fields so that DestroyScene can pass
        /// the same instances to the remove-listener options.
        /// </summary>
        PagingLandscapeEventHandler mPLSMEventHandler = null;
        PagingLandscapeDelegate mPLSMDelegate = null;

        /// <summary>
        /// Same pair as above for the unload-tile event.
        /// </summary>
        PagingLandscapeEventHandler mPLSMEventHandler2 = null;
        PagingLandscapeDelegate mPLSMDelegate2 = null;
        /// <summary>
        /// Appended to the entity names "box" and "track" to keep each entity name unique. It grows
        /// by one with each entity created.
        /// </summary>
        private uint mEntityCount = 0;

        /// <summary>
        /// Newton material groups created in SetupResources. CreateScene pairs weapon with car and
        /// car with car, and both pairs route contacts to mCollisionCallback.
        /// </summary>
        public MaterialID carMaterial;
        public MaterialID weaponMaterial;

        /// <summary>
        /// Magnitudes passed to applyAcceleration and turnCar. HandleInput negates them for reverse
        /// and for left turns.
        /// </summary>
        float mAccel = 20f;
        float mTurn = 30f;

        /// <summary>
        /// Index 0 is player one. Index 1 is player two only in split screen; otherwise the arrow
        /// keys also drive index 0.
        /// </summary>
        Car[] mMainCar;

        Viewport Viewport2;
        Camera Camera2;

        public WeaponManager WeaponManager;

        /// <summary>
        /// Seconds since the last random item drop. Newton_FrameStarted drops a batch once this
        /// passes 5 and then resets it.
        /// </summary>
        private float mWeaponBurst = 0;

        /// <summary>
        /// Remaining budget of random item boxes. DropRandomWeapons lowers it and FreeWeapon raises
        /// it. It starts at 100, and the 10 dropped in CreateScene leave 90.
        /// </summary>
        int RandomWeaponCount = 100;

        /// <summary>
        /// One callback instance shared by both material pairs, so userProcess must sort out which
        /// kinds of bodies met.
        /// </summary>
        WeaponCarCollisionCallback mCollisionCallback = new WeaponCarCollisionCallback();

        private FSLSoundObject mMusic;

        /// <summary>
        /// Set in the constructor. The nested callback reaches the window through Instance to
        /// update the GUI.
        /// </summary>
        private static MotoWindow instance;
        #endregion

        #region MogreNewt methods

        /// <summary>
        /// Newton contact callback for weapon-car and car-car contacts. userProcess reads the user
        /// data of both bodies and dispatches: any non-Weapon user data is cast to Car. The integer
        /// it returns is Newton's accept (1) or reject (0) value for the contact.
        /// </summary>
        class WeaponCarCollisionCallback : ContactCallback
        {
            void CarToCar(Car car1, Car car2)
            {
                // Both cars lose the same amount, derived from the closing speed along the contact
                // normal. Abs makes it non-positive whichever way the normal points: a normal
                // speed of -1000 gives -2 health to each car.
                float dmg = -1 * Mogre.Math.Abs(getContactNormalSpeed() / 500);
                car1.AddHealth(dmg);
                car2.AddHealth(dmg);
            }

            int WeaponToCar(Weapon weapon, Car car)
            {

                // Item boxes are picked up instead of hurting the car. The pickup only happens if
                // the car holds nothing, and either way the contact returns 0, so it is rejected
                // and the car passes through the box.
                if (weapon.Type == Weapon.WeaponType.ITEM_DEFENSIVE ||
                    weapon.Type == Weapon.WeaponType.ITEM_DROP ||
                    weapon.Type == Weapon.WeaponType.ITEM_FIRE ||
                    weapon.Type == Weapon.WeaponType.ITEM_TRACKING)
                {
                    if (car.WeaponType == Weapon.WeaponType.NONE)
                    {
                        car.setCurrentWeapon(weapon.Type);
                        MotoWindow.Instance.UpdateGUI(car);
                        weapon.Die();
                        car.PlayGotItem();
                    }
                    return 0;
                }

                // Damage scales with impact speed and is capped at 20. Example: Damage 50 at a
                // normal speed of 300 gives 50 * 0.6 = 30, which is clamped to 20. The chassis
                // then gets an impulse of 40 along the contact normal at the contact point.
                float dmg = weapon.Damage * Mogre.Math.Abs(getContactNormalSpeed() / 500);
                if (dmg > 20)
                {
                    dmg = 20;
                }
                car.AddHealth(-dmg);
                Vector3 pos = new Vector3(), normal = new Vector3();
                // Position and normal are filled in by reference from the current contact and are
                // used only to place the knock-back impulse.
                getContactPositionAndNormal(ref pos, ref normal);
                car.getChassisBody().addImpulse(normal * 2 * dmg, pos);
                car.PlayGotHit();
                weapon.Die();
                return 1;
            }

            /// <summary>
            /// If either body has no user data, the contact is accepted unchanged. Two Weapon
            /// bodies also fall through to the final return 1 with no effect, and car-car contacts
            /// apply damage but are still accepted.
            /// </summary>
            public override int userProcess()
            {
                object body0 = m_body0.getUserData();
                object body1 = m_body1.getUserData();
                if ((body0 != null) && (body1 != null))
                {
                    if (body0.GetType() == typeof(Weapon))
                    {
                        if (body1.GetType() != typeof(Weapon))
                        {
                            return WeaponToCar((Weapon)body0, (Car)body1);
                        }
                    }
                    else if (body1.GetType() == typeof(Weapon))
                    {
                        return WeaponToCar((Weapon)body1, (Car)body0);
                    }
                    else
                    {
                        CarToCar((Car)body0, (Car)body1);
                    }
                }
                return 1;
            }
        }
        #endregion

        /// <summary>
        /// Stores this as the static instance before anything else so that the collision callback
        /// can find the window. The multiplayer argument alone decides split screen.
        /// </summary>
        public MotoWindow(bool multiplayer)
            : base()
        {
            instance = this;
            if (multiplayer)
            {
                useSplitScreen = true;
            }
            else
            {
                useSplitScreen = false;
            }
        }

        #region Public methods
        /// <summary>
        /// Only the player cars have a weapon icon: car 0 uses "GUI/CurrentWeapon" and car 1 in
        /// split screen uses "GUI/CurrentWeapon2"; any other car returns at once. Weapon types not
        /// listed in the switch leave the icon material as it was.
        /// </summary>
        public void UpdateGUI(Car car)
        {
            OverlayElement olE;
            if (car == mMainCar[0])
            {
                olE = OverlayManager.Singleton.GetOverlayElement("GUI/CurrentWeapon");
            }
            else if (useSplitScreen && mMainCar[1] == car)
            {
                olE = OverlayManager.Singleton.GetOverlayElement("GUI/CurrentWeapon2");
            }
            else
            {
                return;
            }

            switch (car.WeaponType)
            {
                case Weapon.WeaponType.WEAPON_DROP:
                    olE.MaterialName = "GUI/WeaponBomb";
                    break;
                case Weapon.WeaponType.WEAPON_FIRE:
                    olE.MaterialName = "GUI/WeaponStd";
                    break;
                case Weapon.WeaponType.WEAPON_TRACKING:
                    olE.MaterialName = "GUI/WeaponTrack";
                    break;
                case Weapon.WeaponType.NONE:
                    olE.MaterialName = "GUI/WeaponNone";
                    break;
            }
        }

        /// <summary>
        /// Read-only access to the framework's scene manager for other classes.
        /// </summary>
        public Mogre.SceneManager SM
        {
            get { return SceneManager; }
        }

        /// <summary>
        /// Returns one item to the random-drop budget, so a later burst in Newton_FrameStarted can
        /// spawn it again.
        /// </summary>
        public void FreeWeapon()
        {
            ++RandomWeaponCount;
        }

        /// <summary>
        /// Random.Next's upper bound is exclusive, so x and z fall in [-2500, 2499] and the type
        /// index is 0, 1 or 2. Boxes start at height 500. The budget drops by count even if it goes
        /// below zero, and Newton_FrameStarted stops dropping once it is not positive.
        /// </summary>
        public void DropRandomWeapons(int count)
        {
            for (int i = 0; i < count; i++)
            {
                float x = mRandom.Next(-2500, 2500);
                float z = mRandom.Next(-2500, 2500);
                this.WeaponManager.CreateItem("box.mesh", weaponMaterial, mRandom.Next(0, 3), new Vector3(x, 500, z));
            }
            RandomWeaponCount -= count;
        }

        /// <summary>
        /// Position of player one's chassis node; it assumes CreateScene has already built
        /// mMainCar.
        /// </summary>
        public Vector3 GetPlayerCarPos()
        {
            return mMainCar[0].ChassisNode.Position;
        }

        /// <summary>
        /// Fires a weapon of the given type from the car's chassis node and body, using the shared
        /// weapon material so that hits go through the collision callback.
        /// </summary>
        public void CreateEnemyWeapon(Car car, Weapon.WeaponType WeaponType)
        {
            WeaponManager.CreateWeapon("box.mesh", car.ChassisNode, car.getChassisBody(), weaponMaterial, WeaponType, 50f, 10f, true);
        }

        /// <summary>
        /// Returns the chassis node of the nearest car that is alive and not the ignored node, or
        /// null if none is closer than 3000 units. The strict comparison excludes a car at exactly
        /// 3000 and keeps the lower index on ties.
        /// </summary>
        public SceneNode ClosestCar(Vector3 pos, SceneNode ignored)
        {
            float dist = 3000;
            SceneNode ret = null;
            for (int i = 0; i < mMainCar.Length; ++i)
            {
                if (ignored != null && ignored == mMainCar[i].ChassisNode)
                {
                    continue;
                }
                if (mMainCar[i].Health <= 0)
                {
                    continue;
                }

                float curDist = (mMainCar[i].ChassisNode.Position - pos).Length;
                if (dist > curDist)
                {
                    dist = curDist;
                    ret = mMainCar[i].ChassisNode;
                }
            }
            return ret;
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Static access to the single window set in the constructor; it is null before a
        /// MotoWindow has been constructed.
        /// </summary>
        public static MotoWindow Instance
        {
            get { return MotoWindow.instance; }
        }

        #endregion

        #region Overriden methods
        /// <summary>
        /// The exterior real-far scene type, under which CreateScene loads the paging landscape
        /// through SetWorldGeometry.
        /// </summary>
        public override void ChooseSceneManager()
        {
            SceneManager = Root.CreateSceneManager(SceneType.ST_EXTERIOR_REAL_FAR);
        }

        /// <summary>
        /// Works in three phases. After the game ends it waits for Escape, Space or Enter to shut
        /// down. Before the start, any of five keys starts the game and clears E, Right Control and
        /// Escape, so that the starting press does not also fire or quit. After that it drives the
        /// cars and handles debug keys.
        /// </summary>
        protected override void HandleInput(FrameEvent Event)
        {
            Input.Capture();
            if (GameEnded)
            {
                if (mKeys[Axiom.Input.KeyCodes.Escape] == false &&
                    mKeys[Axiom.Input.KeyCodes.Space] == false &&
                    mKeys[Axiom.Input.KeyCodes.Enter] == false)
                {
                    return;
                }
                ShutDown = true;
                return;
            }
            if (GameStarted == false)
            {
                // Any of these five keys starts the game. Until one is pressed the method returns
                // here, so no car or camera input is processed.
                if (mKeys[Axiom.Input.KeyCodes.E] == false &&
                    mKeys[Axiom.Input.KeyCodes.RightControl] == false &&
                    mKeys[Axiom.Input.KeyCodes.Enter] == false &&
                    mKeys[Axiom.Input.KeyCodes.Escape] == false &&
                    mKeys[Axiom.Input.KeyCodes.Space] == false)
                {
                    mKeys[Axiom.Input.KeyCodes.Escape] = false;
                    return;
                }
                GameStarted = true;
                mKeys[Axiom.Input.KeyCodes.E] = false;
                mKeys[Axiom.Input.KeyCodes.RightControl] = false;
                mKeys[Axiom.Input.KeyCodes.Escape] = false;
                OverlayManager.Singleton.GetByName("GUI/InstructionsP1").Hide();
                if (useSplitScreen)
                {
                    OverlayManager.Singleton.GetByName("GUI/InstructionsP2").Hide();
                }
                return;
            }
            float moveScale = CameraSpeed;
            float moveScaleFast = RotateSpeed * Event.timeSinceLastFrame;
            Vector3 transVector = Vector3.ZERO;
            float rotScale = RotateSpeed * Event.timeSinceLastFrame;
            Vector3 rotEvent = Vector3.ZERO;


            // E fires for player one, and the key is cleared so that one press gives one shot.
            if (mKeys[Axiom.Input.KeyCodes.E])
            {
                mMainCar[0].Fire();
                UpdateGUI(mMainCar[0]);
                mKeys[Axiom.Input.KeyCodes.E] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.RightControl])
            {
                // Right Control fires for player two in split screen, or for player one otherwise.
                int i = useSplitScreen ? 1 : 0;
                mMainCar[i].Fire();
                UpdateGUI(mMainCar[i]);
                mKeys[Axiom.Input.KeyCodes.RightControl] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.Escape])
            {
                ShutDown = true;
            }

            // first stop wheels from turning
            mMainCar[0].turnWheels(0.0f);

            // Wheels are straightened each frame before the turn keys are read, so they return to
            // centre when no turn key is held.
            if (useSplitScreen)
            {
                mMainCar[1].turnWheels(0.0f);
            }

            // In single player k is 0, so both WASD and the arrow keys drive car 0.
            int k = useSplitScreen ? 1 : 0;
            //now apply turning
            if (mKeys[Axiom.Input.KeyCodes.A])
                mMainCar[0].turnCar(-mTurn, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.Left])
                mMainCar[k].turnCar(-mTurn, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.D])
                mMainCar[0].turnCar(mTurn, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.Right])
                mMainCar[k].turnCar(mTurn, Event.timeSinceLastFrame);

            //and forwards or back
            if (mKeys[Axiom.Input.KeyCodes.W])
                mMainCar[0].applyAcceleration(mAccel, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.S])
                mMainCar[0].applyAcceleration(-mAccel, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.Up])
                mMainCar[k].applyAcceleration(mAccel, Event.timeSinceLastFrame);

            if (mKeys[Axiom.Input.KeyCodes.Down])
                mMainCar[k].applyAcceleration(-mAccel, Event.timeSinceLastFrame);


            // Toggle rendering mode
            ToggleDelay -= Event.timeSinceLastFrame;
            // R cycles points, solid, wireframe and back to points. ToggleDelay is shared with T,
            // so after either toggle both are locked for one second.
            if (mKeys[Axiom.Input.KeyCodes.R] && ToggleDelay < 0)
            {
                if (Camera.PolygonMode == PolygonMode.PM_POINTS)
                {
                    Camera.PolygonMode = PolygonMode.PM_SOLID;
                }
                else if (Camera.PolygonMode == PolygonMode.PM_SOLID)
                {
                    Camera.PolygonMode = PolygonMode.PM_WIREFRAME;
                }
                else
                {
                    Camera.PolygonMode = PolygonMode.PM_POINTS;
                }
                System.Console.WriteLine("Rendering mode changed to '{0}'.", Camera.PolygonMode);
                ToggleDelay = 1.0f;
            }

            // T cycles bilinear, trilinear and anisotropic filtering; anisotropy is 8 only for
            // anisotropic. The new settings are applied to the default material filtering.
            if (mKeys[Axiom.Input.KeyCodes.T] && ToggleDelay < 0)
            {
                switch (Filtering)
                {
                    case TextureFilterOptions.TFO_BILINEAR:
                        Filtering = TextureFilterOptions.TFO_TRILINEAR;
                        Anisotropic = 1;
                        break;
                    case TextureFilterOptions.TFO_TRILINEAR:
                        Filtering = TextureFilterOptions.TFO_ANISOTROPIC;
                        Anisotropic = 8;
                        break;
                    case TextureFilterOptions.TFO_ANISOTROPIC:
                        Filtering = TextureFilterOptions.TFO_BILINEAR;
                        Anisotropic = 1;
                        break;
                }
                System.Console.WriteLine("Texture Filtering changed to '{0}'.", Filtering);
                MaterialManager.Singleton.SetDefaultTextureFiltering(Filtering);
                MaterialManager.Singleton.DefaultAnisotropy = Anisotropic;
                ToggleDelay = 1.0f;
            }


            // Catches a screenshot, with a name containing an index
            if (mKeys[Axiom.Input.KeyCodes.PrintScreen])
            {
                // The new file number is one past the number of existing screenshot files: with
                // three present, it writes "screenshot4.jpg".
                string[] strFiles = System.IO.Directory.GetFiles(
                    System.Environment.CurrentDirectory, "screenshot*.jpg");

                // Contains the final file name (incl. index), one past the number of existing screenshots.
                string strFileName = string.Format("screenshot{0}.jpg", strFiles.Length + 1);

                TakeScreenshot(strFileName);
                RenderWindow.DebugText = string.Format("Wrote screenshot '{0}'.", strFileName);

                // Slight delay until the next debugtext reset from Framework - showing the debug info above
                DebugTextDelay = 2.0f;

                mKeys[Axiom.Input.KeyCodes.PrintScreen] = false;
            }

            // B and F are cleared after toggling, so holding the key flips the setting once rather
            // than every frame.
            if (mKeys[Axiom.Input.KeyCodes.B])
            {
                SceneManager.ShowBoundingBoxes = !SceneManager.ShowBoundingBoxes;
                mKeys[Axiom.Input.KeyCodes.B] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.F])
            {
                Viewport.OverlaysEnabled = !Viewport.OverlaysEnabled;
                mKeys[Axiom.Input.KeyCodes.F] = false;
            }

            // The Newton debug lines show only while F3 is held, because they are hidden again on
            // any frame without it.
            if (mKeys[Axiom.Input.KeyCodes.F3])
            {
                Debugger.Instance.showLines(mNewtWorld);
            }
            else
            {
                Debugger.Instance.hideLines();
            }

            // Without the left button, mouse motion yaws and pitches the camera by 0.13 degrees
            // per unit. With the button held, horizontal motion becomes a sideways camera move
            // instead.
            if (!Input.IsMousePressed(Axiom.Input.MouseButtons.Button0))
            {
                Mogre.Degree yaw = (Mogre.Degree)(-Input.RelativeMouseX * 0.13f);
                Mogre.Degree pitch = (Mogre.Degree)(-Input.RelativeMouseY * 0.13f);

                Camera.Yaw(yaw);
                Camera.Pitch(pitch);
            }
            else
            {
                transVector.x += Input.RelativeMouseX * 0.13f;
            }

            Camera.MoveRelative(transVector);
            // Stats refresh at most once per second, and only while the debug overlay is on.
            if (StatDelay < 0.0f && ShowDebugOverlay)
            {
                UpdateStats();
                StatDelay = 1.0f;
            }
            else
            {
                StatDelay -= Event.timeSinceLastFrame;
            }
            // Reset debug text
            if (DebugTextDelay < 0.0f)
            {
                // DebugTextDelay counts down from the 2 seconds set by a screenshot. Once it goes
                // negative the text is cleared and the delay is reset to 0, so the clearing
                // happens once.
                DebugTextDelay = 0.0f;
                RenderWindow.DebugText = "";
            }
            else if (DebugTextDelay > 0.0f)
            {
                DebugTextDelay -= Event.timeSinceLastFrame;
            }
        }

        /// <summary>
        /// Builds an 800-mass box body of the given size at the given pose, using the weapon
        /// material group. The collision is disposed once the body has been built from it, as with
        /// the terrain and track bodies.
        /// </summary>
        private Body BoxTest(Vector3 size, Vector3 pos, Quaternion orient)
        {
            float mass = 800.0f;
            Entity ent = SceneManager.CreateEntity("box" + mEntityCount++, "box.mesh");
            SceneNode node = SceneManager.RootSceneNode.CreateChildSceneNode();
            node.AttachObject(ent);
            node.SetScale(size);

            Mogre.Vector3 inertia = MomentOfInertia.CalcBoxSolid(mass, size);
            ent.NormaliseNormals = true;

            Collision col = new Box(mNewtWorld, size);

            Body body = new Body(mNewtWorld, col);
            body.setMaterialGroupID(weaponMaterial);

            col.Dispose();

            // Assign body to node
            body.attachToNode(node);
            // Setup how the object will interact with the world
            body.setMassMatrix(mass, inertia);
            // Gravity
            body.IsGravityEnabled = true;
            ent.SetMaterialName("Material_#25");

            body.setPositionOrientation(pos, orient);

            return body;
        }

        /// <summary>
        /// Adds three frame-start listeners after the framework's own: the physics step, the camera
        /// and HUD update, and the sound manager.
        /// </summary>
        public override void CreateFrameListener()
        {
            base.CreateFrameListener();

            AddFrameStartListener(new FrameListener.FrameStartedHandler(Newton_FrameStarted));
            AddFrameStartListener(new FrameListener.FrameStartedHandler(Camera_FrameStarted));
            AddFrameStartListener(new FrameListener.FrameStartedHandler(FSLSoundManager.Instance.FrameStarted));
        }

        //Follows the player's car around.
        private bool Camera_FrameStarted(FrameEvent evt)
        {
            // The camera is placed 50 units behind and 10 units above the chassis, in the car's
            // local frame. Auto-tracking, set in CreateScene, keeps it aimed at the car.
            Quaternion quat = mMainCar[0].ChassisNode.Orientation;
            Vector3 vec = mMainCar[0].ChassisNode.Position;
            vec = vec + quat * new Vector3(-50f, 10f, 0);
            Camera.SetPosition(vec.x, vec.y, vec.z);

            // The health bar is twice the health value, and the grey remainder fills the rest of
            // 200 pixels after a 5-pixel gap. Example: health 60 gives a 120-wide bar and an
            // 80-wide remainder at left 125.
            int carHealth = mMainCar[0].Health * 2;
            OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/ActualHealth");
            olE.Width = carHealth;
            olE = OverlayManager.Singleton.GetOverlayElement("GUI/HealthBarThing");
            olE.Width = 200 - carHealth;
            olE.Left = carHealth + 5;
            
            if (useSplitScreen)
            {
                carHealth = mMainCar[1].Health * 2;
                olE = OverlayManager.Singleton.GetOverlayElement("GUI/ActualHealth2");
                olE.Width = carHealth;
                olE = OverlayManager.Singleton.GetOverlayElement("GUI/HealthBarThing2");
                olE.Width = 200 - carHealth;
                olE.Left = carHealth + 5;
            }

            // Camera2 is placed even in single player, since mMainCar[1] is always built. Here the
            // 10-unit lift is added in world y after rotation, not in the car's local frame.
            vec = mMainCar[1].ChassisNode.Position;
            quat = mMainCar[1].ChassisNode.Orientation;
            vec = vec + quat * new Vector3(-50f, 0, 0);
            vec.y = vec.y + 10;
            Camera2.SetPosition(vec.x, vec.y, vec.z);

            // The game ends when every human player is dead: only car 0 in single player, both
            // cars in split screen.
            if (mMainCar[0].Health <= 0 && (useSplitScreen == false || mMainCar[1].Health <= 0))
            {
                DoEndGame();
            }

            // It also ends when the dead count equals Opponents - 1, i.e. when 3 of the 4 cars are
            // dead. DoEndGame's guard makes the repeated per-frame calls harmless.
            int lost = 0;
            foreach (Car cs in mMainCar)
            {
                if (cs.Health <= 0)
                {
                    ++lost;
                }
            }

            if (lost == (Opponents - 1))
            {
                DoEndGame();
            }

            return true;
        }

        /// <summary>
        /// Turns the player's viewport black and white, using the compositor added but left
        /// disabled in CreateScene, and shows the loser message. Cars other than the human players
        /// are ignored.
        /// </summary>
        public void Lost(Car car)
        {
            if (car == mMainCar[0])
            {
                CompositorManager.Singleton.SetCompositorEnabled(Viewport, "B&W", true);
                OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage");
                olE.MaterialName = "GUI/Loser";
                olE.Show();
            }
            else if (useSplitScreen && car == mMainCar[1])
            {
                CompositorManager.Singleton.SetCompositorEnabled(Viewport2, "B&W", true);
                OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage2");
                olE.MaterialName = "GUI/Loser";
                olE.Show();
            }
        }

        /// <summary>
        /// Runs once, because Camera_FrameStarted keeps calling it every frame after an end
        /// condition holds. The winner message goes to player one if alive, otherwise to player two
        /// in split screen; if neither survives, no winner message is shown.
        /// </summary>
        private void DoEndGame()
        {
            if (GameEnded == true)
            {
                return;
            }
            GameEnded = true;
            if (mMainCar[0].Health > 0)
            {
                OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage");
                olE.MaterialName = "GUI/Winner";
                olE.Show();
            }
            else if (useSplitScreen && mMainCar[1].Health > 0)
            {
                OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage2");
                olE.MaterialName = "GUI/Winner";
                olE.Show();
            }
        }

        /// <summary>
        /// Sets up Win32 keyboard events and then preloads mKeys with every KeyCodes value set to
        /// false, so that HandleInput can index any key before it has ever been pressed.
        /// </summary>
        public override void CreateInput()
        {
            //init the KData set.
            Input = new Axiom.Platforms.Win32.Win32InputReader();
            Input.UseKeyboardEvents = true;
            Input.Initialize(RenderWindow, true, true, false, true);

            //Lol Reflection.
            foreach (string s in Enum.GetNames(typeof(Axiom.Input.KeyCodes)))
            {
                Axiom.Input.KeyCodes key = (Axiom.Input.KeyCodes)Enum.Parse(typeof(Axiom.Input.KeyCodes), s);
                mKeys.Add(key, false);
            }
            //listen for what keys the user presses
            Input.KeyDown +=  new KeyboardEventHandler(KeyDown);
            Input.KeyUp += new KeyboardEventHandler(KeyUp);
        }

        /// <summary>
        /// Key events only record state; all actions happen when HandleInput reads mKeys during the
        /// frame.
        /// </summary>
        public void KeyDown(object sender, Axiom.KeyEventArgs evt)
        {
            mKeys[evt.Key] = true;
        }

        public void KeyUp(object sender, Axiom.KeyEventArgs evt)
        {
            mKeys[evt.Key] = false;
        }

        /// <summary>
        /// Creates both cameras even in single player, because Camera_FrameStarted and CreateScene
        /// use Camera2 unconditionally. Sound is initialised with player one's camera before the
        /// looping background track starts.
        /// </summary>
        public override void CreateCamera()
        {
            Camera = SceneManager.CreateCamera("Player1Cam");
            Camera.Position = new Vector3(900f, 900f, 1000f);
            Camera.LookAt(1000f, 1000f, 1000f);
            Camera.NearClipDistance = 5;
            Camera.SetFixedYawAxis(true, new Vector3(0, 1f, 0));
            CameraSpeed = 500;

            Camera2 = SceneManager.CreateCamera("Player2Cam");
            Camera2.Position = new Vector3(0, 0, 0);
            Camera2.NearClipDistance = 5;

            FSLSoundManager.Instance.InitializeSound(Camera);
            mMusic = FSLSoundManager.Instance.CreateAmbientSound("./media/sound/heartbeat.ogg", "BGM", true);
            mMusic.Play();
        }

        /// <summary>
        /// In split screen, player one's viewport takes the top half and player two's the bottom
        /// half. Aspect ratios come from the actual pixel sizes after resizing, so the image is not
        /// stretched.
        /// </summary>
        public override void CreateViewports()
        {
            Viewport = RenderWindow.AddViewport(Camera, 1);
            Viewport.BackgroundColour = ColourValue.Black;
            if (useSplitScreen)
            {
                Viewport.SetDimensions(0, 0, Viewport.Width, 0.5f);
                Viewport2 = RenderWindow.AddViewport(Camera2, 0);
                Viewport2.SetDimensions(0, 0.5f, Viewport.Width, 0.5f);
                Camera2.AspectRatio = (float)Viewport2.ActualWidth / (float)Viewport2.ActualHeight;
            }
            Camera.AspectRatio = (float)Viewport.ActualWidth / (float)Viewport.ActualHeight;

            RenderWindow.PreViewportUpdate +=Overlay_PreViewportUpdate;
            RenderWindow.PostViewportUpdate += Overlay_PostViewportUpdate;
        }

        /// <summary>
        /// Before each viewport renders, every living car's billboard is shown except the viewing
        /// car's own. The other player's health overlay, and the other player's instructions before
        /// the start, are hidden so that each half shows only its own HUD.
        /// </summary>
        private void Overlay_PreViewportUpdate(RenderTargetViewportEvent_NativePtr evt)
        {
            foreach (Car car in mMainCar)
            {
                if (car.Health > 0)
                {
                    car.ShowBillboard(true);
                }
            }

            if (evt.source == Viewport2)
            {
                mMainCar[1].ShowBillboard(false);
                Overlay overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay");
                overlay.Hide();

                if (GameStarted == false)
                {
                    overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP1");
                    overlay.Hide();
                }
            }
            // For player one's viewport, the second player's health bar and instructions are
            // hidden; Overlay_PostViewportUpdate shows them again afterwards.
            if (evt.source == Viewport)
            {
                mMainCar[0].ShowBillboard(false);
                Overlay overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay2");
                overlay.Hide();

                if (GameStarted == false)
                {
                    overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP2");
                    overlay.Hide();
                }

            }
        }


        /// <summary>
        /// Undoes Overlay_PreViewportUpdate after each viewport: it re-shows the instructions until
        /// the game starts, hides every billboard, and restores the health overlay hidden for that
        /// viewport.
        /// </summary>
        private void Overlay_PostViewportUpdate(RenderTargetViewportEvent_NativePtr evt)
        {
            if (GameStarted == false)
            {
                Overlay overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP1");
                overlay.Show();
                if (useSplitScreen)
                {
                    overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP2");
                    overlay.Show();
                }
            }

            //Hide the names
            foreach (Car car in mMainCar)
            {
                car.ShowBillboard(false);
            }

            if (evt.source == Viewport)
            {
                Overlay overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay2");
                overlay.Show();
            }
            if (evt.source == Viewport2)
            {
                Overlay overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay");
                overlay.Show();
            }
        }


        /// <summary>
        /// Physics runs only after the start, with elapsed time reset until then. Time builds up
        /// and is consumed in 0.01-second steps: 0.035 seconds gives three updates with 0.005 left
        /// over. A total of 0.5 or more, or exactly 0.01, is dropped without stepping.
        /// </summary>
        private bool Newton_FrameStarted(FrameEvent evt)
        {
            if (GameStarted == false)
            {
                mElapsed = 0f;
                return true;
            }

            mElapsed += evt.timeSinceLastFrame;
            mWeaponBurst += evt.timeSinceLastFrame;
            if (mElapsed > 0.01f && mElapsed < 0.5f)
            {
                while (mElapsed > 0.01f)
                {
                    mNewtWorld.update(0.01f);
                    mElapsed -= .01f;
                }
            }
            else if (mElapsed < 0.01f)
            {
            }
            else
            {
                mElapsed = 0f;
            }

            // The second argument to update is true for car 0, true for car 1 only in split
            // screen, and false for every other car.
            for (int i = 0; i < mMainCar.Length; ++i)
            {
                if (i == 0)
                {
                    mMainCar[i].update(evt.timeSinceLastFrame, true);
                }
                else if (i == 1)
                {
                    mMainCar[i].update(evt.timeSinceLastFrame, useSplitScreen == true);
                }
                else
                {
                    mMainCar[i].update(evt.timeSinceLastFrame, false);
                }
            }

            Vector3 Velocity;
            // The velocity is rotated by the chassis orientation and scaled by 5/8 to give the
            // speed written to the debug text at the end of this method.
            Velocity = mMainCar[0].ChassisNode.Orientation * mMainCar[0].getChassisBody().getVelocity();
            float speed = Velocity.Length * 5f / 8f;

            this.WeaponManager.update(evt.timeSinceLastFrame);

            // Every 5 seconds, up to 10 boxes are dropped from the remaining budget. With 7 left,
            // all 7 drop, and drops then stop until FreeWeapon adds more.
            if (mWeaponBurst > 5f && RandomWeaponCount > 0)
            {
                DropRandomWeapons(RandomWeaponCount > 10 ? 10 : RandomWeaponCount);
                mWeaponBurst = 0;
            }

            RenderWindow.DebugText = "Speed = " + speed;
            return true;
        }

        /// <summary>
        /// Builds Newton ground collision for a newly loaded terrain tile. The collision file in
        /// the working directory shares the tile's name. If that file exists, the collision is read
        /// from it; otherwise it is built from the tile's vertex data and written to it for the
        /// next run. Both paths attach the body to a node at the tile's bounding-box centre and
        /// record node and body.
        /// </summary>
        public void TileLoaded(PagingLandscapeEvent evt)
        {
            Vector3[] vertexBuffer = null;
            IndexData indices = null;
            string tileIndex = "terrain_" + evt.TileX + "_" + evt.TileZ;
            // A tile already recorded is skipped, so a repeated load event does not create a
            // second node with the same name.
            if (mTileLoaded.ContainsKey(tileIndex))
            {
                return;
            }
            Mogre.LogManager.Singleton.LogMessage("Loaded tile: " + tileIndex);
            SceneNode tile = SceneManager.RootSceneNode.CreateChildSceneNode(tileIndex);
            tile.SetPosition(evt.Bbox.Center.x, evt.Bbox.Center.y, evt.Bbox.Center.z);

            TreeCollisionSerializer treeSerializer = new TreeCollisionSerializer();
            if (File.Exists(tileIndex))
            {
                Body treeBody;
                Collision treeCol;
                treeCol = new TreeCollision(mNewtWorld);
                // The collision is read from the stream before the body is created from it.
                Stream inStream = new FileStream(tileIndex, FileMode.Open);
                treeSerializer.importTreeCollision(inStream, (TreeCollision)treeCol);
                inStream.Close();
                treeBody = new Body(mNewtWorld, treeCol);
                treeCol.Dispose();
                // Attach body to node
                treeBody.attachToNode(tile);
                mTileLoaded.Add(tileIndex, tile);
                mBodyLoaded.Add(tileIndex, treeBody);
            }
            else
            {
                Body treeBody;
                Collision treeCol;
                // The vertex and index data are filled in by reference from the landscape plugin
                // for this page and tile.
                PLSM2Options.GetPageGetTileVertexData(SceneManager, evt.PageX, evt.PageZ, evt.TileX, evt.TileZ, 0, ref vertexBuffer, ref indices);
                treeCol = new TreeCollision(mNewtWorld, vertexBuffer, indices, false);
                Stream outStream = new FileStream(tileIndex, FileMode.Create);
                treeSerializer.exportTreeCollision((TreeCollision)treeCol, outStream);
                outStream.Close();
                treeBody = new Body(mNewtWorld, treeCol);

                treeCol.Dispose();
                // Attach body to node
                treeBody.attachToNode(tile);

                mTileLoaded.Add(tileIndex, tile);
                mBodyLoaded.Add(tileIndex, treeBody);
            }
        }

        /// <summary>
        /// Tears down what TileLoaded built: the attached objects, the named node, the Newton body
        /// and both dictionary entries. Tiles that were never recorded are only logged.
        /// </summary>
        public void TileUnloaded(PagingLandscapeEvent evt)
        {
            string tileIndex = "terrain_" + evt.TileX + "_" + evt.TileZ;
            Mogre.LogManager.Singleton.LogMessage("Unloaded tile: " + tileIndex);
            if (mTileLoaded.ContainsKey(tileIndex))
            {
                SceneNode tile = SceneManager.GetSceneNode(tileIndex);
                if (tile != null)
                {
                    Mogre.LogManager.Singleton.LogMessage("Number of attached objects: " + tile.NumAttachedObjects());
                    tile.NumAttachedObjects();
                    SceneNode.ObjectIterator it = tile.GetAttachedObjectIterator();
                    bool b = true;
                    // MoveNext is called before DetachObject, so the iterator has already moved
                    // past the object being removed and destroyed.
                    b = it.MoveNext();
                    while (b)
                    {
                        MovableObject mo = it.Current;
                        Mogre.LogManager.Singleton.LogMessage(mo.GetType().ToString());
                        b = it.MoveNext();
                        tile.DetachObject(mo);
                        SceneManager.DestroyMovableObject(mo);
                    }
                }
                // The node is destroyed by name even if the lookup above returned null.
                SceneManager.DestroySceneNode(tileIndex);
                mTileLoaded.Remove(tileIndex);
                Body treeBody = mBodyLoaded[tileIndex];
                if (treeBody != null)
                {
                    treeBody.Dispose();
                }
                mBodyLoaded.Remove(tileIndex);
            }
        }

        /// <summary>
        /// The Newton world and both material groups are created here, before CreateScene, which
        /// needs them for the weapon manager, the track, the cars and the material pairs.
        /// </summary>
        public override void SetupResources()
        {
            base.SetupResources();

            mNewtWorld = new MogreNewt.World();
            minWorld = new Vector3(-10000.0f, -10000.0f, -10000.0f);
            maxWorld = new Vector3(10000.0f, 10000.0f, 10000.0f);
            mNewtWorld.setWorldSize(minWorld, maxWorld);

            carMaterial = new MaterialID(mNewtWorld);
            weaponMaterial = new MaterialID(mNewtWorld);
        }

        /// <summary>
        /// Restores the saved render settings without showing a dialog, and lets Initialise create
        /// the render window.
        /// </summary>
        public override bool Configure()
        {
            Root.RestoreConfig();
            RenderWindow = Root.Initialise(true);
            return true;
        }

        /// <summary>
        /// Hides the instruction overlays. Overlay_PostViewportUpdate shows them again each frame
        /// while GameStarted is false, so they stay visible until a start key is pressed.
        /// </summary>
        void DoStartGame()
        {

            Overlay overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP1");
            overlay.Hide();
            if (useSplitScreen)
            {
                overlay = OverlayManager.Singleton.GetByName("GUI/InstructionsP2");
                overlay.Hide();
            }
        }

        /// <summary>
        /// Relies on SetupResources having created the world and materials, and on CreateViewports
        /// having created the viewports. Bloom is enabled on each viewport; black and white is
        /// added but stays off until Lost turns it on.
        /// </summary>
        public override void CreateScene()
        {
            ShowDebugOverlay = false;
            WeaponManager = new WeaponManager(SceneManager, mNewtWorld);

            CompositorManager.Singleton.AddCompositor(Viewport, "Bloom");
            CompositorManager.Singleton.AddCompositor(Viewport, "B&W"); 
            CompositorManager.Singleton.SetCompositorEnabled(Viewport, "Bloom", true);

            if (useSplitScreen)
            {
                CompositorManager.Singleton.AddCompositor(Viewport2, "Bloom");
                CompositorManager.Singleton.AddCompositor(Viewport2, "B&W");
                CompositorManager.Singleton.SetCompositorEnabled(Viewport2, "Bloom", true);
            }

            //initialize the debugger
            Debugger.Instance.init(SceneManager);

            //Create the delegates to Paging Landscape events
            mPLSMEventHandler = new PagingLandscapeEventHandler(TileLoaded);
            mPLSMDelegate = new PagingLandscapeDelegate(mPLSMEventHandler);
            mPLSMEventHandler2 = new PagingLandscapeEventHandler(TileUnloaded);
            mPLSMDelegate2 = new PagingLandscapeDelegate(mPLSMEventHandler2);

            //Setup the configuration
            SceneManager.SetWorldGeometry("paginglandscape2.cfg");
            // The tile listeners are registered after the landscape config is loaded; from then on
            // each loaded tile gets ground collision through TileLoaded.
            PLSM2Options.SetOption(SceneManager, "addLoadTileListener", mPLSMDelegate);
            PLSM2Options.SetOption(SceneManager, "addUnloadTileListener", mPLSMDelegate2);

            SceneManager.ShadowTechnique = ShadowTechnique.SHADOWTYPE_STENCIL_MODULATIVE;
            SceneManager.SetSkyBox(true, "Examples/MorningSkyBox", 5000, true);


            //Load the levelfile!
            Entity ent;
            SceneNode node;
            Collision trackCollision;
            Body trackBody;
            // LevelFile holds groups of four lines: mesh name, position "x y z", orientation "w x
            // y z" and scale "x y z", all space-separated. A file that ends mid-group makes
            // ReadLine return null and Split throw.
            StreamReader SR = new StreamReader("LevelFile");
            string lineMesh, linePos, lineOrient, lineScale;
            while (!SR.EndOfStream)
            {
                lineMesh = SR.ReadLine();
                linePos = SR.ReadLine();
                lineOrient = SR.ReadLine();
                lineScale = SR.ReadLine();
                char[] params0 = { ' ' };
                string[] params1 = linePos.Split(params0);
                string[] params2 = lineOrient.Split(params0);
                string[] params3 = lineScale.Split(params0);
                Vector3 Position = new Vector3(Convert.ToSingle(params1[0]), Convert.ToSingle(params1[1]), Convert.ToSingle(params1[2]));
                Quaternion Orientation = new Quaternion(Convert.ToSingle(params2[0]), Convert.ToSingle(params2[1]), Convert.ToSingle(params2[2]), Convert.ToSingle(params2[3]));
                Vector3 Scale = new Vector3(Convert.ToSingle(params3[0]),Convert.ToSingle(params3[1]),Convert.ToSingle(params3[2]));
                ent = SceneManager.CreateEntity("track" + mEntityCount++, lineMesh);
                node = SceneManager.RootSceneNode.CreateChildSceneNode();
                node.AttachObject(ent);
                node.SetScale(Scale);
                ent.CastShadows = true;
                // The collision is parsed from the node after scaling, so it matches the scaled
                // mesh. The static body then moves the node to the level's position and
                // orientation, with gravity off.
                trackCollision = new TreeCollisionSceneParser(mNewtWorld);
                ((TreeCollisionSceneParser)trackCollision).parseScene(node);
                trackBody = new Body(mNewtWorld, trackCollision);
                trackCollision.Dispose();
                trackBody.attachToNode(node);
                trackBody.setPositionOrientation(Position, Orientation);
                trackBody.IsGravityEnabled = false;
            }


            // Cars 0 and 2 start 20 units apart at z -2250, rotated -90 degrees about y; cars 1
            // and 3 start 20 units apart at z -850, rotated +90 degrees. Each chassis joins the
            // car material group, so contacts reach the shared callback.
            mMainCar = new Car[Opponents];

            mMainCar[0] = new Car(SceneManager, mNewtWorld, new Vector3(720f, 320, -2250), new Quaternion(new Degree(-90f), new Vector3(0, 1, 0)) * Quaternion.IDENTITY);
            mMainCar[0].getChassisBody().setMaterialGroupID(carMaterial);

            mMainCar[1] = new Car(SceneManager, mNewtWorld, new Vector3(940f, 310, -850), new Quaternion(new Degree(90f), new Vector3(0, 1, 0)) * Quaternion.IDENTITY);
            mMainCar[1].getChassisBody().setMaterialGroupID(carMaterial);

            mMainCar[2] = new Car(SceneManager, mNewtWorld, new Vector3(740f, 320, -2250), new Quaternion(new Degree(-90f), new Vector3(0, 1, 0)) * Quaternion.IDENTITY);
            mMainCar[2].getChassisBody().setMaterialGroupID(carMaterial);

            mMainCar[3] = new Car(SceneManager, mNewtWorld, new Vector3(960f, 310, -850), new Quaternion(new Degree(90f), new Vector3(0, 1, 0)) * Quaternion.IDENTITY);
            mMainCar[3].getChassisBody().setMaterialGroupID(carMaterial);

            // Auto-tracking keeps each camera aimed at its car, while Camera_FrameStarted only
            // moves it.
            Camera.SetAutoTracking(true, mMainCar[0].ChassisNode);
            Camera2.SetAutoTracking(true, mMainCar[1].ChassisNode);

            // With black ambient light, the single coloured point light is the only lighting in
            // the scene.
            SceneManager.AmbientLight = new ColourValue(0.0f, 0.0f, 0.0f);

            Light sun = SceneManager.CreateLight("sun");
            sun.Type = Light.LightTypes.LT_POINT;
            sun.SetPosition(1000, 1000, 0);
            sun.SetDiffuseColour(0.8f, 0.6f, 0.6f);
            sun.SetSpecularColour(0.2f, 0, 0);

            // The health bars are shown and the win/lose messages hidden; DoEndGame and Lost show
            // those messages later.
            Overlay overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay");
            overlay.Show();

            OverlayElement olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage");
            olE.Hide();

            if (useSplitScreen)
            {
                overlay = OverlayManager.Singleton.GetByName("GUI/HealthOverlay2");
                overlay.Show();
                olE = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage2");
                olE.Hide();
            }

            // Without these two pairs, weapon-car and car-car contacts would not reach
            // mCollisionCallback, so no damage or pickups would happen.
            MaterialPair weaponCarPair = new MaterialPair(mNewtWorld, weaponMaterial, carMaterial);
            weaponCarPair.setContactCallback(mCollisionCallback);

            MaterialPair carCarPair = new MaterialPair(mNewtWorld, carMaterial, carMaterial);
            carCarPair.setContactCallback(mCollisionCallback);

            // Sets up the start screen, then drops the first 10 boxes, leaving 90 in the budget.
            DoStartGame();
            DropRandomWeapons(10);
        }

        public override void DestroyScene()
        {
            // Removes the tile listeners using the same delegate instances that were registered,
            // before the Newton world they use is disposed.
            PLSM2Options.SetOption(SceneManager, "removeLoadTileListener", mPLSMDelegate);
            PLSM2Options.SetOption(SceneManager, "removeUnloadTileListener", mPLSMDelegate2);

            mNewtWorld.Dispose();
            mNewtWorld = null;

            Debugger.Instance.deInit();
        }
        #endregion
    }
}
