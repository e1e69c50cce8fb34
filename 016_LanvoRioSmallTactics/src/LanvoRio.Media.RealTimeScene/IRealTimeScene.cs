namespace LanvoRio.Media.RealTimeScene
{
	/// <summary>
	/// A scene run by RealTimeSceneManager: entered, called at the beginning and end of each
	/// frame until it asks to exit, then exited. One object per scene name is kept and entered
	/// again each time the scene comes round.
	/// </summary>
	public interface IRealTimeScene
	{
		string Name { get; set; }

		void OnEnter( SceneEnterEventArgs e );

		void OnBeginFrame( SceneFrameEventArgs e );

		void OnEndFrame( SceneFrameEventArgs e );

		void OnExit( SceneExitEventArgs e );
	}
}
