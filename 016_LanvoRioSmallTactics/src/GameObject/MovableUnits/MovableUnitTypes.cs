namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
    /// <summary>
    /// Units write Active and Terminated; the bullets read a live target as Alive or Normal,
    /// which are the same value as Active.
    /// </summary>
    public enum MovableUnitState
    {
        Active,
        Alive = Active,
        Normal = Active,
        Terminated
    }

    public enum MovableUnitSide
    {
        Player,
        Computer
    }

    public enum MovableUnitMovingState
    {
        Standby,
        Moving,
        Paused
    }

    public enum MovableUnitActionPattern
    {
        MoveAndAttack,
        PauseAndAttack
    }
}
