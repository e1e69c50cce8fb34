using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Mogre;
using LogManager = log4net.LogManager;

namespace LanvoRio.Media.MogreForms
{
	public delegate void SceneEventHandler( MogreForm form );

	/// <summary>
	/// A form that renders with Ogre. Go sets Ogre up in the form (resource locations from
	/// resources.cfg, render window in the form, scene manager, camera and viewport), initialises
	/// the resources, calls CreateInputHandler, raises SceneCreating and runs the render loop
	/// until a frame listener returns false or the form is closed.
	/// </summary>
	public class MogreForm : Form
	{
		private static readonly ILog logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		private const string ResourcesConfigFileName = "resources.cfg";

		private Root m_root;
		private RenderWindow m_renderWindow;
		private SceneManager m_sceneManager;
		private Camera m_camera;

		public event SceneEventHandler SceneCreating;

		public uint BitPerPixel { get; set; }

		public bool FullScreen { get; set; }

		/// <summary>Shown in the form while Ogre is set up.</summary>
		public Image SplashImage { get; set; }

		public Root Root
		{
			get { return m_root; }
		}

		public RenderWindow RenderWindow
		{
			get { return m_renderWindow; }
		}

		public SceneManager SceneManager
		{
			get { return m_sceneManager; }
		}

		public Camera Camera
		{
			get { return m_camera; }
		}

		/// <summary>Binds the input devices; called after the resources are ready, before SceneCreating.</summary>
		protected virtual void CreateInputHandler()
		{
		}

		/// <summary>Sets Ogre up and runs the render loop; returns when it ends and the form is closed.</summary>
		public void Go()
		{
			this.BackgroundImage = SplashImage;
			this.BackgroundImageLayout = ImageLayout.Center;
			this.Show();
			Application.DoEvents();

			m_root = new Root();
			try
			{
				SetupResources();

				RenderSystem renderSystem = m_root.GetAvailableRenderers()[0];
				renderSystem.SetConfigOption( "Full Screen", FullScreen ? "Yes" : "No" );
				renderSystem.SetConfigOption( "Video Mode",
					string.Format( "{0} x {1} @ {2}-bit colour", this.ClientSize.Width, this.ClientSize.Height, BitPerPixel ) );
				m_root.RenderSystem = renderSystem;
				m_root.Initialise( false );

				NameValuePairList misc = new NameValuePairList();
				misc["externalWindowHandle"] = this.Handle.ToString();
				m_renderWindow = m_root.CreateRenderWindow( "MogreForm.RenderWindow",
					(uint)this.ClientSize.Width, (uint)this.ClientSize.Height, FullScreen, misc );

				m_sceneManager = m_root.CreateSceneManager( SceneType.ST_GENERIC, "MogreForm.SceneManager" );
				m_camera = m_sceneManager.CreateCamera( "MogreForm.Camera" );
				// Near enough for the stage camera, 10 units above the ground, to see and pick it.
				m_camera.NearClipDistance = 5f;
				Viewport viewport = m_renderWindow.AddViewport( m_camera );
				viewport.BackgroundColour = new ColourValue( 0f, 0f, 0f );
				m_camera.AspectRatio = (float)viewport.ActualWidth / viewport.ActualHeight;

				// Overlays and materials must exist before the scenes are built.
				ResourceGroupManager.Singleton.InitialiseAllResourceGroups();

				CreateInputHandler();
				if( SceneCreating != null )
					SceneCreating( this );

				this.BackgroundImage = null;
				m_root.StartRendering();
			}
			finally
			{
				if( !this.IsDisposed )
					this.Close();
				m_root.Dispose();
				m_root = null;
			}
		}

		/// <summary>Adds the resource locations listed in resources.cfg (section = group, type=location).</summary>
		private void SetupResources()
		{
			ConfigFile configFile = new ConfigFile();
			configFile.Load( ResourcesConfigFileName, "\t:=", true );
			ConfigFile.SectionIterator sections = configFile.GetSectionIterator();
			while( sections.MoveNext() )
			{
				foreach( System.Collections.Generic.KeyValuePair<string, string> pair in sections.Current )
				{
					logger.InfoFormat( "Resource location: [{0}] {1}={2}", sections.CurrentKey, pair.Key, pair.Value );
					ResourceGroupManager.Singleton.AddResourceLocation( pair.Value, pair.Key, sections.CurrentKey );
				}
			}
		}
	}
}
