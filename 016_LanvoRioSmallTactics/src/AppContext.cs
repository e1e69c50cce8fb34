using System.Collections.Generic;
using System.Configuration;

namespace LanvoRio.SmallTactics
{
	/// <summary>
	/// What the whole game shares: the one main window, the debug switch and the status of each
	/// stage by id.
	/// </summary>
	public static class AppContext
	{
		private static AppForm s_ogreWindow;
		private static readonly Dictionary<string, StageContext> s_stageContextMap = new Dictionary<string, StageContext>();

		/// <summary>The main window, made on first use (and again once a closed one is disposed).</summary>
		public static AppForm OgreWindow
		{
			get
			{
				if( s_ogreWindow == null || s_ogreWindow.IsDisposed )
				{
					s_ogreWindow = new AppForm();
				}
				return s_ogreWindow;
			}
		}

		public static bool Debug { get; set; }

		/// <summary>Stage status by stage id.</summary>
		public static Dictionary<string, StageContext> StageContextMap
		{
			get { return s_stageContextMap; }
		}

		/// <summary>As many stages are cleared as there are stages.</summary>
		public static bool AllStageCleared
		{
			get
			{
				int numStages = Constants.NumStages;
				if( numStages <= 0 )
					return false;

				int cleared = 0;
				foreach( StageContext context in s_stageContextMap.Values )
				{
					if( context.Cleared )
						cleared++;
				}
				return cleared >= numStages;
			}
		}

		/// <summary>
		/// The resource name of a stage's settings file: the appSettings StageFileName pattern
		/// with {0} as the stage number counted from 1 (index 0 is stage 1).
		/// </summary>
		public static string GetStageSettingsFileName( int index )
		{
			return string.Format( ConfigurationManager.AppSettings[Constants.ConfigKey_StageFileName], index + 1 );
		}
	}

	/// <summary>The status of one stage.</summary>
	public class StageContext
	{
		public string Id { get; set; }

		public bool Cleared { get; set; }
	}
}
