/*
 * Embeds an Ogre render window in a WinForms form, sets up a Newton physics world with a floor
 * hull and a small tetrahedron hull, and moves the tetrahedron along a clock-driven path every
 * frame. The tetrahedron body is placed directly each frame rather than simulated, and contacts
 * are read after a collision-only update and written to the text box. Calls must run in order:
 * constructor, Init_Mogre, Init_Newton (the debugger needs sceneMgr), Add_Floor, Add_Tetrahedron,
 * then Go. The frame handler uses tetraNode and tetraBody, so both must exist before Go renders
 * its first frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mogre;
using MogreNewt;

namespace CollisionDetection_Newt2
{
    public class OgreForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox detectionCBox;
        private System.Windows.Forms.TextBox outBox;
        private System.Windows.Forms.CheckBox debugLinesCBox;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Go keeps rendering while this is non-null, so OgreForm_Disposed setting it to null ends
        /// the loop.
        /// </summary>
        public Root mRoot;
        public RenderWindow mWindow;
        private MogreNewt.World m_World;
        private SceneManager sceneMgr;
        private SceneNode tetraNode;
        /// <summary>
        /// Scene_FrameStarted overwrites x every frame and keeps z at 0, so only y (10) of this
        /// value affects the path.
        /// </summary>
        private Vector3 startPosition;
        private MogreNewt.MaterialID floorMID;
        private MogreNewt.MaterialID tetraMID;
        private MogreNewt.MaterialPair pair;
        private MogreNewt.Body tetraBody;
       

        /// <summary>
        /// Releases only the designer container; Ogre and Newton teardown runs in
        /// OgreForm_Disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.detectionCBox = new System.Windows.Forms.CheckBox();
            this.outBox = new System.Windows.Forms.TextBox();
            this.debugLinesCBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // detectionCBox
            // 
            this.detectionCBox.AutoSize = true;
            this.detectionCBox.BackColor = System.Drawing.Color.Black;
            this.detectionCBox.Checked = true;
            this.detectionCBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.detectionCBox.ForeColor = System.Drawing.Color.White;
            this.detectionCBox.Location = new System.Drawing.Point(13, 13);
            this.detectionCBox.Name = "detectionCBox";
            this.detectionCBox.Size = new System.Drawing.Size(110, 17);
            this.detectionCBox.TabIndex = 0;
            this.detectionCBox.Text = "collision detection";
            this.detectionCBox.UseVisualStyleBackColor = false;
            // 
            // outBox
            // 
            this.outBox.Location = new System.Drawing.Point(129, 11);
            this.outBox.Name = "outBox";
            this.outBox.Size = new System.Drawing.Size(305, 20);
            this.outBox.TabIndex = 1;
            this.outBox.Text = "detection info";
            // 
            // debugLinesCBox
            // 
            this.debugLinesCBox.AutoSize = true;
            this.debugLinesCBox.BackColor = System.Drawing.Color.Black;
            this.debugLinesCBox.ForeColor = System.Drawing.Color.White;
            this.debugLinesCBox.Location = new System.Drawing.Point(13, 36);
            this.debugLinesCBox.Name = "debugLinesCBox";
            this.debugLinesCBox.Size = new System.Drawing.Size(109, 17);
            this.debugLinesCBox.TabIndex = 2;
            this.debugLinesCBox.Text = "show debugLines";
            this.debugLinesCBox.UseVisualStyleBackColor = false;
            // 
            // OgreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(446, 273);
            this.Controls.Add(this.debugLinesCBox);
            this.Controls.Add(this.outBox);
            this.Controls.Add(this.detectionCBox);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "OgreForm";
            this.Text = "OgreForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public OgreForm()
        {
            InitializeComponent();

            // Overrides the designer's 446x273 client size to match the 800x600 render window.
            Size = new System.Drawing.Size(800, 600);

            this.Disposed += new System.EventHandler(OgreForm_Disposed);
            this.Resize += new System.EventHandler(OgreForm_Resize);
        }

        /// <summary>
        /// Lets Ogre resize its render target to the form; mWindow is null until Init_Mogre has
        /// run.
        /// </summary>
        private void OgreForm_Resize(object sender, EventArgs e)
        {
            mWindow.WindowMovedOrResized();
        }

        /// <summary>
        /// Closing a form opened with Show disposes it, so this runs on close and stops Go's loop
        /// on its next check.
        /// </summary>
        private void OgreForm_Disposed(object sender, EventArgs e)
        {
            MogreNewt.Debugger.Instance.DeInit();
            MogreNewt.Debugger.Instance.Dispose();
            mRoot.Dispose();
            mRoot = null;
        }

        /// <summary>
        /// RenderOneFrame returns true while every frame listener does, and Scene_FrameStarted
        /// always does, so the loop ends only when mRoot becomes null.
        /// </summary>
        public void Go()
        {
            this.Show();
            while (mRoot != null && mRoot.RenderOneFrame())
            {
                // Pumps window messages between frames so the checkboxes, text box and close
                // button respond.
                Application.DoEvents();
            }
        }

        public void Init_Mogre()
        {
            mRoot = new Root();

            ConfigFile cf = new ConfigFile();
            // Keys and values may be split by tab, colon or equals sign, and whitespace is
            // trimmed.
            cf.Load("resources.cfg", "\t:=", true);

            ConfigFile.SectionIterator seci = cf.GetSectionIterator();
            while (seci.MoveNext())
            {
                string secName = seci.CurrentKey, typeName, archName;
                ConfigFile.SettingsMultiMap settings = seci.Current;

                foreach (KeyValuePair<string, string> pair in settings)
                {
                    typeName = pair.Key;
                    archName = pair.Value;
                    // Each setting's key is the archive type and its value the location; the
                    // section name is the resource group.
                    ResourceGroupManager.Singleton.AddResourceLocation(archName, typeName, secName);
                }
            }

            RenderSystem rs = mRoot.GetRenderSystemByName("Direct3D9 Rendering Subsystem");
            mRoot.RenderSystem = rs;
            rs.SetConfigOption("Full Screen", "No");
            rs.SetConfigOption("Video Mode", "800 x 600 @ 32-bit colour");

            // False skips the automatic window because the render window is created next on this
            // form's handle.
            mRoot.Initialise(false, "Main Ogre Window");

            NameValuePairList misc = new NameValuePairList();
            // Passing the form's handle makes Ogre draw into the form instead of opening its own
            // window.
            misc["externalWindowHandle"] = this.Handle.ToString();
            mWindow = mRoot.CreateRenderWindow("Main RenderWindow", 800, 600, false, misc);

            // Set before the resource groups are initialised so textures created afterwards get
            // five mipmaps.
            TextureManager.Singleton.DefaultNumMipmaps = 5;
            ResourceGroupManager.Singleton.InitialiseAllResourceGroups();

            sceneMgr = mRoot.CreateSceneManager(SceneType.ST_GENERIC);

            Camera cam = sceneMgr.CreateCamera("Camera");
            // From (0,50,-100) looking at the origin the camera sees the tetrahedron's path across
            // the floor.
            cam.Position = new Vector3(0, 50, -100);
            cam.NearClipDistance = 10;
            cam.LookAt(Vector3.ZERO); 
            cam.AutoAspectRatio = true;
            
            mWindow.AddViewport(cam); 

            Light light = sceneMgr.CreateLight("Light1");
            light.Type = Light.LightTypes.LT_POINT;
            light.SetPosition(0, 100, 100);

            // Runs once per RenderOneFrame call in Go.
            mRoot.FrameStarted +=new FrameListener.FrameStartedHandler(Scene_FrameStarted);
        }

        public void Init_Newton()
        {
            m_World = new MogreNewt.World();
            // The tetrahedron's path stays inside these ±100 bounds: x from -50 up to 50, y from
            // -5 to 25.
            m_World.SetWorldSize(
                new Mogre.Vector3(-100, -100, -100),
                new Mogre.Vector3(100, 100, 100)
            );
            
            MogreNewt.Debugger.Instance.Init(sceneMgr);

            floorMID = new MaterialID(m_World);
            tetraMID = new MaterialID(m_World);
            // Kept in a field alongside the two material IDs it joins.
            pair = new MaterialPair(m_World, floorMID, tetraMID);
        }

        public void Add_Floor()
        {
            Entity ent = sceneMgr.CreateEntity("Floor", "simple_terrain.mesh");
            SceneNode floorNode = sceneMgr.RootSceneNode.CreateChildSceneNode("Floor");
            floorNode.AttachObject(ent);
            ent.SetMaterialName("Simple/BeachStones");
            floorNode.SetPosition(0, 0, 0);

            float tolerance = 0.1f;
            // A convex hull wraps the floor mesh, so any dips in the terrain are filled in for
            // collision purposes.
            MogreNewt.CollisionPrimitives.ConvexHull cp = new MogreNewt.CollisionPrimitives.ConvexHull(m_World, floorNode, tolerance);
            MogreNewt.Body FB = new MogreNewt.Body(m_World, cp);
            FB.SetMassMatrix(1.0f, MogreNewt.MomentOfInertia.CalcBoxSolid(1.0f,
                Mogre.Vector3.UNIT_SCALE));
            FB.SetPositionOrientation(floorNode.WorldPosition, floorNode.WorldOrientation);
            FB.MaterialGroupID = floorMID;
            // The node name "Floor" is what CheckForCollision prints for this body.
            FB.UserData = floorNode.Name;
        }

        /// <summary>
        /// Builds one shape twice from the same four points: a ManualObject for display and a
        /// convex hull body for collision.
        /// </summary>
        public void Add_Tetrahedron()
        {
            string name = "Tetra";
            Vector3 position = Vector3.ZERO;
            float size = 5.0f;

            ManualObject myManualObject = new ManualObject(name);
            myManualObject.CastShadows = false;

            Vector3[] pt = new Vector3[4];
            // For size 5: radius_out 1, heightTetra 3.1, radius_in 1.445, h 2.885, half 2.5, so
            // the base lies at y = -1 and the apex at y = 3.1.
            float radius_out = size * 0.2f;
            float heightTetra = size * 0.62f;
            float radius_in = size * 0.289f;
            float h = size * 0.577f;
            float half = 1.0f / 2.0f * size;

            pt[0] = new Vector3(-half, -radius_out, radius_in);

            pt[1] = new Vector3(half, -radius_out, radius_in);
            pt[2] = new Vector3(0.0f, -radius_out, -h);

            pt[3] = new Vector3(0.0f, heightTetra, 0.0f);

            // With position at ZERO the points stay local to the node; tetraNode supplies the
            // placement.
            for( int i = 0; i < 4; ++i ) pt[i] += position;

            //////////manual material/////
            string matName = name;
            // Blue with diffuse alpha 0.5; disposing the pointer afterwards is fine because Begin
            // refers to the material by name.
            MaterialPtr mat = (MaterialPtr)MaterialManager.Singleton.Create(matName, "debugger");
            mat.ReceiveShadows = false;
            mat.GetTechnique(0).SetLightingEnabled(true);
            mat.GetTechnique(0).GetPass(0).SetDiffuse(0,0,1,0.5f); 
            mat.GetTechnique(0).GetPass(0).SetAmbient(0,0,1); 
            mat.GetTechnique(0).GetPass(0).SetSelfIllumination(0,0,1); 
            mat.Dispose();

            // Each face is its own three-vertex section, ordered counter-clockwise when seen from
            // outside; the base triangle pt2, pt1, pt0 has its normal pointing down (-y).
            myManualObject.Begin(matName, RenderOperation.OperationTypes.OT_TRIANGLE_LIST);

            myManualObject.Position(pt[2]);
            myManualObject.Position(pt[1]);
            myManualObject.Position(pt[0]);
            myManualObject.Triangle(0,1,2);
            myManualObject.End();

            myManualObject.Begin(matName, RenderOperation.OperationTypes.OT_TRIANGLE_LIST);
            myManualObject.Position(pt[1]);
            myManualObject.Position(pt[2]);
            myManualObject.Position(pt[3]);
            myManualObject.Triangle(0,1,2);
            myManualObject.End();

            myManualObject.Begin(matName, RenderOperation.OperationTypes.OT_TRIANGLE_LIST);
            myManualObject.Position(pt[3]);
            myManualObject.Position(pt[2]);
            myManualObject.Position(pt[0]);
            myManualObject.Triangle(0,1,2);
            myManualObject.End();

            myManualObject.Begin(matName, RenderOperation.OperationTypes.OT_TRIANGLE_LIST);
            myManualObject.Position(pt[0]);
            myManualObject.Position(pt[1]);
            myManualObject.Position(pt[3]);
            myManualObject.Triangle(0,1,2);
            myManualObject.End();

            tetraNode = sceneMgr.RootSceneNode.CreateChildSceneNode(name);
            tetraNode.AttachObject(myManualObject);
            
            startPosition = new Vector3(-40, 10, 0);
            // The later frame handler replaces this x and keeps y = 10 as the centre of the
            // vertical swing.
            tetraNode.Position = startPosition;

            //add in Newton
            Vector3[] tetraSpecs = pt;
            // A zero angle about Y gives the identity rotation for both the hull and the body.
            Quaternion localRot = new Quaternion(new Radian(0f), Vector3.UNIT_Y);
            float tolerance = 0.1f;
            // Built from the same points as the mesh, so the collision shape matches what is
            // drawn.
            MogreNewt.Collision tetra = new MogreNewt.CollisionPrimitives.ConvexHull(m_World, tetraSpecs, localRot, tolerance);

            tetraBody = new MogreNewt.Body(m_World, tetra);
            tetraBody.SetMassMatrix(1.0f, MogreNewt.MomentOfInertia.CalcBoxSolid(1.0f,
                Mogre.Vector3.UNIT_SCALE));
            tetraBody.MaterialGroupID = tetraMID;
            tetraBody.SetPositionOrientation(tetraNode.WorldPosition, localRot);
            tetraBody.UserData = tetraNode.Name;
        }

        /// <summary>
        /// Leaves m_World null, so the frame handler and CheckForCollision cannot run after this.
        /// </summary>
        public void DestroyScene()
        {
            m_World.Dispose();
            m_World = null;

            MogreNewt.Debugger.Instance.DeInit();
        }

        /// <summary>
        /// x ramps from -50 towards 50 over every 10 seconds of clock time, then jumps back; at
        /// 2500 ms into a cycle x is -25. y is 10 + 15·cos(ms/400), so it swings between -5 and 25.
        /// </summary>
        bool Scene_FrameStarted(FrameEvent evt)
        {
            Vector3 vect = this.startPosition;

            vect.x = -50 + 0.01f * (float)(DateTime.Now.TimeOfDay.TotalMilliseconds % 10000);
            vect.y = 15 * Mogre.Math.Cos((float)DateTime.Now.TimeOfDay.TotalMilliseconds / 400) + vect.y;
           
            tetraNode.Position = vect;
            // Node and body are moved together so the drawn tetrahedron and its collision shape
            // stay aligned.
            tetraBody.SetPositionOrientation(vect, tetraNode.WorldOrientation);

            if (detectionCBox.Checked) CheckForCollision(tetraBody);
            else if (outBox.Text.Length != 0) outBox.Text = "";

            if (debugLinesCBox.Checked)
                MogreNewt.Debugger.Instance.ShowLines(m_World);
            else
                MogreNewt.Debugger.Instance.HideLines();

            // Returning false would stop RenderOneFrame and end Go's loop.
            return true;
        }

        /// <summary>
        /// CollisionUpdate refreshes contacts without stepping the simulation, then every contact
        /// joint on every body is read.
        /// </summary>
        private void CheckForCollision(MogreNewt.Body thisBody)
        {
            Vector3 position = new Vector3();
            Vector3 normal = new Vector3();
            m_World.CollisionUpdate();

            MogreNewt.Body otherBody;
            bool contact = false;

            MogreNewt.World.BodyEnumerator bodyEnum = m_World.GetBodies();
            bodyEnum.Reset();
            while (bodyEnum.MoveNext())
            {
                MogreNewt.Body nextBody = bodyEnum.Current;

                MogreNewt.Body.ContactJointEnumerator contJointsEnum = nextBody.GetContactJoints();
                contJointsEnum.Reset();
                while (contJointsEnum.MoveNext())
                {
                    MogreNewt.ContactJoint CJ = contJointsEnum.Current;

                    // A joint can hold the current body in either slot, so the partner is
                    // whichever slot does not.
                    if (nextBody == CJ.Body0)
                        otherBody = CJ.Body1;
                    else
                        otherBody = CJ.Body0;

                    // Reset for each joint, so the list shows only that pair's points.
                    string strContactPoints = "";

                    MogreNewt.ContactJoint.ContactEnumerator contactsEnum = CJ.GetContacts();
                    contactsEnum.Reset();
                    while (contactsEnum.MoveNext())
                    {
                        MogreNewt.Material M = contactsEnum.Current;

                        M.GetContactPositionAndNormal(out position, out normal);
                        // Coordinates are rounded to whole numbers: 0.3, 12.6, -4.2 gives "0/13/-4".
                        strContactPoints = strContactPoints +
                            string.Format("{0:0}/{1:0}/{2:0}", position.x, position.y, position.z) + "  ";
                    }

                    // Each joint overwrites the box, so only the last joint visited stays shown,
                    // e.g. "Tetra <--> Floor   (0/-1/2  1/-1/2)"; Trim removes the trailing two
                    // spaces.
                    outBox.Text = string.Format("{0} <--> {1}   ({2})", nextBody.UserData,
                        otherBody.UserData, strContactPoints.Trim());
                    contact = true;
                }
            } 
            // Reached with contact still false only when no body had any contact joint.
            if (!contact) outBox.Text = "no contact";
        }
    }
}
