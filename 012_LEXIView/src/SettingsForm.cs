/*
 * A dockable settings panel that shows a property grid of view settings and passes edits on to the
 * Ogre scene, the material manager and the main form's viewport. PopulatePropertyGrid registers
 * this form's own properties, plus the camera's Position, with the property control by name,
 * category and label; some entries carry display conditions that refer to other entries. After
 * every frame Ogre finishes, the grid reloads its data, so values such as the camera position
 * follow what is rendered. OgreRoot must be assigned before PopulatePropertyGrid or any
 * scene-backed property is used. Most setters act only on a real change and then ask the main form
 * to render.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriTec;
using MetaControls;
using Mogre;
using WeifenLuo.WinFormsUI;

namespace LEXIView
{
    public class SettingsForm : DockContent
    {
        private IContainer components = null;
        private MetaPropertyControl m_PropCtrl;
        private MainForm m_MainForm;
        private Root m_OgreRoot;
        public SettingsForm(MainForm mainForm)
        {
            m_MainForm = mainForm;

            InitializeComponent();

            // The converter is registered under the type name "Vector3", which covers values such
            // as the camera Position added later.
            m_PropCtrl.RegisterTypeConverter("Vector3", new Vector3PropertyConverter());
        }

        /// <summary>
        /// Each non-null assignment hooks OnFrameEnded onto the root; a null assignment only clears
        /// the reference.
        /// </summary>
        public Root OgreRoot
        {
            set 
            {
                m_OgreRoot = value;
                if (m_OgreRoot != null)
                {
                    m_OgreRoot.FrameEnded += OnFrameEnded;
                }
            }
        }
        #region Frame control
        /// <summary>
        /// Refreshes the grid after each frame so that values changed in the view, such as the
        /// dragged camera position, appear. Returning true lets Ogre keep rendering.
        /// </summary>
        private bool OnFrameEnded(FrameEvent evt)
        {
            m_PropCtrl.ReloadData();

            return true;
        }
        #endregion
        #region Property Grid
        private void ClearPropertyGrid()
        {
            m_PropCtrl.Clear();
        }

        /// <summary>
        /// Rebuilds the grid from scratch. It fetches the camera named "Main Camera", which
        /// OGREViewport creates while initializing, so call this after the viewport is initialized.
        /// </summary>
        public void PopulatePropertyGrid()
        {
            m_PropCtrl.Clear();

            m_PropCtrl.Add(this, "OgreAmbientLightColor", "Light", "Ambient Light Color");
            m_PropCtrl.Add(this, "OgreBackgroundColor", "Light", "Background Color");

            SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");
            Camera cam = sceneMgr.GetCamera("Main Camera");

            m_PropCtrl.Add(cam, "Position", "Camera", "Camera Position");

            m_PropCtrl.Add(this, "OgreTextureFiltering", "Texture Settings", "Default Texture Filtering");

            CDDObject cdd = m_PropCtrl.Add(this, "OgreAnisotropicLevel", "Texture Settings", "Default Anisotropic Level");
            // Shows the anisotropy level only while filtering is Anisotropic. That enum value is
            // 3, so the condition reads "$OgreTextureFiltering==3".
            cdd.SetString("Condition", "$OgreTextureFiltering==" + Convert.ToInt32(SettingsForm.OgreFilteringOptions.Anisotropic));

            m_PropCtrl.Add(this, "GridShow", "Grid", "Show Grid");

            // The grid unit is capped at 500 in the editor and, like the plane, is shown only
            // while the grid is visible.
            cdd = m_PropCtrl.Add(this, "GridUnit", "Grid", "Grid Unit Size");
            cdd.SetInt("MaxValue", 500);
            cdd.SetString("Condition", "$GridShow==true");

            cdd = m_PropCtrl.Add(this, "GridPlane", "Grid", "Grid Plane");
            cdd.SetString("Condition", "$GridShow==true");

            m_PropCtrl.Build();
        }
        #endregion

        private void m_PropCtrl_OnDataChanged(string sKey)
        {
            if (sKey == "OgreTextureFiltering")
            {
                m_MainForm.Render();
            }
        }
        #region External Properties
        public Color OgreAmbientLightColor
        {           
            get 
            {
                // Any failure, such as having no root yet, reads as black; the setter has no such
                // guard.
                try
                {
                    SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");
                    return m_MainForm.OgreColorToColor(sceneMgr.AmbientLight);
                }
                catch (Exception)
                {
                    return Color.Black;
                }
            }
            set 
            {
                SceneManager sceneMgr = m_OgreRoot.GetSceneManager("SceneManager");
                sceneMgr.AmbientLight = m_MainForm.ColorToOgreColor(value);
                m_MainForm.Render();
            }
        }

        public Color OgreBackgroundColor
        {
            get
            {                
                return m_MainForm.OgreColorToColor(m_MainForm.OgreBackColor);
            }
            set
            {
                m_MainForm.OgreBackColor = m_MainForm.ColorToOgreColor(value);
                m_MainForm.Render();
            }
        }

        public enum OgreFilteringOptions
        {
            None,
            Bilinear,
            Trilinear,
            Anisotropic,  
        }

        /// <summary>
        /// Each option sets Ogre's default filtering and reloads all materials so existing ones
        /// pick it up. None, and any value outside the enum, take the default branch. The setter
        /// compares against the getter first, so choosing the current option skips both the reload
        /// and the render.
        /// </summary>
        public OgreFilteringOptions OgreTextureFiltering
        {
            set
            {
                if (OgreTextureFiltering != value)
                {                
                    switch (value)
                    {
                        default:
                            TextureFilterOptions texOption = TextureFilterOptions.TFO_NONE;
                            MaterialManager.Singleton.SetDefaultTextureFiltering(texOption);
                            // clears the cache                        
                            MaterialManager.Singleton.ReloadAll();
                            break;
                        case OgreFilteringOptions.Bilinear:
                            texOption = TextureFilterOptions.TFO_BILINEAR;
                            MaterialManager.Singleton.SetDefaultTextureFiltering(texOption);
                            // clears the cache                        
                            MaterialManager.Singleton.ReloadAll();
                            break;

                        case OgreFilteringOptions.Trilinear:
                            texOption = TextureFilterOptions.TFO_TRILINEAR;
                            MaterialManager.Singleton.SetDefaultTextureFiltering(texOption);
                            // clears the cache                        
                            MaterialManager.Singleton.ReloadAll();
                            break;
                        case OgreFilteringOptions.Anisotropic:
                            texOption = TextureFilterOptions.TFO_ANISOTROPIC;
                            MaterialManager.Singleton.SetDefaultTextureFiltering(texOption);
                            // clears the cache                        
                            MaterialManager.Singleton.ReloadAll();
                            break;
                    }


                    m_MainForm.Render();
                }
            }
            // Maps the default min, mag and mip filters back to an option; for example, linear,
            // linear, point is Bilinear. Any other combination reports None.
            get
            {
                FilterOptions minOption = MaterialManager.Singleton.GetDefaultTextureFiltering(FilterType.FT_MIN);
                FilterOptions magOption = MaterialManager.Singleton.GetDefaultTextureFiltering(FilterType.FT_MAG);
                FilterOptions mipOption = MaterialManager.Singleton.GetDefaultTextureFiltering(FilterType.FT_MIP);

                if (minOption == FilterOptions.FO_POINT && magOption == FilterOptions.FO_POINT &&
                    mipOption == FilterOptions.FO_NONE)
                {
                    return OgreFilteringOptions.None;
                }

                if (minOption == FilterOptions.FO_LINEAR && magOption == FilterOptions.FO_LINEAR &&
                    mipOption == FilterOptions.FO_POINT)
                {
                    return OgreFilteringOptions.Bilinear;
                }

                if (minOption == FilterOptions.FO_LINEAR && magOption == FilterOptions.FO_LINEAR &&
                    mipOption == FilterOptions.FO_LINEAR)
                {
                    return OgreFilteringOptions.Trilinear;
                }

                if (minOption == FilterOptions.FO_ANISOTROPIC && magOption == FilterOptions.FO_ANISOTROPIC &&
                    mipOption == FilterOptions.FO_LINEAR)
                {
                    return OgreFilteringOptions.Anisotropic;
                }
                return OgreFilteringOptions.None;
            }

        }

        /// <summary>
        /// The default anisotropy is unsigned, so a negative value wraps around in the cast to
        /// uint.
        /// </summary>
        public int OgreAnisotropicLevel
        {
            get
            {
                return (int)MaterialManager.Singleton.DefaultAnisotropy;
            }
            set
            {
                if (OgreAnisotropicLevel != value)
                {
                    MaterialManager.Singleton.DefaultAnisotropy = (uint)value;
                    m_MainForm.Render();
                }
            }
        }


        /// <summary>
        /// Passes the value to the viewport in RenderForm, whose ShowGrid rebuilds or removes the
        /// grid and renders.
        /// </summary>
        public bool GridShow
        {
            get { return m_MainForm.RenderForm.Viewport.IsGridVisible(); }
            set 
            { 
                if(GridShow != value )
                {
                    m_MainForm.RenderForm.Viewport.ShowGrid(value);
                }
            }
        }

        /// <summary>
        /// Maps to the viewport's GridResolution, whose change event rebuilds the grid.
        /// </summary>
        public int GridUnit
        {
            get { return m_MainForm.RenderForm.Viewport.GridResolution; }
            set
            {
                if (GridUnit != value)
                {
                    m_MainForm.RenderForm.Viewport.GridResolution = value;
                }
            }
        }

        public enum Plane
        {
            XY,
            YZ,
            XZ,            
        };

        /// <summary>
        /// Translates the viewport's axis pair into a named plane. Only these exact unit-axis pairs
        /// in this order are recognized, and any other pair reads as XY. The viewport's default
        /// pair, X and Z, reads as XZ.
        /// </summary>
        public Plane GridPlane
        {
            get 
            {
                Pair<Vector3, Vector3> gridPlane = m_MainForm.RenderForm.Viewport.GridPlane;
                Plane convertedPlane = Plane.XY;

                if (gridPlane.first == Vector3.UNIT_X && gridPlane.second == Vector3.UNIT_Y)
                {
                    convertedPlane = Plane.XY;
                }
                if (gridPlane.first == Vector3.UNIT_Y && gridPlane.second == Vector3.UNIT_Z)
                {
                    convertedPlane = Plane.YZ;
                }
                if (gridPlane.first == Vector3.UNIT_X && gridPlane.second == Vector3.UNIT_Z)
                {
                    convertedPlane = Plane.XZ;
                }
                return convertedPlane;            
            }
            // Only the three named planes change the viewport, and its GridPlane setter rebuilds
            // the grid.
            set 
            {
                if (GridPlane != value)
                {
                    switch (value)
                    {
                        case Plane.XY:
                            m_MainForm.RenderForm.Viewport.GridPlane = new Pair<Vector3, Vector3>(Vector3.UNIT_X, Vector3.UNIT_Y);
                            break;
                        case Plane.YZ:
                            m_MainForm.RenderForm.Viewport.GridPlane = new Pair<Vector3, Vector3>(Vector3.UNIT_Y, Vector3.UNIT_Z);
                            break;
                        case Plane.XZ:
                            m_MainForm.RenderForm.Viewport.GridPlane = new Pair<Vector3, Vector3>(Vector3.UNIT_X, Vector3.UNIT_Z);
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        #endregion
        #region InitializeComponent - Do Not Modify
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.m_PropCtrl = new MetaControls.MetaPropertyControl();
            this.SuspendLayout();
            // 
            // m_PropCtrl
            // 
            this.m_PropCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PropCtrl.Location = new System.Drawing.Point(0, 0);
            this.m_PropCtrl.Name = "m_PropCtrl";
            this.m_PropCtrl.Size = new System.Drawing.Size(290, 271);
            this.m_PropCtrl.TabIndex = 0;
            this.m_PropCtrl.Text = "metaPropertyControl1";
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 271);
            this.Controls.Add(this.m_PropCtrl);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Float | WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight | WeifenLuo.WinFormsUI.DockAreas.Document;
            this.HideOnClose = true;
            this.Name = "SettingsForm";
            this.TabText = "Settings";
            this.Text = "Settings";
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("package.icon")));
            this.ResumeLayout(false);
        }





        #endregion
    }
}
