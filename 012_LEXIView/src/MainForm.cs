/*
 * Hosts a single Ogre scene named "SceneManager" inside dockable windows, loads one mesh at a time
 * into it, frames the camera on that mesh and switches debug overlays (axes, bounding box, bones,
 * wireframe). Setup happens in two stages: the constructor creates the Ogre root, the scene
 * manager and the dock forms, and only when the viewport reports that Ogre is initialised are the
 * axes and center nodes created, the launch file loaded and the per-frame bone update hooked in.
 * Every method finds scene objects by fixed names ("SceneManager", "Main Camera", "LoadedMesh",
 * "LoadedMeshNode"), so only one mesh can exist at a time and a new load must first tear down the
 * old one. Each toolbar button has a mirrored menu item wired to the same handler, and the handler
 * keeps the two in step before acting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using v3 = Mogre.Vector3;

namespace LEXIView
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : Form
	{
		/// <summary>
		/// Builds the Ogre root and all dock windows, but leaves the mesh load for later:
		/// sOpenFileName is only stored here and is loaded once the viewport is ready.
		/// </summary>
		public MainForm(string sOpenFileName)
		{
			//
			// Required for Windows Form Designer support
			//
            InitializeComponent();

            // Relative file names used after this point resolve against the executable's folder,
            // whatever directory the program was started from.
            System.IO.Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
            // Fixes number formatting on this thread to en-US, so, for example, the status bar
            // prints a camera position as 1.5 and not 1,5 on a machine with a comma decimal
            // separator.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);

            m_OgreRoot = new Mogre.Root();
            m_LogViewForm = new LogViewForm();

            // Uses the first renderer Ogre lists. Initialise(false) tells Ogre not to create its
            // own window; the render target comes from the viewport control in RenderForm.
            Mogre.RenderSystemList rendersystems = m_OgreRoot.GetAvailableRenderers();
            m_OgreRoot.RenderSystem = rendersystems[0];
            m_OgreRoot.Initialise(false);

            // Other methods look the scene manager up by this name, so the string must match
            // everywhere. With a black ambient light, the mesh is lit only by explicitly created
            // lights.
            Mogre.SceneManager sceneman = m_OgreRoot.CreateSceneManager(Mogre.SceneType.ST_EXTERIOR_CLOSE, "SceneManager");
            sceneman.AmbientLight = new Mogre.ColourValue(0.0f, 0.0f, 0.0f);

            // Dock Windows
            m_RenderForm = new RenderForm();
            // Each panel receives this form so it can reach back into it, for example to call
            // Render or to subscribe to the mesh load events.
            m_LightsForm = new LightsForm(this);
            m_SettingsForm = new SettingsForm(this);
            m_AnimationForm = new AnimationForm(this);
            m_MeshInfoForm = new MeshInfoForm(this);

            // Must run after all six dock forms exist, because restoring a saved layout maps each
            // persisted entry back to one of these instances.
            RestoreDocks();

            // Set mousevents and ogrerender window
            m_RenderForm.Viewport.OgreRoot = m_OgreRoot;
            // Of these root assignments, OnClosing clears only the viewport, lights and settings
            // ones again.
            m_LightsForm.OgreRoot = m_OgreRoot;
            m_SettingsForm.OgreRoot = m_OgreRoot;
            m_AnimationForm.OgreRoot = m_OgreRoot;
            m_MeshInfoForm.OgreRoot = m_OgreRoot;

            // Define a resource group for the mesh and material
            Mogre.ResourceGroupManager.Singleton.CreateResourceGroup("MeshData");

            // The launch file cannot be loaded yet: LoadMesh needs m_CenterSceneNode, which
            // OnViewportInitialized creates.
            m_sLaunchOpenFileName = sOpenFileName;

            m_RenderForm.Viewport.OgreInitializedEvent += new System.EventHandler(OnViewportInitialized);
            // After every rendered frame, OnFrameEnded copies the camera position into the status
            // bar.
            m_OgreRoot.FrameEnded += new Mogre.FrameListener.FrameEndedHandler(OnFrameEnded);

            // Kept as a field so MainForm_DragDrop can queue a load through BeginInvoke.
            m_DelegateLoadMesh = new DelegateLoadMesh(LoadMesh);
		}

        /// <summary>
        /// Runs once Ogre is ready in the viewport. From then on, "Main Camera" and the scene nodes
        /// used by the other handlers can be relied on.
        /// </summary>
        private void OnViewportInitialized(object sender, System.EventArgs e)
        {
            m_SettingsForm.PopulatePropertyGrid();

            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            // The axes mesh is created once and reused for every loaded mesh. PlaceCamera and the
            // axes toggle only rescale it and change its visibility.
            Mogre.Entity axes = sceneman.CreateEntity("Axes", "axes.mesh");
            m_AxesSceneNode = sceneman.RootSceneNode.CreateChildSceneNode("AxesNode");

            m_AxesSceneNode.AttachObject(axes);
            m_AxesSceneNode.SetPosition(0, 0, 0);
            // Stays hidden until the Show Axes button is checked.
            m_AxesSceneNode.SetVisible(false);

            // An empty node whose position LoadMesh sets to the mesh's bounding box center. The
            // locked camera looks at this node.
            m_CenterSceneNode = sceneman.RootSceneNode.CreateChildSceneNode("CenterNode");

            // An empty string means no file was passed at launch.
            if (m_sLaunchOpenFileName.Length > 0)
            {
                System.Console.WriteLine("Open file: " + m_sLaunchOpenFileName);
                LoadMesh(m_sLaunchOpenFileName, true);
                // Cleared so the launch file is loaded only once.
                m_sLaunchOpenFileName = "";
            }

            // Hooked in only now, so per-frame bone updates begin after the scene exists. Until
            // bones are displayed, the dictionary is empty and the update does nothing.
            m_OgreRoot.FrameStarted += new Mogre.FrameListener.FrameStartedHandler(UpdateDisplaySkeleton);
        }

        /// <summary>
        /// Returning true lets Ogre keep rendering. A false return from a frame listener stops the
        /// render loop.
        /// </summary>
        private bool OnFrameEnded(Mogre.FrameEvent evt)
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.Camera cam = sceneman.GetCamera("Main Camera");
            m_CamPosToolStripStatusLabel.Text = string.Format("Cam Pos: {0}, {1}, {2}", cam.Position.x, cam.Position.y, cam.Position.z);
            return true;
        }

        /// <summary>
        /// Callback for the dock layout loader. A saved entry holds the full type name of its
        /// panel, e.g. "LEXIView.RenderForm", and is matched to the single existing instance of
        /// that form. Any other string returns null.
        /// </summary>
        private WeifenLuo.WinFormsUI.DockContent GetContentFromPersistString(string persistString)
        {
            if (persistString == typeof(RenderForm).ToString())
                return m_RenderForm;
            if (persistString == typeof(LogViewForm).ToString())
                return m_LogViewForm;
            if (persistString == typeof(LightsForm).ToString())
                return m_LightsForm;
            if (persistString == typeof(SettingsForm).ToString())
                return m_SettingsForm;
            if (persistString == typeof(AnimationForm).ToString())
            {
                return m_AnimationForm;
            }
            if (persistString == typeof(MeshInfoForm).ToString())
            {
                return m_MeshInfoForm;
            }
            return null;
        }

        private void OnExit(object sender, EventArgs e)
		{
			// Close raises FormClosing, so leaving through the menu also runs OnClosing and saves
			// the layout.
			Close ();
		}

        /// <summary>
        /// If the app folder has no "Dock.Settings", a default layout is built: the log and the
        /// render view as document tabs, and the four tool panels auto-hidden on the right.
        /// Otherwise the layout written by OnClosing is restored.
        /// </summary>
        private void RestoreDocks()
        {
            m_DeserializedDockContent = new WeifenLuo.WinFormsUI.DeserializeDockContent(GetContentFromPersistString);
            if (!System.IO.File.Exists(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Dock.Settings")))
            {
                m_LogViewForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.Document);
                m_RenderForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.Document);

                m_MeshInfoForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.DockRightAutoHide);
                m_AnimationForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.DockRightAutoHide);
                m_SettingsForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.DockRightAutoHide);
                m_LightsForm.Show(m_DockPanel, WeifenLuo.WinFormsUI.DockState.DockRightAutoHide);
            }
            else
            {
                m_DockPanel.LoadFromXml(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Dock.Settings"), m_DeserializedDockContent);
            }
            // Brings the render view to the front, whatever layout was restored.
            m_RenderForm.Activate();
        }
        
		/// <summary>
		/// Clears the Ogre root from three panels before the form goes away, then saves the current
		/// dock layout to the file RestoreDocks reads at the next start.
		/// </summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
            // Detach the Ogre Root from the renderwindow
            m_RenderForm.Viewport.OgreRoot = null;

            // Detach the Ogre Root from Lights form
            m_LightsForm.OgreRoot = null;

            // Detach the Ogre Root from settings form
            m_SettingsForm.OgreRoot = null;

            // Save the docks
            m_DockPanel.SaveAsXml(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Dock.Settings"));
		}

        /// <summary>
        /// Loads the mesh into the "MeshData" group and checks that every submesh material and
        /// every texture it uses can be found. If one is missing, the user picks its file, that
        /// folder is added to the group, the group is cleared and reinitialised so scripts in the
        /// new folder are parsed, and the method starts over with the new folder as the dialog's
        /// start directory. Each restart asks again for anything still missing, including resources
        /// the user skipped before, and raises PreMeshLoadEvent again. The entity is always named
        /// "LoadedMesh", which is the name the rest of the form uses to find it.
        /// </summary>
        private Mogre.Entity CreateEntity(Mogre.SceneManager ogreSceneMan, string sPathName, string sFileName)
        {
            Mogre.Mesh mesh = Mogre.MeshManager.Singleton.Load(sFileName, "MeshData");
            // Holds only the file name, not the directory.
            m_sMeshName = sFileName;

            if (PreMeshLoadEvent != null)
                PreMeshLoadEvent(this, null);

            foreach (Mogre.SubMesh subMesh in mesh.GetSubMeshIterator())
            {
                // Check if we already loaded needed materials
                if (!Mogre.MaterialManager.Singleton.ResourceExists(subMesh.MaterialName))
                {
                    // Else, show file dialog and locate material
                    System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                    open.Title = "Please locate material file containing: " + subMesh.MaterialName;
                    open.Filter = "Ogre Material files (*.material)|*.material|All files (*.*)|*.*";
                    open.InitialDirectory = sPathName;
                    // Cancelling skips this submesh's material and its textures. The entity is
                    // still created, without that material.
                    if (open.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        continue;
                    }

                    string newPath = System.IO.Path.GetDirectoryName(open.FileName);
                    Mogre.ResourceGroupManager.Singleton.AddResourceLocation(newPath, "FileSystem", "MeshData");
                    Mogre.ResourceGroupManager.Singleton.ClearResourceGroup("MeshData");
                    Mogre.ResourceGroupManager.Singleton.InitialiseResourceGroup("MeshData");

                    // Return new mesh
                    return CreateEntity(ogreSceneMan, newPath, sFileName);
                }
                else
                {
                    // If we already loaded the material, load all textures
                    Mogre.MaterialPtr material = (Mogre.MaterialPtr)Mogre.MaterialManager.Singleton.GetByName(subMesh.MaterialName);

                    foreach (Mogre.Technique technique in material.GetTechniqueIterator())
                    {
                        foreach (Mogre.Pass pass in technique.GetPassIterator())
                        {
                            foreach (Mogre.TextureUnitState texUnitState in pass.GetTextureUnitStateIterator())
                            {
                                string[] names;
                                if (texUnitState.IsCubic)
                                {
                                    // A cubic texture unit lists a base name, which is expanded
                                    // into six face file names, and each face is checked on its
                                    // own.
                                    names = GetCubeNames(texUnitState.TextureName);
                                }
                                else
                                {
                                    names = new string[] { texUnitState.TextureName };
                                }

                                foreach (string name in names)
                                {
                                    if (!Mogre.ResourceGroupManager.Singleton.ResourceExists("MeshData", name))
                                    {
                                        // Show file dialog and locate texture
                                        System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                                        open.Title = "Please locate texture file: " + name;
                                        open.Filter = "All files (*.*)|*.*";
                                        open.InitialDirectory = sPathName;
                                        // Cancelling the texture dialog moves on to the next name
                                        // without a restart.
                                        if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                        {
                                            string newPath = System.IO.Path.GetDirectoryName(open.FileName);
                                            Mogre.ResourceGroupManager.Singleton.AddResourceLocation(newPath, "FileSystem", "MeshData");
                                            Mogre.ResourceGroupManager.Singleton.ClearResourceGroup("MeshData");
                                            Mogre.ResourceGroupManager.Singleton.InitialiseResourceGroup("MeshData");

                                            // return new mesh
                                            return CreateEntity(ogreSceneMan, newPath, sFileName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Finally return new mesh
            Mogre.Entity newEntity = ogreSceneMan.CreateEntity("LoadedMesh", sFileName);
            return newEntity;
        }

        /// <summary>
        /// Builds the six face names of a cube texture in the order right, left, up, down, front,
        /// back. For example, "env/sky.jpg" gives "sky_rt.jpg", "sky_lf.jpg", "sky_up.jpg",
        /// "sky_dn.jpg", "sky_fr.jpg" and "sky_bk.jpg". The directory part is dropped, and a name
        /// with no extension gives "sky_rt" and so on.
        /// </summary>
        public string[] GetCubeNames(string sFileName)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(sFileName);
            string extension = System.IO.Path.GetExtension(sFileName);

            string[] names = new string[6];
            names[0] = name + "_rt" + extension;
            names[1] = name + "_lf" + extension;
            names[2] = name + "_up" + extension;
            names[3] = name + "_dn" + extension;
            names[4] = name + "_fr" + extension;
            names[5] = name + "_bk" + extension;
            return names;
        }

        /// <summary>
        /// Has the same signature as LoadMesh, so BeginInvoke can queue a load with its two
        /// arguments.
        /// </summary>
        private delegate void DelegateLoadMesh(string s, bool b);

        private DelegateLoadMesh m_DelegateLoadMesh;

        /// <summary>
        /// Replaces the current mesh with the one in sMeshFileName and updates the controls to
        /// match. If bPositionCamera is false, as on reload, the camera stays where it is.
        /// </summary>
        private void LoadMesh(string sMeshFileName, bool bPositionCamera)
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");

            // Remove previous loaded mesh
            if (m_LoadedMeshSceneNode != null)
            {
                // Raised before teardown, while the old entity still exists, so listeners can drop
                // anything they hold from it.
                if (MeshUnLoadEvent != null)
                    MeshUnLoadEvent(this, null);

                // Bone visualizers hang on the old entity's bones, so they go first. Only then are
                // the node and the entity destroyed.
                HideSkeleton();
                sceneman.RootSceneNode.RemoveAndDestroyChild("LoadedMeshNode");
                sceneman.DestroyEntity("LoadedMesh");
                m_LoadedMeshSceneNode = null;
            }

            // Get mesh directory
            string sDirectory = System.IO.Path.GetDirectoryName(sMeshFileName);
            string sFilename = System.IO.Path.GetFileName(sMeshFileName);

            // Update resource path and make sure its the only one in there
            Mogre.ResourceGroupManager.Singleton.DestroyResourceGroup("MeshData");

            // Add new resource path
            Mogre.ResourceGroupManager.Singleton.AddResourceLocation(sDirectory, "FileSystem", "MeshData");
            // Destroying the group also drops folders added by earlier material or texture
            // prompts, so each load starts with only the mesh's own folder. Initialising the group
            // parses the scripts in it before CreateEntity looks up materials.
            Mogre.ResourceGroupManager.Singleton.InitialiseResourceGroup("MeshData");

            Mogre.Entity newEntity = null;
            // Any load error is only shown to the user. newEntity then stays null and the else
            // branch disables the mesh-only controls. The old mesh is already gone by then, so the
            // scene is left empty.
            try
            {
                newEntity = CreateEntity(sceneman, sDirectory, sFilename);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error Loading Mesh: " + ex.Message);
            }
            if (newEntity != null)
            {
                // Render new mesh
                m_LoadedMeshSceneNode = sceneman.RootSceneNode.CreateChildSceneNode("LoadedMeshNode");
                m_LoadedMeshSceneNode.AttachObject(newEntity);
                m_sMeshFileName = sMeshFileName;

                m_ReloadMeshToolStripMenuItem.Enabled = true;
                m_LockButton.Enabled = m_LockedViewMenu.Enabled = true;
                // Setting Checked to true raises LockButton_OnCheckedChanged when the value
                // changes, which points the camera's auto look-at at the center node.
                m_LockButton.Checked = true;
                m_BoundingButton.Enabled = m_BoundingMenu.Enabled = true;
                // Carries the bounding box toggle over from the previous mesh.
                m_LoadedMeshSceneNode.ShowBoundingBox = m_BoundingButton.Checked;
                m_BonesButton.Enabled = m_BonesMenu.Enabled = newEntity.HasSkeleton;
                // Bone display is reset for every new mesh. If it was on, unchecking raises the
                // bones handler, which hides the already empty visualizer lists.
                m_BonesButton.Checked = m_BonesMenu.Checked = false;
                m_BoneAxesMenu.Enabled = newEntity.HasSkeleton;
                // If this was checked, unchecking raises BoneAxesButton_OnCheckedChanged, which
                // turns off the new entity's skeleton display.
                m_BoneAxesMenu.Checked = false;
                // Set the center scenenode at the center of entity specific world coordinates.
                m_CenterSceneNode.Position = newEntity.BoundingBox.Center;

                // Raised only after the node, the controls and the center node are updated, so
                // listeners see the new mesh fully set up.
                if (MeshLoadedEvent != null)
                    MeshLoadedEvent(this, null);

                if (bPositionCamera)
                {
                    PlaceCamera();
                }

                Render();
            }
            else
            {
                m_ReloadMeshToolStripMenuItem.Enabled = false;
                m_LockButton.Enabled = m_LockedViewMenu.Enabled = false;
                m_BonesButton.Enabled = m_BonesMenu.Enabled = false;
                m_BoneAxesMenu.Enabled = false;
                m_BoundingButton.Enabled = m_BoundingMenu.Enabled = false;
            }
        }

        /// <summary>
        /// Moves the camera back along z far enough for the mesh's bounding box to fill the view,
        /// then sets m_WorldScaleFactor from that distance. Without a loaded mesh, the viewport's
        /// own default placement is used.
        /// </summary>
        private void PlaceCamera()
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");

            if (!sceneman.HasEntity("LoadedMesh"))
            {
                // Position camera in center of axis and then move back to see mesh
                m_RenderForm.Viewport.PositionCamera();
                return;
            }

            Mogre.Entity r = sceneman.GetEntity("LoadedMesh");
            Mogre.Camera cam = sceneman.GetCamera("Main Camera");

            Mogre.Vector3[] vecs = r.BoundingBox.GetAllCorners();

            /// Check the depth direction of the bounding box. If corner 0 has a higher z value than
            /// corner 4 we are looking at the back of the mesh
            bool bEntityDepthTurnedAround = vecs[0].z > vecs[4].z;

            // The width of the bounding box is the difference between the x's of corner 0 and 3.
            float fBoxWidth = vecs[3].x - vecs[0].x;
            // The height is the difference between the y's of corner 0 and 1.
            float fBoxHeight = vecs[1].y - vecs[0].y;

            // Get the field of view of the camera.
            Mogre.Degree degFOVAngle = cam.FOVy * cam.AspectRatio;
            // Convert it to radians.
            float fFOVAngle = degFOVAngle.ValueRadians;
            // And get the vertical field of view.
            float fFOVAngleHeight = cam.FOVy.ValueRadians;

            // Distance needed to fit the width of the bounding box.
            float fCalculatedDistanceByFOV = (Mogre.Math.Sin(Mogre.Math.PI / 2 - fFOVAngle / 2) * (fBoxWidth / 2) / Mogre.Math.Sin(fFOVAngle / 2));
            /// And do it vertically too.
            float fCalculatedDistanceByFOVVert = (Mogre.Math.Sin(Mogre.Math.PI / 2 - fFOVAngleHeight / 2) * (fBoxHeight / 2) / Mogre.Math.Sin(fFOVAngleHeight / 2));

            // Update the distances if we are looking at the back of the mesh.

            // Back off from the calculated distance by the z of the box corner facing the camera,
            // so the mesh just fits inside the viewport.

            if (fCalculatedDistanceByFOV > fCalculatedDistanceByFOVVert)
            {
                // The distance so far is measured from the box face. Adding the z of the face
                // toward the camera turns it into an absolute z. For example, a width of 10 with
                // FOVy 45° and aspect 4/3 gives a horizontal angle of 60° and a distance of 5/tan
                // 30° ≈ 8.66. With a near face at z = 3, the camera goes to z ≈ 11.66 and the
                // scale factor becomes ≈ 0.1166.
                fCalculatedDistanceByFOV += vecs[bEntityDepthTurnedAround ? 0 : 4].z;

                // Place the camera back the calculated distance from the center of the entity.
                cam.Position = new Mogre.Vector3(r.BoundingBox.Center.x, r.BoundingBox.Center.y, fCalculatedDistanceByFOV);

                // One hundredth of the camera distance is used as the size unit for the axes, the
                // bone visualizers and the viewport's move speed, so these keep the same apparent
                // size for small and large meshes.
                m_WorldScaleFactor = fCalculatedDistanceByFOV / 100;
            }
            else
            {
                // The height needs more room than the width, so the vertical distance wins.
                // Choosing the larger of the two keeps both dimensions in view.
                fCalculatedDistanceByFOVVert += vecs[bEntityDepthTurnedAround ? 0 : 4].z;
                cam.Position = new Mogre.Vector3(r.BoundingBox.Center.x, r.BoundingBox.Center.y, fCalculatedDistanceByFOVVert);

                m_WorldScaleFactor = fCalculatedDistanceByFOVVert / 100;
            }

            // The camera is now back the distance needed to fit the mesh, but it's looking back into the
            // center of the z axis. So we just ask it to look at the center of the bounding box.
            cam.LookAt(r.BoundingBox.Center);

            // Scale multiplies the node's current scale, so it is reset first. Without the reset,
            // two calls with 0.5 would leave the axes at 0.25.
            m_AxesSceneNode.ResetToInitialState();
            m_AxesSceneNode.SetVisible(m_AxesButton.Checked);
            m_AxesSceneNode.Scale(m_WorldScaleFactor, m_WorldScaleFactor, m_WorldScaleFactor);
            m_RenderForm.Viewport.MoveScaleFactor = m_WorldScaleFactor;

            Render();
        }

        /// <summary>
        /// For every parent–child bone pair, attaches a "bone.mesh" entity named
        /// "&lt;bone&gt;_to_&lt;child&gt;" to the parent bone. Its local Y axis is turned toward
        /// the child's offset and stretched by that offset's length, and its other two axes are
        /// scaled by m_WorldScaleFactor. Bones with no children get no visualizer.
        /// </summary>
        private void DisplaySkeleton()
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.Entity r = sceneman.GetEntity("LoadedMesh");
            
            Mogre.Skeleton.BoneIterator bit = r.Skeleton.GetBoneIterator();
            foreach (Mogre.Bone b in bit)
            {
                // The child names are copied before any attaching starts, so the inner loop works
                // on a fixed set of names while AttachObjectToBone changes the scene graph under
                // the bone.
                System.Collections.Generic.List<string> childNames = new System.Collections.Generic.List<string>();
                Mogre.Node.ChildNodeIterator cit = b.GetChildIterator();
                foreach (Mogre.Node c in cit)
                {
                    childNames.Add(c.Name);
                }
                foreach (string childName in childNames)
                {
                    Mogre.Node child = b.GetChild(childName);
                    Mogre.Entity boneVisualizer = sceneman.CreateEntity(b.Name + "_to_" + child.Name, "bone.mesh");
                    Mogre.TagPoint tp = r.AttachObjectToBone(b.Name, boneVisualizer);
                    Mogre.Vector3 vec = tp.Orientation * v3.UNIT_Y;
                    tp.Orientation = vec.GetRotationTo(child.Position);
                    tp.Scale(m_WorldScaleFactor, child.Position.Length, m_WorldScaleFactor);
                    // Each tag point is remembered together with the child it aims at, so
                    // UpdateDisplaySkeleton can re-aim it every frame. The entity name is kept so
                    // HideSkeleton can detach and destroy it.
                    m_BoneVisualizers.Add(tp, child);
                    m_BoneVisualizerEntities.Add(boneVisualizer.Name);
                }
            }
        }

        /// <summary>
        /// Must run while the "LoadedMesh" entity still exists, since the tag points hang on its
        /// bones. Each visualizer is detached from its bone, which also frees its tag point, and
        /// then destroyed.
        /// </summary>
        private void HideSkeleton()
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");

            // The dictionary is cleared before detaching, so the per-frame update no longer
            // touches these tag points.
            m_BoneVisualizers.Clear();

            foreach (string entityName in m_BoneVisualizerEntities)
            {
                sceneman.GetEntity("LoadedMesh").DetachObjectFromBone(sceneman.GetEntity(entityName));
                sceneman.DestroyEntity(entityName);
            }
            m_BoneVisualizerEntities.Clear();
        }

        /// <summary>
        /// Runs every frame. Animation moves the child bones, so each visualizer is reset and then
        /// re-aimed and re-stretched. The reset keeps Scale from compounding from one frame to the
        /// next.
        /// </summary>
        private bool UpdateDisplaySkeleton(Mogre.FrameEvent evt)
        {
            foreach (Mogre.TagPoint tp in m_BoneVisualizers.Keys)
            {
                tp.ResetToInitialState();
                Mogre.Vector3 vec = tp.Orientation * v3.UNIT_Y;
                Mogre.Node child = m_BoneVisualizers[tp];
                tp.Orientation = vec.GetRotationTo(child.Position);
                tp.Scale(m_WorldScaleFactor, child.Position.Length, m_WorldScaleFactor);
            }
            return true;
        }

        private void DisplayBounding()
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.Entity r = sceneman.GetEntity("LoadedMesh");
            Mogre.WireBoundingBox bounder = new Mogre.WireBoundingBox();
            bounder.BoundingBox = r.BoundingBox;
        }

        private void ResetCamera_OnClick(object sender, EventArgs e)
        {
            PlaceCamera();
        }

        /// <summary>
        /// Sets the mesh node back to the identity orientation, undoing any rotation on it, and
        /// redraws.
        /// </summary>
        private void ResetMesh_OnClick(object sender, EventArgs e)
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.SceneNode r = sceneman.GetSceneNode("LoadedMeshNode");
            r.Orientation = Mogre.Quaternion.IDENTITY;
            Render();
        }

        private void OnReloadMesh(object sender, EventArgs e)
        {
            // The timer state is saved here and set back after the reload, with the Auto Update
            // Viewport check kept in step with it.
            bool updateVP = m_AnimationForm.RenderTimer.Enabled;
            LoadMesh(m_sMeshFileName, false);
            m_AnimationForm.RenderTimer.Enabled = updateVP;
            m_AutoUpdateViewportToolStripMenuItem.Checked = updateVP;
        }

        private void OnLoadMesh(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.Filter = "Ogre Mesh files (*.mesh)|*.mesh|All files (*.*)|*.*";
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LoadMesh(open.FileName, true);
            }
        }

        /// <summary>
        /// The same pattern is used by every mirrored toggle below. A change on the menu item only
        /// copies its state to the button, which raises this handler again with the button as
        /// sender, and the work is done in that second call. A change on the button first updates
        /// the menu, whose own event then copies an equal value back; setting Checked to its
        /// current value raises no event, so the exchange stops there.
        /// </summary>
        private void LockButton_OnCheckedChanged(object sender, EventArgs e)
        {
            if (System.Object.Equals(sender, m_LockedViewMenu))
            {
                m_LockButton.Checked = m_LockedViewMenu.Checked;
                return;
            }
            
            if (m_LockedViewMenu.Checked != m_LockButton.Checked)
            {
                m_LockedViewMenu.Checked = m_LockButton.Checked;
            }
            if (m_LockButton.Checked)
            {
                // The viewport keeps the camera turned toward the mesh's bounding box center.
                m_RenderForm.Viewport.AutoLookAt = m_CenterSceneNode;
            }
            else
            {
                m_RenderForm.Viewport.AutoLookAt = null;
            }
        }

        /// <summary>
        /// The polygon mode is set on the camera, so the axes and bone visualizers are drawn in
        /// wireframe as well.
        /// </summary>
        private void WireFrameButton_OnCheckedChanged(object sender, EventArgs e)
        {
            if (System.Object.Equals(sender, m_WireframeMenu))
            {
                m_WireframeToolStripButton.Checked = m_WireframeMenu.Checked;
                return;
            }

            if (m_WireframeMenu.Checked != m_WireframeToolStripButton.Checked)
            {
                m_WireframeMenu.Checked = m_WireframeToolStripButton.Checked;
            }
            
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.Camera cam = sceneman.GetCamera("Main Camera");
            if (m_WireframeMenu.Checked)
            {
                cam.PolygonMode = Mogre.PolygonMode.PM_WIREFRAME;
            }
            else
            {
                cam.PolygonMode = Mogre.PolygonMode.PM_SOLID;
            }

            Render();
        }

        private void AxesButton_OnCheckedChanged(object sender, EventArgs e)
        {
            if (System.Object.Equals(sender, m_AxesMenu))
            {
                m_AxesButton.Checked = m_AxesMenu.Checked;
                return;
            }

            if (m_AxesMenu.Checked != m_AxesButton.Checked)
            {
                m_AxesMenu.Checked = m_AxesButton.Checked;
            }
            // Resets before scaling, for the same reason as in PlaceCamera: Scale multiplies and
            // would otherwise compound.
            m_AxesSceneNode.ResetToInitialState();
            m_AxesSceneNode.SetVisible(m_AxesButton.Checked);
            m_AxesSceneNode.Scale(m_WorldScaleFactor, m_WorldScaleFactor, m_WorldScaleFactor);

            Render();
        }

        private void BonesButton_OnCheckedChanged(object sender, EventArgs e)
        {
            if (System.Object.Equals(sender, m_BonesMenu))
            {
                m_BonesButton.Checked = m_BonesMenu.Checked;
                return;
            }

            if (m_BonesMenu.Checked != m_BonesButton.Checked)
            {
                m_BonesMenu.Checked = m_BonesButton.Checked;
            }

            if (m_BonesButton.Checked)
            {
                DisplaySkeleton();
            }
            else
            {
                HideSkeleton();
            }

            Render();
        }

        /// <summary>
        /// This menu item has no toolbar twin. It switches Ogre's built-in skeleton display on the
        /// loaded entity and does not redraw; the change shows on the next render.
        /// </summary>
        private void BoneAxesButton_OnCheckedChanged(object sender, EventArgs e)
        {
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.Entity r = sceneman.GetEntity("LoadedMesh");
            r.DisplaySkeleton = m_BoneAxesMenu.Checked;
        }

        private void BoundingButton_OnCheckedChanged(object sender, EventArgs e)
        {
            if (System.Object.Equals(sender, m_BoundingMenu))
            {
                m_BoundingButton.Checked = m_BoundingMenu.Checked;
                return;
            }

            if (m_BoundingMenu.Checked != m_BoundingButton.Checked)
            {
                m_BoundingMenu.Checked = m_BoundingButton.Checked;
            }
            Mogre.SceneManager sceneman = m_OgreRoot.GetSceneManager("SceneManager");
            Mogre.SceneNode node = sceneman.GetSceneNode("LoadedMeshNode");
            // Applies only to the current mesh node. LoadMesh copies the button state onto each
            // new node.
            node.ShowBoundingBox = m_BoundingButton.Checked;

            Render();
        }

        /// <summary>
        /// The same show/hide pattern is used for all five Window menu items. Only the sender's
        /// Checked state matters; hiding keeps the panel instance for later.
        /// </summary>
        private void ViewLightsMenuItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)sender).Checked)
            {
                m_LightsForm.Show();
            }
            else
            {
                m_LightsForm.Hide();
            }
        }

        private void LogMenuItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)sender).Checked)
            {
                m_LogViewForm.Show();
            }
            else
            {
                m_LogViewForm.Hide();
            }
        }

        private void SettingsMenuItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)sender).Checked)
            {
                m_SettingsForm.Show();
            }
            else
            {
                m_SettingsForm.Hide();
            }
        }

        private void AnimationMenuItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)sender).Checked)
            {
                m_AnimationForm.Show();
            }
            else
            {
                m_AnimationForm.Hide();
            }
        }

        private void MeshInfoItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)sender).Checked)
            {
                m_MeshInfoForm.Show();
            }
            else
            {
                m_MeshInfoForm.Hide();
            }
        }

        public void Render()
        {
            m_RenderForm.Viewport.Render(false);
        }

        public Mogre.ColourValue OgreBackColor
        {
            get { return m_RenderForm.Viewport.OgreBackColor; }
            set
            {
                m_RenderForm.Viewport.OgreBackColor = value;
            }
        }

        /// <summary>
        /// Scales each 0–255 byte into 0–1. For example, (A 255, R 255, G 128, B 0) gives (1,
        /// 0.502, 0, 1).
        /// </summary>
        public Mogre.ColourValue ColorToOgreColor(Color inCol)
        {
            return new Mogre.ColourValue(inCol.R / 255.0f, inCol.G / 255.0f, inCol.B / 255.0f, inCol.A / 255.0f);
        }

        public Color OgreColorToColor(Mogre.ColourValue inCol)
        {
            // The cast truncates, so 0.999 × 255 becomes 254, not 255. A channel above 1 would
            // produce a value over 255, which Color.FromArgb rejects with an exception.
            return Color.FromArgb((int)(inCol.a * 255), (int)(inCol.r * 255), (int)(inCol.g * 255), (int)(inCol.b * 255));
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox ab = new AboutBox();
            ab.ShowDialog();
        }

        

        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first dropped file is loaded; any others are ignored.
                Array a = (Array)e.Data.GetData(DataFormats.FileDrop);
                if (a != null)
                {
                    string s = a.GetValue(0).ToString();
                    DelegateLoadMesh d = m_DelegateLoadMesh;
                    object[] oo = new object[2] { s, true };
                    // The load is queued instead of run here, so the drop operation completes
                    // before the load and any file dialogs it opens.
                    this.BeginInvoke(d, oo);
                    Activate();
                }
            }
            catch (Exception ex)
            {
                // Drop errors go to the Ogre log only; no message box is shown.
                Mogre.LogManager.Singleton.LogMessage("Error in DragDrop function: " + ex.Message);
            }
        }

        private void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted. The form's AllowDrop is already set.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                // Close goes through FormClosing, so the dock layout is saved on this path too.
                Close();
            }
        }

        private void OnAutoUpdateClicked(object sender, EventArgs e)
        {
            if (m_AnimationForm.RenderTimer.Enabled)
            {
                m_AnimationForm.RenderTimer.Enabled = false;
            }
            else
            {
                m_AnimationForm.RenderTimer.Enabled = true;
            }

            // This menu item does not check itself on click, so its check mark is set from the
            // timer state here.
            m_AutoUpdateViewportToolStripMenuItem.Checked = m_AnimationForm.RenderTimer.Enabled;
        }
	}
}
