namespace LanvoRio.SmallTactics.Visual
{
	/// <summary>The screen fader and message window the scenes share.</summary>
	public static class AppVisualContext
	{
		private static readonly ScreenFader s_screenFader = new ScreenFader();

		public static MessageWindow MessageWindow { get; set; }

		public static ScreenFader ScreenFader
		{
			get { return s_screenFader; }
		}

		/// <summary>Starts fading the screen in from black, whatever the fader did before.</summary>
		public static void BeginFadeIn()
		{
			BeginFading( ScreenFaderMode.FadeIn, Constants.Visual_FadeInDuration );
		}

		/// <summary>Starts fading the screen out to black, whatever the fader did before.</summary>
		public static void BeginFadeOut()
		{
			BeginFading( ScreenFaderMode.FadeOut, Constants.Visual_FadeOutDuration );
		}

		private static void BeginFading( ScreenFaderMode mode, float duration )
		{
			s_screenFader.Reset();
			s_screenFader.Mode = mode;
			s_screenFader.Duration = duration;
			s_screenFader.BeginFading();
		}
	}
}
