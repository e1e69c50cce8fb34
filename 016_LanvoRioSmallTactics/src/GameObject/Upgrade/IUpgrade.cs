namespace LanvoRio.SmallTactics.GameObject.Upgrade
{
    /// <summary>An upgrade bought from an upgrade button.</summary>
    public interface IUpgrade
    {
        /// <summary>Raises the upgrade to the grade; false when it cannot be bought.</summary>
        bool DoUpgrade(int grade);
    }
}
