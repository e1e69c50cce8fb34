namespace LanvoRio.SmallTactics.Visual
{
    /// <summary>
    /// States of the screen fader. The fader writes Standby, Fading and FadingCompleted; the
    /// scenes read the idle state as None, Stopped or FadingIn, which are the same value.
    /// </summary>
    public enum ScreenFaderState
    {
        Standby,
        None = Standby,
        Stopped = Standby,
        FadingIn = Standby,
        Fading,
        FadingCompleted
    }

    public enum ScreenFaderMode
    {
        FadeIn,
        FadeOut
    }

    /// <summary>Where the origin of a generated rectangle lies.</summary>
    public enum GenerateVertexOrigin
    {
        LeftTop,
        LeftBottom,
        Center
    }

    public enum MessageWindowState
    {
        Hidden,
        Showing,
        Showed,
        Hiding
    }
}
