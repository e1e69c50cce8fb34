/*
 * Two states for an explosion, Active or Terminated, like the bullets' states.
 */
namespace LanvoRio.SmallTactics.GameObject.Explosions
{
    public enum ExplosionState
    {
        Active,
        Terminated
    }
}
