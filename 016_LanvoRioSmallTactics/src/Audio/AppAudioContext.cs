using SdlDotNet.Audio;

namespace LanvoRio.SmallTactics.Audio
{
	/// <summary>The sounds of the game, loaded at start, and the background music now playing.</summary>
	public static class AppAudioContext
	{
		public static Sound LogoGingle { get; set; }
		public static Sound NumberInput { get; set; }
		public static Sound UnitAssigned { get; set; }
		public static Sound LinearBulletFired { get; set; }
		public static Sound MissileFired { get; set; }
		public static Sound BombFired { get; set; }
		public static Sound LaserBeamFired { get; set; }
		public static Sound RailGunFired { get; set; }
		public static Sound MovableUnitExploded { get; set; }
		public static Sound FortressExploded { get; set; }

		/// <summary>The scene's background music; the scene closes it when it exits.</summary>
		public static Sound Bgm { get; set; }

		/// <summary>Silences the background music as the screen fades out.</summary>
		public static void FadeOut()
		{
			if( Bgm != null )
			{
				Bgm.Volume = 0;
			}
		}
	}
}

namespace LanvoRio.SmallTactics.Audio.PlayImpl
{
	/// <summary>Holds the namespace the bullets import; nothing is in it.</summary>
	internal static class PlayImplNamespace
	{
	}
}
