/*
 * A grid-based tile editor for a 3D scene. A green line grid follows the camera, and mouse rays
 * meeting the grid's plane snap to cell centres. A preview cursor shows the current tile there.
 * Mouse handlers place, select, drag and rotate tiles. Key events only record state in mKeys,
 * which HandleInput polls each frame. Placed tiles are tracked in mTileList by node name, saved to
 * "LevelFile" on F1 and read back by LoadWorld. CreateScene must run before any mouse event,
 * because the handlers use mGrid and mCursor without null checks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Axiom;
using Mogre;

namespace Motoclash
{
    class Editor : Framework
    {
        /// <summary>
        /// Parent of all grid line nodes. Its y is the editing plane that mouse rays are cut
        /// against. It stays null until CreateGrid runs.
        /// </summary>
        private SceneNode mGrid = null;
        /// <summary>
        /// The selected tile node, shown with its bounding box, or null when nothing is selected.
        /// </summary>
        private SceneNode mSelected = null;
        /// <summary>
        /// Preview node holding the current tile drawn with CursorMaterial at the snapped cell
        /// under the mouse.
        /// </summary>
        private SceneNode mCursor = null;

        /// <summary>
        /// Set by a left press on a tile and cleared by left release. While set, MouseMoved moves
        /// mSelected to each new snapped point.
        /// </summary>
        private bool mDrag = false;
        /// <summary>
        /// Set while the right button is held off the selection. MouseMoved then turns mouse motion
        /// into camera yaw and pitch.
        /// </summary>
        private bool mMoveCam = false;

        private bool mShowGrid = true;
        private float mIncrement = 10f;

        /// <summary>
        /// GridUnit is a cell's side in world units and GridSize is the cell count per side, so the
        /// grid is 100 * 100 = 10000 units wide.
        /// </summary>
        private int GridUnit = 100;
        private int GridSize = 100;

        /// <summary>
        /// Camera height above the grid plane, enforced every frame by Camera_FrameStarted.
        /// </summary>
        private float CamZoom = 400;

        /// <summary>
        /// Last snapped cell centre under the mouse. It keeps its old value when the ray misses the
        /// plane.
        /// </summary>
        private Vector3 mouseGridPoint = new Vector3();
        private Vector3 previousPoint = new Vector3();

        /// <summary>
        /// Source of unique scene names. Every created entity or node takes the next value.
        /// </summary>
        private uint mEntityCount = 0;
        private float mLastKey;
        private TileIndex mTileIndex;

        /// <summary>
        /// Maps node name to the tile entity on it. F1 saves exactly these entries, and Delete and
        /// tile swaps update them by node name.
        /// </summary>
        private Dictionary<string, Entity> mTileList = new Dictionary<string, Entity>();
        /// <summary>
        /// Filled with every KeyCodes value in CreateInput, so HandleInput can index any key
        /// directly.
        /// </summary>
        private Dictionary<Axiom.Input.KeyCodes, bool> mKeys = new Dictionary<Axiom.Input.KeyCodes, bool>();


        public override void ChooseSceneManager()
        {
            // An exterior scene manager. CreateScene loads "paginglandscape2.cfg" into it as world
            // geometry.
            SceneManager = this.Root.CreateSceneManager(SceneType.ST_EXTERIOR_REAL_FAR);
        }

        public override void CreateCamera()
        {
            // The camera starts 290 units up, pitched 45 degrees down and yawed 45 degrees. Its
            // height is replaced each frame once the grid exists.
            base.CreateCamera();

            this.Camera.SetPosition(0f, 290f, 0f);
            this.Camera.Pitch(new Degree(-45.0f));
            this.Camera.Yaw(new Degree(45.0f));
        }

        public override void CreateFrameListener()
        {
            base.CreateFrameListener();
            // Multicast handlers run in subscription order, so the mouse cursor update comes
            // before the camera and grid are recentred.
            Root.FrameStarted += new FrameListener.FrameStartedHandler(this.Mouse_FrameStarted);
            Root.FrameStarted += new FrameListener.FrameStartedHandler(this.Camera_FrameStarted);
        }

        /// <summary>
        /// Recentres the grid on the camera in whole cells, then pins the camera at CamZoom above
        /// it. For camera x = 1234: 1234 - 34 - 5000 = -3800, so the grid spans -3800 to 6200. C# %
        /// keeps the dividend's sign, so x = -1234 gives -1234 + 34 - 5000 = -6200. Moving the grid
        /// via the wheel or a selection therefore also moves the camera.
        /// </summary>
        public bool Camera_FrameStarted(Mogre.FrameEvent evt)
        {
            if (mGrid != null)
            {
                Vector3 pos = mGrid.Position;
                mGrid.SetPosition(Camera.Position.x - Camera.Position.x % GridUnit - (GridSize * GridUnit) / 2, pos.y, Camera.Position.z - Camera.Position.z % GridUnit - (GridSize * GridUnit) / 2);
                Camera.SetPosition(Camera.Position.x, mGrid.Position.y + CamZoom, Camera.Position.z);
            }

            return true;
        }

        public override bool Configure()
        {
            // Loads the saved render settings before initialising with an auto-created window.
            Root.RestoreConfig();

            try
            {
                RenderWindow = Root.Initialise(true);
            }
            catch (System.Runtime.InteropServices.SEHException)
            {
                Mogre.LogManager.Singleton.LogMessage("Failed to load gfx");
                // On a native fault the render system is reinitialised and Configure calls itself
                // to try again. It returns true whichever path is taken.
                Root.RenderSystem.Reinitialise();
                this.Configure();
            }

            return true;
        }

        public override void CreateInput()
        {
            Input = new Axiom.Platforms.Win32.Win32InputReader();
            Input.UseKeyboardEvents = true;
            Input.UseMouseEvents = true;

            Input.Initialize(RenderWindow, true, true, false, true);

            // Every key is preset to false, so a lookup for a key never pressed still finds an
            // entry.
            Axiom.Input.KeyCodes kc;
            foreach (string s in Enum.GetNames(typeof(Axiom.Input.KeyCodes)))
            {
                kc = (Axiom.Input.KeyCodes)Enum.Parse(typeof(Axiom.Input.KeyCodes), s);
                mKeys.Add(kc, false);
            }

            // The handlers only record state; HandleInput acts on it each frame.
            Input.KeyDown += new KeyboardEventHandler(this.KeyDown);
            Input.KeyUp += new KeyboardEventHandler(this.KeyUp);
            Input.MouseDown += new MouseEventHandler(this.MouseDown);
            Input.MouseUp += new MouseEventHandler(this.MouseUp);
            Input.MouseMoved += new MouseEventHandler(this.MouseMoved);
        }

        private void MouseMoved(object sender, Axiom.MouseEventArgs e)
        {
            Vector3 offset = new Vector3(0f, 0f, 0f);

            if (e.RelativeZ > 0)
            {
                offset.y = 10f;
            }
            else if (e.RelativeZ < 0)
            {
                offset.y = -10f;
            }

            if (e.RelativeZ != 0)
            {
                // The wheel moves grid, selection and cursor together by 10 units per notch.
                mGrid.Translate(offset);
                if (mSelected != null)
                {
                    mSelected.Translate(offset);
                }
                mCursor.Translate(offset);
            }

            if (mMoveCam)
            {
                // Relative motion turns at 0.13 degrees per pixel, with the sign flipped for both
                // axes.
                Degree w = -e.RelativeX * 0.13f;
                Degree h = -e.RelativeY * 0.13f;

                Camera.Yaw(w);
                Camera.Pitch(h);
            }

            // Viewport rays take coordinates normalised to 0..1, hence the division by the
            // viewport size.
            Ray mouseRay = Camera.GetCameraToViewportRay(e.X / Viewport.ActualWidth, e.Y / Viewport.ActualHeight);
            Mogre.RaySceneQuery rayScnQuery = SceneManager.CreateRayQuery(mouseRay);
            rayScnQuery.SetSortByDistance(true);
            Mogre.RaySceneQueryResult rayScnResult = rayScnQuery.Execute();

            // The horizontal plane at the grid's height. A hit gives the world point the mouse
            // points at on the editing level.
            Mogre.Pair<bool, float> intersection = mouseRay.Intersects(new Plane(new Vector3(0f, 1f, 0f), mGrid.Position.y));

            if (intersection.first)
            {
                mouseGridPoint = mouseRay.GetPoint(intersection.second);
                // Snaps down to the cell edge, then adds half a cell. x = 230 gives 230 - 30 + 0 =
                // 200, then 250. x = -230 gives -230 + 30 - 100 = -300, then -250. Since
                // Camera_FrameStarted keeps the grid at multiples of GridUnit, these are the
                // centres of drawn cells. GridUnit / 2 is integer division, giving 50.
                mouseGridPoint.x = mouseGridPoint.x - mouseGridPoint.x % GridUnit + (mouseGridPoint.x > 0 ? 0 : -GridUnit);
                mouseGridPoint.x += GridUnit / 2;
                mouseGridPoint.z = mouseGridPoint.z - mouseGridPoint.z % GridUnit + (mouseGridPoint.z > 0 ? 0 : -GridUnit);
                mouseGridPoint.z += GridUnit / 2;
            }

            rayScnResult.Dispose();
            rayScnQuery.Dispose();

            if (mDrag)
            {
                // Dragging moves the selected tile cell by cell at the grid's height.
                mSelected.SetPosition(mouseGridPoint.x, mouseGridPoint.y, mouseGridPoint.z);
            }

            mCursor.SetPosition(mouseGridPoint.x, mouseGridPoint.y, mouseGridPoint.z);
            
            // The cursor is hidden when it sits exactly on the selected tile, so the preview does
            // not overlap it.
            if (mSelected != null && mCursor.Position == mSelected.Position)
            {
                mCursor.SetVisible(false);
            }
            else
            {
                mCursor.SetVisible(true);
            }
        }

        private void MouseUp(object sender, Axiom.MouseEventArgs e)
        {
            // Releasing the right button ends camera look. The cursor is shown again only when
            // nothing is selected, since the right press hid it.
            if (e.Button == Axiom.Input.MouseButtons.Button1)
            {
                mMoveCam = false;
                if (mSelected == null)
                {
                    mCursor.SetVisible(true);
                }
            }

            if (mDrag && e.Button == Axiom.Input.MouseButtons.Button0)
            {
                mDrag = false;
            }
        }

        /// <summary>
        /// Returns the parent node of the nearest hit object whose name lacks "Rend", or null. Grid
        /// lines and cursor entities all carry names with "Rend", so only tiles and other scene
        /// objects are picked.
        /// </summary>
        private SceneNode MousePick(float MouseX, float MouseY)
        {
            Ray mouseRay = Camera.GetCameraToViewportRay(MouseX / Viewport.ActualWidth, MouseY / Viewport.ActualHeight);
            Mogre.RaySceneQuery rayScnQuery = SceneManager.CreateRayQuery(mouseRay);
            rayScnQuery.SetSortByDistance(true);
            Mogre.RaySceneQueryResult rayScnResult = rayScnQuery.Execute();
            Mogre.RaySceneQueryResult.Iterator iter;
            iter = rayScnResult.Begin();

            for (iter = rayScnResult.Begin(); iter != rayScnResult.End(); iter.MoveNext())
            {
                if (iter.Value.movable != null && !iter.Value.movable.Name.Contains("Rend"))
                {
                    // The hit object is looked up by name as an entity of this scene manager.
                    Mesh mesh = SceneManager.GetEntity(iter.Value.movable.Name).GetMesh();
                    return SceneManager.GetEntity(iter.Value.movable.Name).ParentSceneNode;
                }
            }
            return null;
        }

        private void MouseDown(object sender, Axiom.MouseEventArgs e)
        {
            LogManager.Singleton.LogMessage("Mouse Down");

            SceneNode ptr = MousePick(e.X, e.Y);

            switch (e.Button)
            {
                case Axiom.Input.MouseButtons.Button0:

                    // A tile below the grid plane cannot be picked. A click on it falls through
                    // and places a new tile.
                    if (ptr != null && ptr.Position.y >= mGrid.Position.y)
                    {
                        // A second press on the selected tile starts a drag from where the mouse
                        // is.
                        if (mSelected == ptr)
                        {
                            mCursor.SetVisible(false);
                            mDrag = true;
                            previousPoint = mouseGridPoint;
                            return;
                        }
                        if (mSelected != null)
                        {
                            mSelected.ShowBoundingBox = false;
                        }
                        mSelected = ptr;
                        mSelected.ShowBoundingBox = true;

                        // The grid jumps to the newly selected tile's height, so drags and later
                        // placements happen on that level.
                        mGrid.SetPosition(mGrid.Position.x, mSelected.Position.y, mGrid.Position.z);

                        mDrag = true;
                        mCursor.SetVisible(false);
                        return;
                    }

                    // A click on empty space first drops any selection, then places a new tile.
                    if (mSelected != null)
                    {
                        mSelected.ShowBoundingBox = false;
                        mSelected = null;
                        mCursor.SetVisible(true);
                    }

                    // Two names are drawn per tile. With the counter at 0 the entity becomes
                    // "track0" and the node "tracknode1", and the counter ends at 2.
                    Entity ent = SceneManager.CreateEntity("track" + mEntityCount++, mTileIndex.CurrentTile().Name);
                    SceneNode n = SceneManager.RootSceneNode.CreateChildSceneNode("tracknode" + mEntityCount++);
                    n.AttachObject(ent);
                    n.SetPosition(mouseGridPoint.x, mouseGridPoint.y, mouseGridPoint.z);
                    // The new tile copies the cursor's orientation and scale, so it matches the
                    // preview exactly.
                    n.SetOrientation(mCursor.Orientation.w, mCursor.Orientation.x, mCursor.Orientation.y, mCursor.Orientation.z);
                    n.SetScale(mCursor.GetScale());

                    mTileList.Add(n.Name, ent);

                    ent.CastShadows = true;
                    // The new tile is selected but not dragged, so the cursor stays hidden until
                    // the mouse leaves its cell.
                    mSelected = n;
                    mSelected.ShowBoundingBox = true;
                    mCursor.SetVisible(false);
                    break;

                case Axiom.Input.MouseButtons.Button1:

                    // Right-clicking the selected tile turns it 90 degrees about the world Y axis.
                    // Premultiplying applies the turn in the parent frame, not the tile's own.
                    if (mSelected != null && mSelected == ptr)
                    {
                        Quaternion orien = mSelected.Orientation;
                        orien = new Quaternion(new Degree(90), new Vector3(0f, 1f, 0f)) * orien;
                        mSelected.SetOrientation(orien.w, orien.x, orien.y, orien.z);
                    }
                    else
                    {
                        // Right-clicking anywhere else turns the preview for the next tile and
                        // starts camera look until release.
                        mCursor.SetVisible(false);
                        Quaternion orien = mCursor.Orientation;
                        orien = new Quaternion(new Degree(90), new Vector3(0f, 1f, 0f)) * orien;
                        mCursor.SetOrientation(orien.w, orien.x, orien.y, orien.z);
                        mMoveCam = true;
                    }
                    break;
            }
        }

        public void KeyDown(object sender, Axiom.KeyEventArgs evt)
        {
            // Only records state. Keys that act once are reset to false by HandleInput after
            // acting.
            mKeys[evt.Key] = true;
        }

        public void KeyUp(object sender, Axiom.KeyEventArgs evt)
        {
            mKeys[evt.Key] = false;
        }

        protected override void HandleInput(Mogre.FrameEvent Event)
        {
            // Input is captured first, so this frame's events reach mKeys before the checks below.
            Input.Capture();

            // Each axis is assigned, not summed, so the later check wins. Holding A and D together
            // moves by +mDistance on x.
            float mDistance = CameraSpeed * Event.timeSinceLastFrame;
            Vector3 mDirection = Vector3.ZERO;

            // The first Escape press drops the selection and the next one quits. Clearing the flag
            // makes each press do one step.
            if (mKeys[Axiom.Input.KeyCodes.Escape])
            {
                if (mSelected != null)
                {
                    mSelected.ShowBoundingBox = false;
                    mSelected = null;
                    mCursor.SetVisible(true);
                }
                else
                {
                    ShutDown = true;
                }

                mKeys[Axiom.Input.KeyCodes.Escape] = false;
            }

            // Removing the tile from mTileList keeps it out of the next save. With mSelected
            // cleared, a held Delete does nothing more.
            if (mKeys[Axiom.Input.KeyCodes.Delete])
            {
                if (mSelected != null)
                {
                    mSelected.ShowBoundingBox = false;
                    mTileList.Remove(mSelected.Name);
                    SceneManager.RootSceneNode.RemoveChild(mSelected);
                    mSelected = null;
                }
            }

            if (mKeys[Axiom.Input.KeyCodes.A])
            {
                mDirection.x = -mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.Left])
            {
                mDirection.x = -mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.D])
            {
                mDirection.x = mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.Right])
            {
                mDirection.x = mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.W])
            {
                mDirection.z = -mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.S])
            {
                mDirection.z = mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.Up])
            {
                mDirection.z = -mDistance;
            }

            if (mKeys[Axiom.Input.KeyCodes.Down])
            {
                mDirection.z = mDistance;
            }

            // Zoom changes by one unit per frame held, not scaled by frame time.
            if (mKeys[Axiom.Input.KeyCodes.PageUp])
            {
                CamZoom += 1;
            }
            if (mKeys[Axiom.Input.KeyCodes.PageDown])
            {
                CamZoom -= 1;
            }

            // G shows or hides the grid. The grid still sets the editing height when hidden.
            if (mKeys[Axiom.Input.KeyCodes.G])
            {
                if (mGrid != null)
                {
                    mShowGrid = !mShowGrid;
                    mGrid.SetVisible(mShowGrid);
                }
                mKeys[Axiom.Input.KeyCodes.G] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.D9])
            {
                mIncrement--;
                mKeys[Axiom.Input.KeyCodes.D9] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.D0])
            {
                mIncrement++;
                mKeys[Axiom.Input.KeyCodes.D0] = false;
            }

            // Writes four lines per tile: mesh name, position "x y z", orientation "w x y z" and
            // scale "x y z". This is the format LoadWorld reads. The flag is not cleared, so the
            // file is rewritten every frame while F1 is held.
            if (mKeys[Axiom.Input.KeyCodes.F1])
            {
                StreamWriter sw = new StreamWriter("LevelFile");
                foreach (Entity e in mTileList.Values)
                {
                    sw.WriteLine(e.GetMesh().Name);
                    sw.WriteLine(e.ParentSceneNode.Position.x + " " + e.ParentSceneNode.Position.y + " " + e.ParentSceneNode.Position.z);
                    sw.WriteLine(e.ParentSceneNode.Orientation.w + " " + e.ParentSceneNode.Orientation.x + " " + e.ParentSceneNode.Orientation.y + " " + e.ParentSceneNode.Orientation.z);
                    sw.WriteLine(e.ParentSceneNode.GetScale().x +" "+ e.ParentSceneNode.GetScale().y +" "+  e.ParentSceneNode.GetScale().z );
                }
                sw.Close();
            }

            // R and T share this countdown, so either toggle allows no other for one second.
            ToggleDelay -= Event.timeSinceLastFrame;
            if (mKeys[Axiom.Input.KeyCodes.R] == true && ToggleDelay < 0.0f)
            {
                // Cycles solid to wireframe to points and back to solid.
                if (Camera.PolygonMode == PolygonMode.PM_SOLID)
                {
                    Camera.PolygonMode = PolygonMode.PM_WIREFRAME;
                }
                else if (Camera.PolygonMode == PolygonMode.PM_WIREFRAME)
                {
                    Camera.PolygonMode = PolygonMode.PM_POINTS;
                }
                else
                {
                    Camera.PolygonMode = PolygonMode.PM_SOLID;
                }

                Console.WriteLine("Rendering mode changed to '{0}'.", Camera.PolygonMode);

                ToggleDelay = 1.0f;
            }

            if (mKeys[Axiom.Input.KeyCodes.T] == true && ToggleDelay < 0.0f)
            {
                // Cycles bilinear, trilinear and anisotropic at level 8. Any other current value
                // matches no case and is simply reapplied.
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

                Console.WriteLine("Texture Filtering changed to '{0}'.", Filtering);

                MaterialManager.Singleton.SetDefaultTextureFiltering(Filtering);
                MaterialManager.Singleton.DefaultAnisotropy = Anisotropic;

                ToggleDelay = 1.0f;
            }

            if (mKeys[Axiom.Input.KeyCodes.PrintScreen] == true)
            {
                // Names the shot by the count of existing shots. With screenshot1.jpg and
                // screenshot2.jpg present it writes screenshot3.jpg.
                string[] files = Directory.GetFiles(Environment.CurrentDirectory, "screenshot*.jpg");
                string path = String.Format("screenshot{0}.jpg", files.Length + 1);

                TakeScreenshot(path);
                RenderWindow.DebugText = String.Format("Wrote screenshot '{0}'.", path);
                // Shows the message for two seconds. The countdown below then clears it.
                DebugTextDelay = 2.0f;

                mKeys[Axiom.Input.KeyCodes.PrintScreen] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.B] == true)
            {
                SceneManager.ShowBoundingBoxes = !SceneManager.ShowBoundingBoxes;
                mKeys[Axiom.Input.KeyCodes.B] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.F] == true)
            {
                Viewport.OverlaysEnabled = !Viewport.OverlaysEnabled;
                mKeys[Axiom.Input.KeyCodes.F] = false;
            }

            // Movement is relative to the camera's facing. Any height change is undone next frame,
            // when Camera_FrameStarted pins the camera above the grid.
            Camera.MoveRelative(mDirection);

            // Stats refresh at most once a second, and only while the debug overlay is shown.
            if ((StatDelay < 0.0f) && ShowDebugOverlay == true)
            {
                UpdateStats();
                StatDelay = 1.0f;
            }
            else
            {
                StatDelay -= Event.timeSinceLastFrame;
            }

            // The delay counts down while positive. Once it falls below zero, the text is cleared
            // and the delay rests at zero.
            if (DebugTextDelay < 0.0f)
            {
                DebugTextDelay = 0.0f;
                RenderWindow.DebugText = "";
            }
            else if (DebugTextDelay > 0.0f)
            {
                DebugTextDelay -= Event.timeSinceLastFrame;
            }

            if (mKeys[Axiom.Input.KeyCodes.OpenBracket])
            {
                // Steps to the previous tile type and rebuilds the cursor. A selected tile has its
                // single entity swapped for the new mesh, while its node keeps position, rotation
                // and scale. The map entry is replaced so the save writes the new mesh.
                UpdateCursor(mTileIndex.PreviousTile());
                if (mSelected != null)
                {
                    MovableObject t = mSelected.GetAttachedObject(0);
                    mSelected.DetachObject(t);
                    t.Dispose();
                    Entity ne = SceneManager.CreateEntity("track" + mEntityCount++, mTileIndex.CurrentTile().Name);
                    mSelected.AttachObject(ne);
                    mTileList[mSelected.Name] = ne;
                }
                mKeys[Axiom.Input.KeyCodes.OpenBracket] = false;
            }

            if (mKeys[Axiom.Input.KeyCodes.CloseBracket])
            {
                // Same as the previous-tile branch above, stepping forward through the tile index.
                UpdateCursor(mTileIndex.NextTile());
                if (mSelected != null)
                {
                    MovableObject t = mSelected.GetAttachedObject(0);
                    mSelected.DetachObject(t);
                    t.Dispose();
                    Entity ne = SceneManager.CreateEntity("track" + mEntityCount++, mTileIndex.CurrentTile().Name);
                    mSelected.AttachObject(ne);
                    mTileList[mSelected.Name] = ne;
                }
                mKeys[Axiom.Input.KeyCodes.CloseBracket] = false;
            }

            // Space drops a tile at the cursor cell without selecting it, with the cursor's
            // rotation and scale as a click places it.
            if (mKeys[Axiom.Input.KeyCodes.Space])
            {

                // Names follow the same two-increment pattern as a click placement.
                Entity ent = SceneManager.CreateEntity("track" + mEntityCount++, mTileIndex.CurrentTile().Name);
                SceneNode n = SceneManager.RootSceneNode.CreateChildSceneNode("tracknode" + mEntityCount++);
                n.AttachObject(ent);
                n.SetPosition(mouseGridPoint.x, mouseGridPoint.y, mouseGridPoint.z);
                n.SetOrientation(mCursor.Orientation.w, mCursor.Orientation.x, mCursor.Orientation.y, mCursor.Orientation.z);
                n.SetScale(mCursor.GetScale());
                mTileList.Add(n.Name, ent);
                ent.CastShadows = true;
                mKeys[Axiom.Input.KeyCodes.Space] = false;
            }
        }

        /// <summary>
        /// Runs first each frame. Returning true lets rendering go on.
        /// </summary>
        private bool Mouse_FrameStarted(Mogre.FrameEvent evt)
        {
            // set the cursor to be visible
            if (showMouse)
            {
                System.Windows.Forms.Cursor.Show();
            }
            // otherwise hide the cursor
            else
            {
                System.Windows.Forms.Cursor.Hide();
            }
            return true;
        }

        private void LoadWorld()
        {
            // Before the first save there is no level file, and the editor starts empty.
            if (!File.Exists("LevelFile"))
            {
                return;
            }
            // Reads the four-line records that F1 writes, so the file must hold only whole
            // records.
            StreamReader sr = new StreamReader("LevelFile");

            while (!sr.EndOfStream)
            {
                string name = sr.ReadLine();
                string posn = sr.ReadLine();
                string orien = sr.ReadLine();
                string scale = sr.ReadLine();
                string[] xyz = posn.Split(' ');
                string[] wxyz = orien.Split(' ');
                string[] sxyz = scale.Split(' ');
                Vector3 p = new Vector3(Convert.ToSingle(xyz[0]), Convert.ToSingle(xyz[1]), Convert.ToSingle(xyz[2]));
                Quaternion o = new Quaternion(Convert.ToSingle(wxyz[0]), Convert.ToSingle(wxyz[1]), Convert.ToSingle(wxyz[2]), Convert.ToSingle(wxyz[3]));
                Vector3 s = new Vector3(Convert.ToSingle(sxyz[0]), Convert.ToSingle(sxyz[1]), Convert.ToSingle(sxyz[2]));
                // The entity's mesh is the name read from the file. The node takes a
                // scene-generated name that never clashes with "tracknode" names.
                Entity e = SceneManager.CreateEntity("track" + mEntityCount++, name);
                SceneNode tn = SceneManager.RootSceneNode.CreateChildSceneNode();
                tn.AttachObject(e);
                tn.SetScale(s);
                e.CastShadows = true;
                tn.SetPosition(p.x, p.y, p.z);
                tn.SetOrientation(o.w, o.x, o.y, o.z);
                mTileList.Add(tn.Name, e);
                LogManager.Singleton.LogMessage("Loaded tile...");
            }

            sr.Close();
        }

        public void CreateGrid()
        {
            // A second call is a no-op, since the names created below would already exist.
            if (mGrid != null)
            {
                return;
            }
            mGrid = SceneManager.RootSceneNode.CreateChildSceneNode("RendGrid");
            // Green, self-illuminated lines stay visible whatever the scene lighting.
            Mogre.MaterialPtr a = Mogre.MaterialManager.Singleton.Create("GridLineMaterial", "editor");

            a.GetTechnique((ushort)0).SetLightingEnabled(true);
            a.GetTechnique((ushort)0).GetPass(0).SetDiffuse(0f, 1f, 0f, 1f);
            a.GetTechnique((ushort)0).GetPass(0).SetAmbient(0f, 1f, 0f);
            a.GetTechnique((ushort)0).GetPass(0).SetSelfIllumination(0f, 1f, 0f);

            // i runs from 0 to 10000 in steps of 100, giving 101 lines per direction and 100 cells
            // per side. Each line is its own object with a "Rend" name, so MousePick ignores it.
            for (int i = 0; i < (GridSize * GridUnit) + GridUnit; i += GridUnit)
            {
                ManualObject m = new ManualObject("RendGrid.x." + i);
                SceneNode n = mGrid.CreateChildSceneNode("RendGridNode.x." + i);
                m.CastShadows = true;
                m.Begin("GridLineMaterial", RenderOperation.OperationTypes.OT_LINE_LIST);
                m.Position(new Vector3((float)i, 0f, 0));
                m.Position(new Vector3((float)i, 0f, (GridSize * GridUnit)));
                m.End();
                n.AttachObject(m);
            }

            for (int i = 0; i < (GridSize * GridUnit) + GridUnit; i += GridUnit)
            {
                ManualObject m = new ManualObject("RendGrid.y." + i);
                SceneNode n = mGrid.CreateChildSceneNode("RendGridNode.y." + i);
                m.Begin("GridLineMaterial", RenderOperation.OperationTypes.OT_LINE_LIST);
                m.Position(new Vector3(0, 0, (float)i));
                m.Position(new Vector3((GridSize * GridUnit), 0, (float)i));
                m.End();
                n.AttachObject(m);
            }

            // The starting height of the editing plane is 350. x and z are replaced by
            // Camera_FrameStarted on the next frame, and the camera then sits at 350 + 400 = 750.
            mGrid.SetPosition(0, 350, 0);
        }

        private void UpdateCursor(TileData tile)
        {
            // The first call creates the cursor node; later calls dispose of its old entity so one
            // entity stays attached.
            if (mCursor == null)
            {
                mCursor = SceneManager.RootSceneNode.CreateChildSceneNode("RendCursorNode");
            }
            else
            {
                MovableObject t = mCursor.GetAttachedObject(0);
                mCursor.DetachObject(t);
                t.Dispose();
            }

            // The "RendCursor" prefix keeps the cursor out of MousePick.
            Entity ent = SceneManager.CreateEntity("RendCursor" + mEntityCount++, tile.Name);
            mCursor.AttachObject(ent);
            ent.SetMaterialName("CursorMaterial");
            mCursor.SetScale(tile.Scale);
            // The tile's Orientation is read as an angle in degrees (w) about the axis (x, y, z).
            // Any rotation given to the cursor by right-clicks is replaced by this default.
            Quaternion q = new Quaternion(new Degree(tile.Orientation.w), new Vector3(tile.Orientation.x, tile.Orientation.y, tile.Orientation.z));
            mCursor.SetOrientation(q.w, q.x, q.y, q.z);

        }

        public override void CreateScene()
        {
            // Adds the Bloom compositor to the viewport and turns it on.
            CompositorManager.Singleton.AddCompositor(Viewport, "Bloom");
            CompositorManager.Singleton.SetCompositorEnabled(Viewport, "Bloom", true);

            this.SceneManager.SetWorldGeometry("paginglandscape2.cfg");
            SceneManager.ShadowTechnique = ShadowTechnique.SHADOWTYPE_STENCIL_MODULATIVE;
            SceneManager.SetSkyBox(true, "Examples/MorningSkyBox", 5000, false);

            // The path is relative, so it depends on the working directory.
            mTileIndex = new TileIndex("../../media/MC_data/tiles/TileIndex.dat");
            
            CreateGrid();


            // CursorMaterial must exist before UpdateCursor applies it to the cursor entity.
            Mogre.MaterialPtr a = Mogre.MaterialManager.Singleton.Create("CursorMaterial", "editor");
            a.GetTechnique((ushort)0).SetLightingEnabled(true);
            a.GetTechnique((ushort)0).GetPass(0).SetDiffuse(0f, 1f, 0f, 1f);
            a.GetTechnique((ushort)0).GetPass(0).SetAmbient(0f, 0f, 1f);
            a.GetTechnique((ushort)0).GetPass(0).SetSelfIllumination(.5f, 0f, 0f);

            UpdateCursor(mTileIndex.GetTile(0));
            mCursor.SetVisible(true);

            // Black ambient light leaves the point light and the materials' self-illumination as
            // the only light.
            this.SceneManager.AmbientLight = new Mogre.ColourValue(0f, 0f, 0f);
            Mogre.Light ilight2 = this.SceneManager.CreateLight("sun");
            ilight2.Type = Mogre.Light.LightTypes.LT_POINT;
            ilight2.SetPosition(1000f, 1000f, 0f);
            ilight2.SetDiffuseColour(.8f, .6f, .6f);
            ilight2.SetSpecularColour(.2f, 0f, 0f);

            this.RenderWindow.DebugText = "Left Click - Create/Drag Tile | Right Click - Rotate Tile/Camera\n";
            this.RenderWindow.DebugText += "F1 - Save | ESC - Deselect/Quit | [ - Prev. Tile | ] - Next Tile\n";
            this.RenderWindow.DebugText += "Arrows - Move | PgUp/PgDown - Zoom | ScrollWheel - Raise/Lower Edit Grid";

            // Raises the debug text 50 units to make room for the three help lines, and hides the
            // logo panel.
            OverlayElement tElement = OverlayManager.Singleton.GetOverlayElement("Core/DebugText");
            tElement.Top -= 50;
            tElement = OverlayManager.Singleton.GetOverlayElement("Core/LogoPanel");
            tElement.Hide();

            // Saved tiles are loaded last, after the grid, cursor and lights exist.
            LoadWorld();
        }
    }
}
