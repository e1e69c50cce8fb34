/*
 * Enums for the states of a stage, the end roll scene and the preview image holder, and the
 * animation modes of that holder.
 */
namespace LanvoRio.SmallTactics.Scene
{
    public enum StageState
    {
        /// <summary>
        /// Value 0, so the default of an unset StageState field.
        /// </summary>
        Running,
        ComputerSideFortressExploding,
        PlayerSideFortressExploding,
        Paused,
        StageCleared_MessageShowing,
        StageFailed_MessageShowing,
        FadingOutAndExit
    }

    public enum EndRollSceneState
    {
        Starting,
        Running,
        FadingOutToTitleScene
    }

    public enum PreviewImageHolderState
    {
        Standby,
        Animating
    }

    public enum PreviewImageHolderAnimationMode
    {
        None,
        CenterToLeft,
        CenterToRight,
        LeftToCenter,
        RightToCenter
    }
}
