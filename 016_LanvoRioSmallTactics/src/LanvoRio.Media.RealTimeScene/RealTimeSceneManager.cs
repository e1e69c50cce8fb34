using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using LanvoRio.Script;
using Mogre;
using LogManager = log4net.LogManager;

namespace LanvoRio.Media.RealTimeScene
{
	/// <summary>
	/// Runs one scene at a time from the frame events. When a scene exits, the scene transition
	/// graph picks the next one: for each scene it holds a script (LanvoRio.Script) that reads
	/// the exit results as Exit.key and the scene variables as Scene.name and sets nextScene to
	/// the name of the scene to enter, or to 'Exit' to end the run. The exit results are handed
	/// to the next scene as its parameters, numbers as doubles.
	/// </summary>
	/// <remarks>
	/// Graph file: a line [SceneName] starts the script of that scene; lines starting with #
	/// and blank lines are left out.
	/// </remarks>
	public static class RealTimeSceneManager
	{
		private static readonly ILog logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		/// <summary>The next scene name that ends the run.</summary>
		private const string ExitSceneName = "Exit";

		private const string ResultName = "nextScene";

		private static Dictionary<string, string> s_graph = new Dictionary<string, string>();
		private static readonly Dictionary<string, IRealTimeScene> s_scenes = new Dictionary<string, IRealTimeScene>();
		private static readonly Dictionary<string, object> s_sceneVariables = new Dictionary<string, object>();

		private static IRealTimeScene s_currentScene;
		private static Dictionary<string, object> s_sceneParams;
		private static bool s_entered;
		private static bool s_running;

		private static bool s_exitRequested;
		private static Dictionary<string, object> s_exitResults;

		/// <summary>Values kept across scenes, read by the graph as Scene.name.</summary>
		public static IDictionary<string, object> SceneVariables
		{
			get { return s_sceneVariables; }
		}

		/// <summary>Reads the graph (UTF-8 text); false, with the reason logged, if it does not parse.</summary>
		public static bool LoadSceneTransitionGraph( byte[] data )
		{
			try
			{
				Dictionary<string, string> graph = new Dictionary<string, string>();
				string section = null;
				using( StringReader reader = new StringReader( Encoding.UTF8.GetString( data ) ) )
				{
					string line;
					while( ( line = reader.ReadLine() ) != null )
					{
						line = line.Trim();
						if( line.Length == 0 || line.StartsWith( "#" ) )
							continue;

						if( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
						{
							section = line.Substring( 1, line.Length - 2 ).Trim();
							graph[section] = string.Empty;
						}
						else if( section == null )
						{
							logger.ErrorFormat( "Scene transition graph: statement before the first [scene]: {0}", line );
							return false;
						}
						else
						{
							graph[section] += line + "\n";
						}
					}
				}

				foreach( KeyValuePair<string, string> pair in graph )
				{
					ScriptEngine engine = Compile( pair.Value, null );
					List<string> errors = new List<string>( engine.LexicalAnalysisErrorMessageList );
					errors.AddRange( engine.SyntaxAnalysisErrorMessageList );
					if( errors.Count > 0 )
					{
						logger.ErrorFormat( "Scene transition graph: [{0}]: {1}", pair.Key, string.Join( " / ", errors.ToArray() ) );
						return false;
					}
				}

				if( graph.Count == 0 )
				{
					logger.Error( "Scene transition graph: no scene." );
					return false;
				}

				s_graph = graph;
				return true;
			}
			catch( Exception e )
			{
				logger.Error( e.ToString() );
				return false;
			}
		}

		/// <summary>Starts the run with the named scene; it is entered at the next frame.</summary>
		public static void Run( string firstScene, Dictionary<string, object> sceneParams )
		{
			s_running = true;
			s_exitRequested = false;
			EnterLater( firstScene, sceneParams );
		}

		/// <summary>Enters a waiting scene and begins its frame; false once the run has ended.</summary>
		public static bool BeginFrame( FrameEvent evt )
		{
			if( !s_running )
				return false;

			if( s_currentScene != null && !s_entered )
			{
				s_entered = true;
				s_currentScene.OnEnter( new SceneEnterEventArgs( s_sceneParams ) );
				TransitIfExitRequested();
			}

			if( s_currentScene != null && s_entered )
			{
				s_currentScene.OnBeginFrame( new SceneFrameEventArgs( evt.timeSinceLastFrame, RequestExit ) );
				TransitIfExitRequested();
			}

			return s_running;
		}

		public static void EndFrame( FrameEvent evt )
		{
			if( s_currentScene != null && s_entered )
			{
				s_currentScene.OnEndFrame( new SceneFrameEventArgs( evt.timeSinceLastFrame, RequestExit ) );
				TransitIfExitRequested();
			}
		}

		/// <summary>Exits the current scene and ends the run; the scenes are made anew by the next run.</summary>
		public static void Terminate()
		{
			if( s_currentScene != null && s_entered )
			{
				s_currentScene.OnExit( new SceneExitEventArgs() );
			}
			s_currentScene = null;
			s_running = false;
			s_exitRequested = false;
			s_scenes.Clear();
			s_sceneVariables.Clear();
		}

		private static void RequestExit( Dictionary<string, object> results )
		{
			s_exitRequested = true;
			s_exitResults = results;
		}

		private static void TransitIfExitRequested()
		{
			if( !s_exitRequested )
				return;

			s_exitRequested = false;
			IRealTimeScene leaving = s_currentScene;
			s_currentScene = null;
			leaving.OnExit( new SceneExitEventArgs() );

			string nextScene = FindNextScene( leaving.Name, s_exitResults );
			logger.InfoFormat( "Scene transition: {0} -> {1}", leaving.Name, nextScene );
			if( nextScene == ExitSceneName )
			{
				s_running = false;
				return;
			}
			EnterLater( nextScene, s_exitResults );
		}

		private static void EnterLater( string sceneName, Dictionary<string, object> sceneParams )
		{
			s_currentScene = GetScene( sceneName );
			s_sceneParams = new Dictionary<string, object>();
			if( sceneParams != null )
			{
				foreach( KeyValuePair<string, object> pair in sceneParams )
				{
					object value = pair.Value;
					if( value is int )
						value = Convert.ToDouble( value );
					s_sceneParams[pair.Key] = value;
				}
			}
			s_entered = false;
		}

		/// <summary>Runs the graph's script of the scene left with the results.</summary>
		private static string FindNextScene( string sceneName, Dictionary<string, object> results )
		{
			string script;
			if( !s_graph.TryGetValue( sceneName, out script ) )
				throw new InvalidOperationException( "Scene transition graph has no scene " + sceneName );

			ScriptEngine engine = Compile( script, results );
			engine.Eval();
			foreach( string message in engine.EvalErrorMessageList )
			{
				logger.Debug( message );
			}

			NameData result = engine.FindNameData( ResultName );
			if( result == NameData.Empty || result.type != "String" || string.IsNullOrEmpty( result.text ) )
				throw new InvalidOperationException( "Scene transition graph gave no next scene for " + sceneName );
			return result.text;
		}

		private static ScriptEngine Compile( string script, Dictionary<string, object> results )
		{
			ScriptEngine engine = new ScriptEngine();
			engine.Initialize();
			engine.AddExternalVariable( "Exit", results ?? new Dictionary<string, object>() );
			engine.AddExternalVariable( "Scene", s_sceneVariables );
			engine.SourceScript = script;
			while( engine.SourceScriptPosition < engine.SourceScript.Length )
			{
				engine.SourceStatement = engine.ExtractStatement();
				engine.LexicalAnalyze();
				engine.SyntaxAnalyze();
			}
			return engine;
		}

		/// <summary>The scene object of the name, made once from the scene class of that name.</summary>
		private static IRealTimeScene GetScene( string sceneName )
		{
			IRealTimeScene scene;
			if( s_scenes.TryGetValue( sceneName, out scene ) )
				return scene;

			foreach( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch( ReflectionTypeLoadException e )
				{
					types = e.Types;
				}
				foreach( Type type in types )
				{
					if( type != null && type.Name == sceneName && !type.IsAbstract && typeof( IRealTimeScene ).IsAssignableFrom( type ) )
					{
						scene = (IRealTimeScene)Activator.CreateInstance( type, true );
						scene.Name = sceneName;
						s_scenes.Add( sceneName, scene );
						return scene;
					}
				}
			}
			throw new InvalidOperationException( "No scene class named " + sceneName );
		}
	}
}
