/*
 * Hosts an Ogre render window inside a WinForms control, turns mouse drags, the wheel and Alt+F4
 * into camera, mesh and window actions, and draws a line grid on a chosen plane. Ogre setup is
 * lazy: assigning a non-null OgreRoot initializes at once if the control is visible, and otherwise
 * the next paint or resize does it through Render. Every lookup goes through a scene manager
 * registered under the name "SceneManager", so that manager must exist before initialization. The
 * grid is a ManualObject that ShowGrid rebuilds whenever visibility, resolution or plane changes.
 * Several public members touch the camera, light or root directly, so they need Ogre to be set up
 * first.
 */
using System;
using System.Windows.Forms;
using Mogre;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace LEXIView
{
    public class OGREViewport : UserControl
    {
        #region Win32 Code
        // Returns the key state
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int keyCode);
        #endregion

        /// <summary>
        /// The render window, camera, light and viewport are created in InitializeOgre and the grid
        /// object in ShowGrid; until then they are null.
        /// </summary>
        private Root m_OgreRoot;
        private RenderWindow m_RenderWindow;
        private Camera m_Camera;
        private Viewport m_Viewport;
        private Light m_CameraLight;
        private ManualObject m_GridObj;

        /// <summary>
        /// Render, the mouse handlers and OgreBackColor check this before touching Ogre;
        /// DeInitializeOgre clears it again.
        /// </summary>
        private bool m_bOgreInitialized = false;

        // Mouse Drag
        private float m_fXAngle = 0.0f;
        /// <summary>
        /// This and m_fXAngle accumulate orbit angles in degrees while the camera tracks a target.
        /// This one is the polar angle from +Y, kept within 1..179, and m_fXAngle is the azimuth
        /// around Y. Both start at 0 and are never read back from the camera's actual position.
        /// </summary>
        private float m_fYAngle = 0.0f;

        #region External Callbacks
        public event EventHandler OgreInitializedEvent;
        public event EventHandler GridDimensionChanged;
        public event EventHandler GridResolutionChanged;
        #endregion

        #region Grid internal values
        /// <summary>
        /// Lines are spaced m_GridResolution units apart, with m_GridDimension lines on each side
        /// of the origin, so 10 and 100 give lines out to ±1000 units.
        /// </summary>
        private int m_GridResolution = 10;
        private int m_GridDimension = 100;
        private bool m_GridVisible = true;
        /// <summary>
        /// The two axes the grid lies in. The grid math picks out vertex components by
        /// component-wise products with these, so they must be unit axis vectors like the defaults.
        /// </summary>
        private Vector3 m_GridAxis1 = Vector3.UNIT_X;
        private Vector3 m_GridAxis2 = Vector3.UNIT_Z;

        #endregion

        /// <summary>
        /// Subscribes to its own grid events so that setting GridResolution rebuilds the grid.
        /// </summary>
        public OGREViewport()
        {
            this.Cursor = new Cursor(Cursors.Arrow.Handle);
            InitializeComponent();

            GridDimensionChanged += OnGridDimensionChanged;
            GridResolutionChanged += OnGridResolutionChanged;
        }

        /// <summary>
        /// Rebuilds the grid with the new spacing and keeps its current visibility; needs
        /// m_OgreRoot because ShowGrid looks up the scene manager.
        /// </summary>
        private void OnGridResolutionChanged(Object sender, EventArgs e)
        {
            ShowGrid(m_GridVisible);
        }

        private void OnGridDimensionChanged(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Write-only hand-off of the root. A non-null value is stored and initializes Ogre now if
        /// the control is visible. Null tears down only when a root and a finished initialization
        /// both exist, and that teardown clears m_OgreRoot itself.
        /// </summary>
        public Root OgreRoot
        {
            set
            {
                if (value != null)
                {
                    m_OgreRoot = value;

                    if (!m_bOgreInitialized && Visible)
                    {
                        InitializeOgre();
                    }
                }
                else
                {
                    if (m_OgreRoot != null && m_bOgreInitialized)
                    {
                        DeInitializeOgre();
                    }
                }
            }
        }

        float m_fMoveFactor = 1.0f;

        /// <summary>
        /// Scales pan, dolly and wheel steps, and sets the near clip plane to five times the
        /// factor; for example, 2 doubles the steps and gives a near clip of 10. The setter needs
        /// the camera, so it is usable only after initialization.
        /// </summary>
        public float MoveScaleFactor
        {
            get { return m_fMoveFactor; }
            set 
            { 
                m_fMoveFactor = value;
                m_Camera.NearClipDistance = m_fMoveFactor * 5;
            }
        }

        /// <summary>
        /// Before initialization the getter reports opaque black and the setter is ignored, since
        /// no viewport exists yet.
        /// </summary>
        public ColourValue OgreBackColor
        {
            get {
                if (m_bOgreInitialized)
                {
                    return m_Viewport.BackgroundColour;
                }
                else
                {
                    return new ColourValue(0, 0, 0, 1.0f);
                }
            }
            set {
                if (m_bOgreInitialized)
                {
                    m_Viewport.BackgroundColour = value;
                }
            }
        }

        /// <summary>
        /// Resets the camera to (0, 150, 300) aimed at the origin; does nothing before the camera
        /// exists.
        /// </summary>
        public void PositionCamera()
        {
            if (m_Camera != null)
            {
                m_Camera.SetPosition(0, 150, 300);
                m_Camera.LookAt(0, 0, 0);
            }
        }

        #region Initialize and Dispose OGRE
        /// <summary>
        /// Each step relies on the one before: window, camera, then the light, which copies the
        /// camera's pose, then the viewport. The initialized flag is set next so the Render call
        /// below draws instead of re-entering this method. The resource group, the
        /// OgreInitializedEvent and finally the grid follow.
        /// </summary>
        private void InitializeOgre()
        {
            NameValuePairList viewconfig = new NameValuePairList();
            // Passing this control's native handle makes Ogre render into the control instead of
            // opening a window of its own.
            viewconfig["externalWindowHandle"] = Handle.ToString();
            m_RenderWindow = m_OgreRoot.CreateRenderWindow("", 0, 0, false, viewconfig);

            // Get the SceneManager
            SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");

            // Create the camera
            m_Camera = sceneMgr.CreateCamera("Main Camera");
            m_Camera.ProjectionType = ProjectionType.PT_PERSPECTIVE;

            // Matches the default MoveScaleFactor of 1 times 5; AutoAspectRatio keeps the
            // projection correct when the control is resized.
            m_Camera.NearClipDistance = 5;
            m_Camera.AutoAspectRatio = true;

            PositionCamera();

            // camera needs a light in Ogre for some reason.
            m_CameraLight = sceneMgr.CreateLight("Camera_Light");
            m_CameraLight.Visible = true;
            m_CameraLight.Type = Mogre.Light.LightTypes.LT_DIRECTIONAL;
            UpdateCameraLight();
                
            
            // Create one viewport, entire window
            m_Viewport = m_RenderWindow.AddViewport(m_Camera);
            m_Viewport.BackgroundColour = new ColourValue(0.5f, 0.5f, 0.5f, 1.0f);
            m_Viewport.Camera = m_Camera;

            m_RenderWindow.IsActive = true;
            m_bOgreInitialized = true;

            // Registers and loads the zip archive LEXIView.dat as resource group "LEXIView" before
            // the first render and before the grid is built.
            ResourceGroupManager.Singleton.CreateResourceGroup("LEXIView");
            ResourceGroupManager.Singleton.AddResourceLocation("LEXIView.dat", "Zip", "LEXIView");
            ResourceGroupManager.Singleton.InitialiseResourceGroup("LEXIView");          
            
            
            Render(false);

            if (OgreInitializedEvent != null)
            {
                // Subscribers receive this control as sender and null event args.
                OgreInitializedEvent(this, null);
            }

            // Show Grid
            ShowGrid(true);
        }

        /// <summary>
        /// Reverses InitializeOgre: it deactivates the window, unbinds and removes the single
        /// viewport at index 0, destroys every camera in the scene manager (not just this
        /// control's), and disposes the window. Because m_OgreRoot is cleared, Render will not
        /// initialize again until a new root is assigned.
        /// </summary>
        private void DeInitializeOgre()
        {

            SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");

            m_RenderWindow.IsActive = false;
            m_Viewport.Camera = null;
            m_RenderWindow.RemoveViewport(0);

            // cleanup any cameras
            sceneMgr.DestroyAllCameras();            
            m_RenderWindow.Dispose();
            m_bOgreInitialized = false;

            m_OgreRoot = null;
        }
        #endregion

        // Called to signal that a render is needed
        public void Render(bool bResize)
        {
            // When visible and initialized, draws one frame. Otherwise, if a root is available, it
            // runs the lazy initialization instead, which ends in a render of its own. bResize
            // tells Ogre that the window size changed. Any exception is caught and only written to
            // the console, so callers never see render failures.
            try
            {
                if (Visible)
                {
                    if (m_bOgreInitialized)
                    {
                        if (bResize)
                        {
                            m_RenderWindow.WindowMovedOrResized();                            
                        }

                        // Skips frames for an empty client area, for example a minimized form. The
                        // light is re-aimed first so it follows the camera on every frame.
                        if (!this.ClientSize.IsEmpty)
                        {
                            UpdateCameraLight();
                            m_OgreRoot.RenderOneFrame();
                        }
                    }
                    else if (m_OgreRoot != null)
                    {
                        InitializeOgre();
                    }
                }
            }
            catch
            {
                Console.WriteLine("RenderException");
            }
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            Render(false);
        }

        private void OnResize(object sender, EventArgs e)
        {         
            Render(true);
        }

        #region Keyboard handling
        private bool m_bAltDown = false;

        /// <summary>
        /// Marks every Alt key event in this control as handled. For Alt+F4 it closes the parent
        /// form's own parent form, but only when both exist.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            m_bAltDown = e.Alt;

            // disable all Alt key events, or they could cause problems in several spots...
            if (e.Alt)
                e.Handled = true;

            // Alt + F4 is handled manually since the control
            // may be the only thing that can receive it...
            if (e.Alt && e.KeyCode == Keys.F4 && ParentForm != null && ParentForm.ParentForm != null)
            {
                ParentForm.ParentForm.Close();
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            m_bAltDown = e.Alt;
        }
        #endregion

        #region Mouse handling
        private Point m_StartMousePos = new Point();

        /// <summary>
        /// Left, middle or right starts a drag. The press point becomes the anchor that the cursor
        /// is warped back to after each handled move, and the cursor is hidden and the mouse
        /// captured so moves outside the control still arrive.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle || e.Button == MouseButtons.Right)
            {
                m_StartMousePos = e.Location;
                Cursor.Hide();
                Capture = true;
            }

        }

        /// <summary>
        /// Ends any drag, whichever button was released.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {            
            Capture = false;
            Cursor.Show();
        }
        
        /// <summary>
        /// Turns each mouse move into a camera or mesh action based on the button and Alt. Handled
        /// moves warp the cursor back to the anchor, so diff is the movement since the previous
        /// event, not since the press.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // A move landing exactly on the anchor, such as the one produced by warping the cursor
            // back, carries no delta.
            if (e.Location == m_StartMousePos)
            {
                return;
            }
            if (!m_bOgreInitialized || !Visible)
                return;

            Point diff = new Point(e.X - m_StartMousePos.X, e.Y - m_StartMousePos.Y);

            if (e.Button == MouseButtons.Left)
            {
                // Alt is read from the keyboard state because MouseEventArgs carries no
                // modifier keys.
                bool bKeyAltDown = ((Control.ModifierKeys & Keys.Alt) != 0);

                // Alt+left rotates the node named "LoadedMeshNode", if the scene has one, at 5
                // pixels per degree. A 10 pixel drag to the right yaws it 2 degrees about world Y;
                // vertical drags pitch it about world X.
                if (bKeyAltDown)
                {
                    // Check to see if we're an object viewer...                    
                    const string ObjectNode = "LoadedMeshNode";
                    SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");
                    if (sceneMgr.HasSceneNode(ObjectNode))
                    {
                        SceneNode node = sceneMgr.GetSceneNode(ObjectNode);

                        Radian xAngle = new Degree((float)diff.X / 5);
                        Radian yAngle = new Degree((float)diff.Y / 5);
                        node.SetFixedYawAxis(true, Vector3.UNIT_Y);
                        node.Yaw(xAngle, Node.TransformSpace.TS_WORLD);                        
                        node.Pitch(yAngle, Node.TransformSpace.TS_WORLD);
                    }
                }
                else
                {
                    // Pitch and Yaw the camera
                    if (m_Camera.AutoTrackTarget == null)
                    {
                        // Free look at 10 pixels per degree. The angles are negated so the view
                        // turns toward the drag: dragging right turns right, and dragging down
                        // tilts down.
                        Radian xAngle = new Degree((float)diff.X / 10);
                        Radian yAngle = new Degree((float)diff.Y / 10);
                        m_Camera.Yaw(-xAngle);
                        m_Camera.Pitch(-yAngle);
                    }
                    else
                    {
                        // Orbit mode at 1 pixel per degree. The position comes only from the
                        // accumulated angles and the current distance to the target, so the first
                        // drag snaps the camera to those angles. For example, at distance 100 with
                        // polar 90 and azimuth 0 the camera lands at target + (100, 0, 0).
                        m_fXAngle += diff.X;
                        m_fYAngle -= diff.Y;

                        // Clamping short of 0 and 180 keeps the camera off the poles directly
                        // above and below the target.
                        if (m_fYAngle > 179.0f) m_fYAngle = 179.0f;
                        if (m_fYAngle < 1.0f) m_fYAngle = 1.0f;

                        Radian xAngle = new Degree(m_fXAngle);
                        Radian yAngle = new Degree(m_fYAngle);

                        Vector3 xyzCoord = new Vector3();
                        Vector3 diffVec = m_Camera.Position - this.m_Camera.AutoTrackTarget.Position;
                        xyzCoord.x = diffVec.Length * Mogre.Math.Sin(yAngle) * Mogre.Math.Cos(xAngle);
                        xyzCoord.z = diffVec.Length * Mogre.Math.Sin(yAngle) * Mogre.Math.Sin(xAngle);
                        xyzCoord.y = diffVec.Length * Mogre.Math.Cos(yAngle);
                        

                        m_Camera.Position = xyzCoord + this.m_Camera.AutoTrackTarget.Position;                        
                    }
                }

                

                // Reset cursor position
                Cursor.Position = PointToScreen(m_StartMousePos);
                Render(false);
            }
            else if (e.Button == MouseButtons.Right && m_Camera.AutoTrackTarget == null)
            {
                // Translate                
                Vector3 v = new Vector3();
                // Pan in camera space, disabled while tracking. With factor 1, a drag of (20, -10)
                // pixels moves the camera 2 units right and 1 unit up.
                v.x = m_fMoveFactor * diff.X / 10;
                v.y = m_fMoveFactor * -diff.Y / 10;
                m_Camera.MoveRelative(v);

                // Reset cursor position
                Cursor.Position = PointToScreen(m_StartMousePos);
                Render(false);
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // Dolly
                Vector3 v = new Vector3();
                // Dolly along the camera's local Z, which points backward because an Ogre camera
                // looks down -Z, so dragging down moves the camera away. Unlike panning, this also
                // works while tracking.
                v.z = m_fMoveFactor * diff.Y / 10;
                m_Camera.MoveRelative(v);

                // Reset cursor position
                Cursor.Position = PointToScreen(m_StartMousePos);
                Render(false);
            }
            
        }


        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            if (!m_bOgreInitialized || !Visible)
                return;

            Vector3 v = new Vector3();
            // A wheel notch is usually 120, so with factor 1, rolling forward moves the camera 12
            // units along local -Z. No drag or cursor warp is involved.
            v.z = m_fMoveFactor * -e.Delta / 10;
            m_Camera.MoveRelative(v);

            Render(false);
        }
        #endregion
        /// <summary>
        /// A non-null node keeps the camera facing it, which switches left drags to orbiting and
        /// disables right-drag panning; null restores free look. Needs the camera to exist.
        /// </summary>
        public SceneNode AutoLookAt
        {
            set
            {
                if (value != null)
                {
                    m_Camera.SetAutoTracking(true, value);
                }
                else
                {
                    m_Camera.SetAutoTracking(false);
                }
                Render(false);
            }
        }

        /// <summary>
        /// Makes the directional light a headlight by copying the camera's position and direction;
        /// Render calls this before each frame.
        /// </summary>
        private void UpdateCameraLight()
        {
            m_CameraLight.Position = m_Camera.Position;
            m_CameraLight.Direction = m_Camera.Direction;


        }

        /// <summary>
        /// Reads and writes the light, so it is valid only after initialization.
        /// </summary>
        public bool CameraLightLit
        {
            get
            {
                return m_CameraLight.Visible;
            }
            set 
            {
                m_CameraLight.Visible = value;            
            }

                
        }

        #region Grid Creation and Manipulation
        /// <summary>
        /// Raises GridResolutionChanged only on a real change, which rebuilds the grid through
        /// OnGridResolutionChanged.
        /// </summary>
        public int GridResolution
        {
            get { return m_GridResolution; }

            set 
            {
                if (m_GridResolution != value)
                {
                    m_GridResolution = value;
                    if (GridResolutionChanged != null)
                    {
                        GridResolutionChanged(this, null);
                    }
                }
            }
        }

        public int GridDimension
        {
            get { return m_GridDimension; }
            set 
            {
                if (m_GridDimension != value)
                {
                    m_GridDimension = value;
                    if (GridDimensionChanged != null)
                    {
                        GridDimensionChanged(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns a new pair each time. The setter rebuilds the grid in the new plane
        /// and keeps its current visibility.
        /// </summary>
        public Pair<Vector3, Vector3> GridPlane
        {
            get
            {
                return new Pair<Vector3, Vector3>(m_GridAxis1, m_GridAxis2);
            }
            set
            {
                m_GridAxis1 = value.first;
                m_GridAxis2 = value.second;
                ShowGrid(m_GridVisible);
            }
        }
        
        public bool IsGridVisible()
        {
            return m_GridVisible;
        }

        /// <summary>
        /// Both branches make sure "gridNode" exists and detach the current grid object from it.
        /// Showing then attaches a freshly built grid, even if one was already shown; hiding
        /// disposes the grid and clears m_GridObj. Needs m_OgreRoot, and ends with a render.
        /// </summary>
        public void ShowGrid(bool show)
        {
            m_GridVisible = show;
            SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");

            // Create a node for the grid object
            SceneNode gridNode = null;

            if (m_GridVisible == true)
            {
                if (sceneMgr.HasSceneNode("gridNode"))
                {
                    gridNode = sceneMgr.GetSceneNode("gridNode");
                    // In this control only the grid object is attached to this node, so a non-zero
                    // count means m_GridObj is attached.
                    if (gridNode.NumAttachedObjects() > 0)
                    {
                        gridNode.DetachObject(m_GridObj);
                    }
                }
                else
                {
                    gridNode = sceneMgr.RootSceneNode.CreateChildSceneNode("gridNode");
                }

                // Dispose of the old one
                if (m_GridObj != null)
                {
                    m_GridObj.Dispose();
                }

                // Create the new grid
                m_GridObj = CreateGrid(m_GridResolution, m_GridDimension, m_GridDimension, m_GridAxis1, m_GridAxis2);

                gridNode.AttachObject(m_GridObj);
            }
            else
            {
                // detach grid object
                if (sceneMgr.HasSceneNode("gridNode"))
                {
                    gridNode = sceneMgr.GetSceneNode("gridNode");
                    if (gridNode.NumAttachedObjects() > 0)
                    {
                        gridNode.DetachObject(m_GridObj);
                    }
                }
                else
                {
                    gridNode = sceneMgr.RootSceneNode.CreateChildSceneNode("gridNode");
                }

                // Dispose of any old grids
                if (m_GridObj != null)
                {
                    m_GridObj.Dispose();
                    m_GridObj = null;
                }
            }

            Render(false);
        }

        /// <summary>
        /// Builds three line-list sections, each with its own material: minor lines, the two axis
        /// lines through the origin, and major lines at every tenth step. Component-wise products
        /// with the axes keep one component along each axis. With X/Z axes, resolution 10 and
        /// dimension 100, the minor line at offset 30 runs from (-1000, 0, 30) to (1000, 0, 30).
        /// </summary>
        private ManualObject CreateGrid(float resolution, int width, int height, Vector3 axis1, Vector3 axis2)
        {
            ManualObject manual = new ManualObject("Grid");

            manual.Begin("Internal/Grid_Material", RenderOperation.OperationTypes.OT_LINE_LIST);

            int dimWidth = width;
            int dimHeight = height;

            // Out the cross product
            Vector3 normal = axis1.CrossProduct(axis2);
            // For the default X and Z axes this normal is -Y.
            normal.Normalise();

            // Half-length of each line in world units, for example 100 * 10 = 1000.
            int nWidth = (int)(dimWidth * resolution);
            int nHeight = (int)(dimHeight * resolution);

            // major lines are drawn in the Odd Pattern
            // Create the construction lines along the X axis, extended to the edge of the plane
            // create the base lines first, extended by the resolution amount
            for (int w = -dimHeight; w <= dimHeight; w++)
            {
                // Offsets step by the resolution from -nHeight to nHeight. Zero is left to the
                // axis section, and multiples of ten steps to the major section.
                int curY = (int)(w * resolution);

                if (curY != 0)
                {
                    if ((curY % (10 * resolution) != 0))
                    {
                        Vector3 v = axis1 * nWidth;       // forward vector
                        v += axis2 * curY;                // up/down vector                

                        manual.Position(-axis1 * v + axis2 * v);
                        manual.Normal(normal);
                        manual.Position(axis1 * v + axis2 * v);
                        manual.Normal(normal);
                    }
                }

            }

            // Create the construction lines along the Y axis, extended to the edge of the plane
            // create the base lines first, extended by the resolution amount
            for (int w = -dimWidth; w <= dimWidth; w++)
            {
                // Same as the loop above with the roles swapped: these lines run parallel to axis2
                // and are placed along axis1.
                int curX = (int)(w * resolution);

                // Ignore 0
                if (curX != 0)
                {
                    if ((curX % (10 * resolution) != 0))
                    {
                        Vector3 v;
                        v = axis2 * nHeight;   // upDown vector
                        v += axis1 * curX;  // forward vector                    

                        manual.Position(-axis2 * v + axis1 * v);
                        manual.Normal(normal);
                        manual.Position(axis2 * v + axis1 * v);
                        manual.Normal(normal);

                    }
                }
            }

            manual.End();
            // Axis lines: one along each axis through the origin, spanning the full half-length in
            // both directions.
            manual.Begin("Internal/Grid_Axes_Material", RenderOperation.OperationTypes.OT_LINE_LIST);
            // add the major axis cross lines last
            // need to specify by level to establish
            Vector3 negVec = axis1 * nWidth;
            manual.Position(-axis1 * negVec);
            manual.Normal(Vector3.UNIT_Z);
            manual.Position(axis1 * negVec);
            manual.Normal(Vector3.UNIT_Z);

            negVec = axis2 * nHeight;
            manual.Position(-axis2 * negVec);
            manual.Normal(normal);
            manual.Position(axis2 * negVec);
            manual.Normal(normal);
            manual.End();

            // Major lines at non-zero multiples of 10 * resolution. With resolution 10 and
            // dimension 100 that is every 100 units, giving 20 lines per direction.
            manual.Begin("Internal/Grid_teenth_Material", RenderOperation.OperationTypes.OT_LINE_LIST);

            // Create the construction lines along the X axis, extended to the edge of the plane
            // create the base lines first, extended by the resolution amount
            for (int w = -dimHeight; w <= dimHeight; w++)
            {
                int curY = (int)(w * resolution);

                if ((int)(curY % (10 * resolution)) == 0 && curY != 0)
                {
                    Vector3 v = axis1 * nWidth;       // forward vector
                    v += axis2 * curY;                // up/down vector                 

                    manual.Position(-axis1 * v + axis2 * v);
                    manual.Normal(normal);
                    manual.Position(axis1 * v + axis2 * v);
                    manual.Normal(normal);
                }
            }

            // Create the construction lines along the Y axis, extended to the edge of the plane
            // create the base lines first, extended by the resolution amount
            for (int w = -dimWidth; w <= dimWidth; w++)
            {
                int curX = (int)(w * resolution);


                if (curX % (10 * resolution) == 0 && curX != 0)
                {
                    Vector3 v;
                    v = axis2 * nHeight;   // upDown vector
                    v += axis1 * curX;  // forward vector                   

                    manual.Position(-axis2 * v + axis1 * v);
                    manual.Normal(normal);
                    manual.Position(axis2 * v + axis1 * v);
                    manual.Normal(normal);
                }
            }

            manual.End();

            return manual;
        }



        #endregion
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OGREViewport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "OGREViewport";
            this.Size = new System.Drawing.Size(148, 148);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnMouseWheel);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.Resize += new System.EventHandler(this.OnResize);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

    }
}
