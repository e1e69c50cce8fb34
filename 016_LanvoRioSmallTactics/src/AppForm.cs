/*
 * Runs the game window on a MogreForm. The constructor sets the window size, colour depth,
 * full-screen mode and splash image from Constants, and hooks the scene-creation, closing and key
 * events. When the scene is created, the form sets up an ortho camera and 2D blending, attaches
 * the per-frame handlers, and sets up the overlay UI and mouse forwarding. It then loads the scene
 * transition graph, starts "LogoScene", restores stage-cleared status, loads sounds named in
 * appSettings, and copies unit and bullet stats from MovableUnitDefs.xml and BulletDefs.xml into
 * Constants. Each frame ends by polling input, and closing the form shuts down the scene manager
 * and then the input context.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using LanvoRio.Media.Input;
using LanvoRio.Media.MogreForms;
using LanvoRio.Media.RealTimeScene;
using LanvoRio.Media.Data;
using LanvoRio.Data;
using LanvoRio.SmallTactics.Input;
using LanvoRio.SmallTactics.GameObject;
using LanvoRio.SmallTactics.Visual;
using LanvoRio.SmallTactics.UI;
using LanvoRio.SmallTactics.Scene;
using LanvoRio.SmallTactics.Audio;
using Mogre;
using MOIS;
using log4net;
using LogManager = log4net.LogManager;

namespace LanvoRio.SmallTactics
{
	public class AppForm : MogreForm
	{
		#region Member variables

		/// <summary>
		/// Used only by FindMovableUnitDef and FindBulletDef, to warn when a requested definition
		/// type is absent.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		public AppForm()
        {
			this.Text = Constants.FormTitle;

			this.StartPosition = FormStartPosition.CenterScreen;
			// The configured width and height are cast to int for the client size, while
			// AppForm_SceneCreating gives the ortho camera a fixed 1024 by 768 extent that does
			// not depend on these values.
			this.ClientSize = new System.Drawing.Size( (int) Constants.Video_WindowWidth, (int) Constants.Video_WindowHeight );
			this.BitPerPixel = Constants.Video_BitPerPixel;
			this.FullScreen = Constants.Video_FullScreen;

			// Nearly all loading happens in AppForm_SceneCreating, so it runs when the base form
			// raises SceneCreating rather than here.
			this.SceneCreating +=new SceneEventHandler( AppForm_SceneCreating );
			this.FormClosing +=new FormClosingEventHandler( AppForm_FormClosing );
			this.KeyDown += new KeyEventHandler( AppForm_KeyDown );

			// The path is relative, so it resolves against the process working directory;
			// Image.FromFile throws if the file is absent, and construction of the form would
			// fail.
			this.SplashImage = System.Drawing.Image.FromFile( "data/Splash.png" );

			this.Capture = true;
        }

		/// <summary>
		/// Initializes InputContext with this form, then maps keyboard keys and hat 0 of joystick 0
		/// to AppInputContext buttons. If any call throws, the exception text is shown and
		/// swallowed, so the form keeps the bindings made before the failure and carries on.
		/// </summary>
		protected override void CreateInputHandler()
		{
			try
			{
				//Initialize the input context.
				InputContext.Initialize( this );

				//Bind keys to buttons.
				InputContext.BindKey( Keys.Up, AppInputContext.Button_Up );
				InputContext.BindKey( Keys.Down, AppInputContext.Button_Down );
				InputContext.BindKey( Keys.Left, AppInputContext.Button_Left );
				InputContext.BindKey( Keys.Right, AppInputContext.Button_Right );
				InputContext.BindKey( Keys.Space, AppInputContext.Button_Space );
				InputContext.BindKey( Keys.Back, AppInputContext.Button_BackSpace );
				InputContext.BindKey( Keys.Return, AppInputContext.Button_Enter );
				InputContext.BindKey( Keys.Escape, AppInputContext.Button_Escape );

				InputContext.BindKey( Keys.E, AppInputContext.Button_EndRoll );
				InputContext.BindKey( Keys.B, AppInputContext.Button_ImageBrowse );
				InputContext.BindKey( Keys.Q, AppInputContext.Button_Quit );
				InputContext.BindKey( Keys.P, AppInputContext.Button_PauseEndRoll );
				InputContext.BindKey( Keys.Y, AppInputContext.Button_Yes );
				InputContext.BindKey( Keys.N, AppInputContext.Button_No );

				InputContext.BindKey( Keys.PageUp, AppInputContext.Button_Zoom );
				InputContext.BindKey( Keys.PageDown, AppInputContext.Button_Wipe );
				InputContext.BindKey( Keys.Home, AppInputContext.Button_ImageBrowseReset );

				// Both the numeric keypad keys here and the top-row digit keys below map to the
				// same Button_Num buttons, so either set of keys enters the same digit.
				InputContext.BindKey( Keys.NumPad0, AppInputContext.Button_Num0 );
				InputContext.BindKey( Keys.NumPad1, AppInputContext.Button_Num1 );
				InputContext.BindKey( Keys.NumPad2, AppInputContext.Button_Num2 );
				InputContext.BindKey( Keys.NumPad3, AppInputContext.Button_Num3 );
				InputContext.BindKey( Keys.NumPad4, AppInputContext.Button_Num4 );
				InputContext.BindKey( Keys.NumPad5, AppInputContext.Button_Num5 );
				InputContext.BindKey( Keys.NumPad6, AppInputContext.Button_Num6 );
				InputContext.BindKey( Keys.NumPad7, AppInputContext.Button_Num7 );
				InputContext.BindKey( Keys.NumPad8, AppInputContext.Button_Num8 );
				InputContext.BindKey( Keys.NumPad9, AppInputContext.Button_Num9 );
				InputContext.BindKey( Keys.D0, AppInputContext.Button_Num0 );
				InputContext.BindKey( Keys.D1, AppInputContext.Button_Num1 );
				InputContext.BindKey( Keys.D2, AppInputContext.Button_Num2 );
				InputContext.BindKey( Keys.D3, AppInputContext.Button_Num3 );
				InputContext.BindKey( Keys.D4, AppInputContext.Button_Num4 );
				InputContext.BindKey( Keys.D5, AppInputContext.Button_Num5 );
				InputContext.BindKey( Keys.D6, AppInputContext.Button_Num6 );
				InputContext.BindKey( Keys.D7, AppInputContext.Button_Num7 );
				InputContext.BindKey( Keys.D8, AppInputContext.Button_Num8 );
				InputContext.BindKey( Keys.D9, AppInputContext.Button_Num9 );

				// F12 toggles the debug panel in AppForm_FrameEnded, and the Ctrl+D and Ctrl+W
				// shortcuts in AppForm_KeyDown only work while that panel is visible.
				InputContext.BindKey( Keys.F12, AppInputContext.Button_DebugWindow );
				InputContext.BindKey( Keys.F4, AppInputContext.Button_WireFrame );

				// The hat directions map to the same buttons as the arrow keys, so the rest of the
				// code sees joystick and keyboard movement alike.
				InputContext.BindJoystickHat( 0, 0, SdlDotNet.Input.JoystickHatStates.Up, AppInputContext.Button_Up );
				InputContext.BindJoystickHat( 0, 0, SdlDotNet.Input.JoystickHatStates.Down, AppInputContext.Button_Down );
				InputContext.BindJoystickHat( 0, 0, SdlDotNet.Input.JoystickHatStates.Left, AppInputContext.Button_Left );
				InputContext.BindJoystickHat( 0, 0, SdlDotNet.Input.JoystickHatStates.Right, AppInputContext.Button_Right );
			}
			catch( Exception e )
			{
				MessageBox.Show( e.ToString() );
			}
		}

        /// <summary>
        /// Runs the one-time setup in a fixed order: render settings, frame handlers, UI, scene
        /// graph, saved status, sounds, then the unit and bullet definitions. The Constants filled
        /// at the end are read by unit setup such as MissileLauncher.SetupParameters, so they must
        /// be loaded before any unit is created.
        /// </summary>
        private void AppForm_SceneCreating(MogreForm form)
        {
			//Remove mipmaps on texture loading.
			TextureManager.Singleton.DefaultNumMipmaps = 0;

			// Adjust the Camera to an ortho projection using the Window size
			VisualUtil.SetupOrthoCamera( AppContext.OgreWindow.Camera, 1024f, 768f, 10000f );

            //Setup blending of 2D layers
            this.Root.RenderSystem._setSeparateSceneBlending( 
				SceneBlendFactor.SBF_SOURCE_ALPHA, SceneBlendFactor.SBF_ONE_MINUS_SOURCE_ALPHA, 
				SceneBlendFactor.SBF_ONE, SceneBlendFactor.SBF_ONE );
            // The blending call above uses source-alpha blending for colour and adds source and
            // destination for the alpha channel; CMPF_ALWAYS_PASS turns off the alpha-test cutoff
            // so translucent overlay pixels are kept and blended instead of being discarded.
            this.Root.RenderSystem._setAlphaRejectSettings( CompareFunction.CMPF_ALWAYS_PASS, 0, true );

			//Add framework event handlers
			form.Root.FrameStarted += new FrameListener.FrameStartedHandler( AppForm_FrameStarted );
			// A false return from either handler stops the Ogre render loop, which is how both
			// handlers end the game after an exception.
			form.Root.FrameEnded += new FrameListener.FrameEndedHandler( AppForm_FrameEnded );

			// The message window is built from the named overlay and element and is kept
			// statically in AppVisualContext.
			AppVisualContext.MessageWindow = new MessageWindow( "Application/Overlays/MessageWindow", "Application/Elements/MessageWindow" );

			//Setup UI
			System.Drawing.Rectangle rect = form.ClientRectangle;
			// The UI is sized to the actual client area, not the fixed 1024 by 768 used by the
			// camera.
			LanvoRio.SmallTactics.UI.OverlayUI.Initialize( rect.Width, form.ClientRectangle.Height );
			LanvoRio.SmallTactics.UI.OverlayUI.ShowCursor();
			// The mouse handlers are attached only after OverlayUI.Initialize, so no mouse event
			// reaches OverlayUI before it is set up.
			this.MouseDown += new MouseEventHandler( AppForm_MouseDown );
			this.MouseUp += new MouseEventHandler( AppForm_MouseUp );
			this.MouseMove += new MouseEventHandler( AppForm_MouseMove );

			//Load data
			bool result =
				RealTimeSceneManager.LoadSceneTransitionGraph(
					ResourceUtil.ReadAsBytes( Constants.SceneTransitionGraphFileName ) );
			// A failed graph load is only reported, and the code still goes on to
			// Run("LogoScene").
			if ( result == false )
				MessageBox.Show( "LoadSceneTransitionGraph failed." );

			// SceneVariables is a shared dictionary keyed by string; NumStages, AllStagesCleared
			// and EndRollProcessed are set before or just after the first scene starts.
			RealTimeSceneManager.SceneVariables["NumStages"] = Constants.NumStages;
			RealTimeSceneManager.Run( "LogoScene", null );

			//Load stage cleared status
			if ( File.Exists( Path.Combine( Constants.ResourcePath, Constants.StageStatusCollectionFileName ) ) )
			{
				// Loaded only when the status file exists under Constants.ResourcePath; on a first
				// run nothing is read and AppContext.AllStageCleared keeps whatever value it
				// already had.
				StageStatusCollectionUtil.Load();
			}

			// Both flags come from the same condition, so a fully cleared save also marks the end
			// roll as already processed.
			if ( AppContext.AllStageCleared == true )
			{
				RealTimeSceneManager.SceneVariables["AllStagesCleared"] = true;
				RealTimeSceneManager.SceneVariables["EndRollProcessed"] = true;
			}
			else
			{
				RealTimeSceneManager.SceneVariables["AllStagesCleared"] = false;
				RealTimeSceneManager.SceneVariables["EndRollProcessed"] = false;
			}

			// Each sound's file name is read from an appSettings key of the form Audio.*FileName,
			// then loaded as bytes into an SdlDotNet Sound that is held statically in
			// AppAudioContext.
			AppAudioContext.LogoGingle = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.LogoGingleFileName"] ) );
			AppAudioContext.NumberInput = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.NumberInputFileName"] ) );
			AppAudioContext.UnitAssigned = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.UnitAssignedFileName"] ) );
			AppAudioContext.LinearBulletFired = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.LinearBulletFiredFileName"] ) );
			AppAudioContext.MissileFired = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.MissileFiredFileName"] ) );
			AppAudioContext.BombFired = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.BombFiredFileName"] ) );
			AppAudioContext.LaserBeamFired = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.LaserBeamFiredFileName"] ) );
			AppAudioContext.RailGunFired = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.RailGunFiredFileName"] ) );
			AppAudioContext.MovableUnitExploded = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.MovableUnitExplodedFileName"] ) );
			AppAudioContext.FortressExploded = new SdlDotNet.Audio.Sound( ResourceUtil.ReadAsBytes( ConfigurationManager.AppSettings["Audio.FortressExplodedFileName"] ) );

			//MovableUnitDefs.xml
			{
				// Deserializes the XML into the definition types, then looks up each unit by its
				// type string and copies its fields into the static Constants.
				MovableUnitDefinitionsType defs =
					(MovableUnitDefinitionsType) SerializationUtil.Deserialize(
						ResourceUtil.ReadAsStream( "MovableUnitDefs.xml" ),
						typeof( MovableUnitDefinitionsType ) );

				// def is reused for every lookup; if a type is absent, the lookup logs a warning
				// and returns null, and the field reads that follow throw inside this handler.
				MovableUnitDefinitionType def = null;

				//Gunner
				def =
					FindMovableUnitDef( defs, "Gunner" );

				Constants.MovableUnit_Gunner_ProductionResources = def.productionResources;
				Constants.MovableUnit_Gunner_MaxHitPoint = def.hitPoint;
				Constants.MovableUnit_Gunner_MoveSpeed = def.moveSpeed;
				Constants.MovableUnit_Gunner_FireInterval = def.fireInterval;
				Constants.MovableUnit_Gunner_ShootRange = def.shootRange;

				//MissleLauncher
				def =
					FindMovableUnitDef( defs, "MissileLauncher" );

				Constants.MovableUnit_MissileLauncher_ProductionResources = def.productionResources;
				Constants.MovableUnit_MissileLauncher_MaxHitPoint = def.hitPoint;
				Constants.MovableUnit_MissileLauncher_MoveSpeed = def.moveSpeed;
				Constants.MovableUnit_MissileLauncher_FireInterval = def.fireInterval;
				Constants.MovableUnit_MissileLauncher_ShootRange = def.shootRange;

				//Bomber
				def =
					FindMovableUnitDef( defs, "Bomber" );

				Constants.MovableUnit_Bomber_ProductionResources = def.productionResources;
				Constants.MovableUnit_Bomber_MaxHitPoint = def.hitPoint;
				Constants.MovableUnit_Bomber_MoveSpeed = def.moveSpeed;
				Constants.MovableUnit_Bomber_FireInterval = def.fireInterval;
				Constants.MovableUnit_Bomber_ShootRange = def.shootRange;

				//LaserGunner
				def =
					FindMovableUnitDef( defs, "LaserGunner" );

				Constants.MovableUnit_LaserGunner_ProductionResources = def.productionResources;
				Constants.MovableUnit_LaserGunner_MaxHitPoint = def.hitPoint;
				Constants.MovableUnit_LaserGunner_MoveSpeed = def.moveSpeed;
				Constants.MovableUnit_LaserGunner_FireInterval = def.fireInterval;
				Constants.MovableUnit_LaserGunner_ShootRange = def.shootRange;

				//RailGunner
				def =
					FindMovableUnitDef( defs, "RailGunner" );

				Constants.MovableUnit_RailGunner_ProductionResources = def.productionResources;
				Constants.MovableUnit_RailGunner_MaxHitPoint = def.hitPoint;
				Constants.MovableUnit_RailGunner_MoveSpeed = def.moveSpeed;
				Constants.MovableUnit_RailGunner_FireInterval = def.fireInterval;
				Constants.MovableUnit_RailGunner_ShootRange = def.shootRange;

				//Fortress
				def =
					FindMovableUnitDef( defs, "Fortress" );

				// Only hitPoint is copied for Fortress; its other definition fields are not read.
				Constants.MovableUnit_Fortress_MaxHitPoint = def.hitPoint;
			}

			//BulletDefs.xml
			{
				BulletDefinitionsType defs =
					(BulletDefinitionsType) SerializationUtil.Deserialize(
						ResourceUtil.ReadAsStream( "BulletDefs.xml" ),
						typeof( BulletDefinitionsType ) );

				// Uses the same lookup-and-copy pattern as the unit block, with power, speed and
				// travelRange for each bullet type.
				BulletDefinitionType def = null;

				//LinearBullet
				def =
					FindBulletDef( defs, "LinearBullet" );

				Constants.Bullet_LinearBullet_Power = def.power;
				Constants.Bullet_LinearBullet_Speed = def.speed;
				Constants.Bullet_LinearBullet_TravelRange = def.travelRange;

				//HomingMissile
				def =
					FindBulletDef( defs, "HomingMissile" );

				Constants.Bullet_HomingMissile_Power = def.power;
				Constants.Bullet_HomingMissile_Speed = def.speed;
				Constants.Bullet_HomingMissile_TravelRange = def.travelRange;

				//Bomb
				def =
					FindBulletDef( defs, "Bomb" );

				Constants.Bullet_Bomb_Power = def.power;
				Constants.Bullet_Bomb_Speed = def.speed;
				Constants.Bullet_Bomb_TravelRange = def.travelRange;

				//Laser
				def =
					FindBulletDef( defs, "Laser" );

				Constants.Bullet_Laser_Power = def.power;
				Constants.Bullet_Laser_Speed = def.speed;
				Constants.Bullet_Laser_TravelRange = def.travelRange;

				//FastLinearBullet
				def =
					FindBulletDef( defs, "FastLinearBullet" );

				Constants.Bullet_FastLinearBullet_Power = def.power;
				Constants.Bullet_FastLinearBullet_Speed = def.speed;
				Constants.Bullet_FastLinearBullet_TravelRange = def.travelRange;
			}
		}

		/// <summary>
		/// Does a linear scan comparing the type string with ==, which is case-sensitive, and
		/// returns the first match, so any later entry with the same type is ignored; returns null
		/// after logging a warning when nothing matches.
		/// </summary>
		private MovableUnitDefinitionType FindMovableUnitDef( MovableUnitDefinitionsType defs, string typeName )
		{
			foreach ( MovableUnitDefinitionType def in defs.MovableUnitDefinition )
			{
				if ( def.type == typeName )
					return def;
			}

			logger.WarnFormat( "MovableUnitDefinition not found: typeName: {0}", typeName );
			return null;
		}

		/// <summary>
		/// Uses the same first-match, case-sensitive lookup as FindMovableUnitDef, over
		/// defs.BulletDefinition.
		/// </summary>
		private BulletDefinitionType FindBulletDef( BulletDefinitionsType defs, string typeName )
		{
			foreach ( BulletDefinitionType def in defs.BulletDefinition )
			{
				if ( def.type == typeName )
					return def;
			}

			logger.WarnFormat( "BulletDefinitionType  not found: typeName: {0}", typeName );
			return null;
		}

		/// <summary>
		/// The return value of RealTimeSceneManager.BeginFrame decides whether rendering goes on;
		/// an exception is shown and then stops the loop by returning false.
		/// </summary>
		private bool AppForm_FrameStarted( FrameEvent evt )
		{
			try
			{
				return RealTimeSceneManager.BeginFrame( evt );
			}
			catch( Exception e )
			{
				MessageBox.Show( e.ToString() );
				return false;
			}

		}

		private bool AppForm_FrameEnded( FrameEvent evt )
		{
			try
			{
				// EndFrame runs first, then the debug overlay, and InputContext.FrameProc runs
				// last. Because of that order, HasDownEdge and other button states read during a
				// frame come from the poll at the end of the frame before.
				RealTimeSceneManager.EndFrame( evt );

				// Update the debug overlays
				if ( AppInputContext.Button_DebugWindow.HasDownEdge )
				{
					// The panel is looked up by name on each access; a press of the bound key
					// flips its visibility once per down edge.
					if ( OverlayManager.Singleton.GetByName( "Framework/Overlays/DebugPanel" ).IsVisible )
					{
						OverlayManager.Singleton.GetByName( "Framework/Overlays/DebugPanel" ).Hide();
					}
					else
					{
						OverlayManager.Singleton.GetByName( "Framework/Overlays/DebugPanel" ).Show();
					}
				}

				if ( OverlayManager.Singleton.GetByName( "Framework/Overlays/DebugPanel" ).IsVisible )
				{
					// The caption is refreshed only while the panel is visible, using the render
					// window's average FPS.
					OverlayManager.Singleton.GetOverlayElement( "Framework/Elements/DebugPanel/FpsText" ).Caption =
						"FPS: " + this.RenderWindow.AverageFPS.ToString();
				}

				//Poll all input devices
				InputContext.FrameProc();

				// OverlayUI's event-handled flag is reset once per frame, after input polling.
				OverlayUI.ClearEventHandledFlag();

				return true;
			}
			catch( Exception e )
			{
				MessageBox.Show( e.ToString() );
				return false;
			}
		}

		/// <summary>
		/// The scene manager is terminated before the input context.
		/// </summary>
		private void AppForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			RealTimeSceneManager.Terminate();
			InputContext.Terminate();
		}

		/// <summary>
		/// Ctrl+D and Ctrl+W are read straight from WinForms key events, not through InputContext
		/// bindings, and are ignored unless the debug panel is visible.
		/// </summary>
		private void AppForm_KeyDown( object sender, KeyEventArgs e )
		{
			if ( OverlayManager.Singleton.GetByName( "Framework/Overlays/DebugPanel" ).IsVisible )
			{
				if( e.Control == true && e.KeyCode == Keys.D )
				{
					// Flips AppContext.Debug and shows the new state in the panel's DebugModeText.
					AppContext.Debug = !AppContext.Debug;

					if( AppContext.Debug == true )
					{
						OverlayManager.Singleton.GetOverlayElement( "Framework/Elements/DebugPanel/DebugModeText" ).Caption =
							"DebugMode: On";
					}
					else
					{
						OverlayManager.Singleton.GetOverlayElement( "Framework/Elements/DebugPanel/DebugModeText" ).Caption =
							"DebugMode: Off";
					}
				}

				if( e.Control == true && e.KeyCode == Keys.W )
				{
					// The new value is the opposite of the root node's current flag, and it is
					// pushed to every descendant, so nodes with mixed settings all end up the
					// same.
					SceneNode sceneNode = this.SceneManager.RootSceneNode;
					ToggleBoundingBox( sceneNode, !sceneNode.ShowBoundingBox );
				}
			}
		}

		private void AppForm_MouseUp(object sender, MouseEventArgs e)
		{
			// MOIS numbers MB_Left as 0, so a button other than left, right or middle, such as
			// XButton1, is injected as a left-button release.
			MouseButtonID buttonId = 0;
			if(e.Button == MouseButtons.Left)
			{
				buttonId = MouseButtonID.MB_Left;
			}
			else if(e.Button == MouseButtons.Right)
			{
				buttonId = MouseButtonID.MB_Right;
			}
			else if(e.Button == MouseButtons.Middle)
			{
				buttonId = MouseButtonID.MB_Middle;
			}
			
			OverlayUI.InjectMouseUp(e.X, e.Y, buttonId);
		}

		private void AppForm_MouseDown(object sender, MouseEventArgs e)
		{
			// Uses the same mapping as AppForm_MouseUp, so an unmatched button is injected as an
			// MB_Left press.
			MouseButtonID buttonId = 0;
			if(e.Button == MouseButtons.Left)
			{
				buttonId = MouseButtonID.MB_Left;
			}
			else if(e.Button == MouseButtons.Right)
			{
				buttonId = MouseButtonID.MB_Right;
			}
			else if(e.Button == MouseButtons.Middle)
			{
				buttonId = MouseButtonID.MB_Middle;
			}
			OverlayUI.InjectMouseDown(e.X, e.Y, buttonId);
		}

		private void AppForm_MouseMove(object sender, MouseEventArgs e)
		{
			// Client-area pixel coordinates are passed on unchanged, in the same space as the
			// client size given to OverlayUI.Initialize.
			OverlayUI.InjectMouseMove(e.X, e.Y);
		}

		/// <summary>
		/// Depth-first recursion over the child iterator; each child is cast with "as SceneNode",
		/// so the code expects every child to be a SceneNode.
		/// </summary>
		private static void ToggleBoundingBox( SceneNode node, bool show )
		{
			node.ShowBoundingBox = show;
			Node.ChildNodeIterator childNodeIterator = node.GetChildIterator();

			while( childNodeIterator.MoveNext() )
			{
				ToggleBoundingBox( childNodeIterator.Current as SceneNode, show );
			}
		}		
	}
}
