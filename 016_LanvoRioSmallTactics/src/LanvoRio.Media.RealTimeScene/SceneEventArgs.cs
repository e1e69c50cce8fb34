using System;
using System.Collections.Generic;

namespace LanvoRio.Media.RealTimeScene
{
	/// <summary>What a scene is entered with.</summary>
	public class SceneEnterEventArgs : EventArgs
	{
		private readonly Dictionary<string, object> m_sceneParams;

		public SceneEnterEventArgs( Dictionary<string, object> sceneParams )
		{
			m_sceneParams = sceneParams;
		}

		/// <summary>Values handed on by the previous scene; numbers are doubles.</summary>
		public Dictionary<string, object> SceneParams
		{
			get { return m_sceneParams; }
		}
	}

	/// <summary>One frame of a scene; the scene leaves by calling Exit.</summary>
	public class SceneFrameEventArgs : EventArgs
	{
		private readonly float m_deltaSinceLastFrame;
		private readonly Action<Dictionary<string, object>> m_exit;

		public SceneFrameEventArgs( float deltaSinceLastFrame, Action<Dictionary<string, object>> exit )
		{
			m_deltaSinceLastFrame = deltaSinceLastFrame;
			m_exit = exit;
		}

		/// <summary>Seconds since the last frame.</summary>
		public float DeltaSinceLastFrame
		{
			get { return m_deltaSinceLastFrame; }
		}

		/// <summary>
		/// Leaves the scene at the end of this call. The results (null for none) pick the next
		/// scene through the scene transition graph and are handed on to it.
		/// </summary>
		public void Exit( Dictionary<string, object> results )
		{
			m_exit( results );
		}
	}

	/// <summary>A scene being left.</summary>
	public class SceneExitEventArgs : EventArgs
	{
	}
}
