/*
 * BulletManager.DestroyTerminatedBullets removes bullets whose state is Terminated; Active ones
 * stay.
 */
namespace LanvoRio.SmallTactics.GameObject.Bullets
{
    public enum BulletState
    {
        Active,
        Terminated
    }
}
