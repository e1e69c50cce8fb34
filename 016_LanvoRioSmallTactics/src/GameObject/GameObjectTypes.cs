namespace LanvoRio.SmallTactics.GameObject
{
    /// <summary>Kinds of map chip; the chip definitions name them by the words Map reads.</summary>
    public enum MapChipType
    {
        Way,
        Wall,
        ComputerSideFortress,
        ComputerSideAssignmentPoint,
        PlayerSideFortress,
        PlayerSideAssignmentPoint
    }

    /// <summary>The side a gauge bar grows from.</summary>
    public enum GaugeBarDirection
    {
        Left,
        Right
    }
}
