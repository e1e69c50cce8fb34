/*
 * Handles contacts between boss lasers (FireEnemy bodies) and the player. UserProcess finds which
 * body is the laser and which the player, in either order, then applies the damage through
 * PlayerValvozo.Health and Laser.HitSomething. Any other pairing goes to the base handling.
 */
using MogreNewt;
using IxmeRen;

namespace Valvozo
{
    /// <summary>
    /// A boss's laser that reaches the player costs it the laser's damage in life blocks and is
    /// used up.
    /// </summary>
    public class BossProjectile_Player_Callback : ContactCallback
    {
        public BossProjectile_Player_Callback()
        {
        }

        public override int UserProcess()
        {
            Body laserBody = null;
            Body playerBody = null;
            if (m_body0.Type == (int)MaterialTypes.FireEnemy && m_body1.Type == (int)MaterialTypes.Player)
            {
                laserBody = m_body0;
                playerBody = m_body1;
            }
            else if (m_body0.Type == (int)MaterialTypes.Player && m_body1.Type == (int)MaterialTypes.FireEnemy)
            {
                laserBody = m_body1;
                playerBody = m_body0;
            }
            if (laserBody == null || playerBody == null)
                return base.UserProcess();

            Laser laser = (Laser)laserBody.UserData;
            if (laser.Active)
            {
                ((PlayerValvozo)playerBody.UserData).Health -= (int)laser.Damage;
                laser.HitSomething();
            }
            // Returning 0 drops the contact, so the laser never pushes the player.
            return 0;
        }
    }
}
