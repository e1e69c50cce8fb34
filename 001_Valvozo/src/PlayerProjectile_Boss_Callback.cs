using MogreNewt;
using IxmeRen;

namespace Valvozo
{
    /// <summary>
    /// A player's laser that reaches a boss hurts it by the laser's damage and is used up.
    /// </summary>
    public class PlayerProjectile_Boss_Callback : ContactCallback
    {
        public PlayerProjectile_Boss_Callback()
        {
        }

        public override int UserProcess()
        {
            Body laserBody = null;
            Body bossBody = null;
            if (m_body0.Type == (int)MaterialTypes.FireNew && m_body1.Type == (int)MaterialTypes.Boss)
            {
                laserBody = m_body0;
                bossBody = m_body1;
            }
            else if (m_body0.Type == (int)MaterialTypes.Boss && m_body1.Type == (int)MaterialTypes.FireNew)
            {
                laserBody = m_body1;
                bossBody = m_body0;
            }
            if (laserBody == null || bossBody == null)
                return base.UserProcess();

            Laser laser = (Laser)laserBody.UserData;
            Boss boss = (Boss)bossBody.UserData;
            // The laser passes through: it hides itself, so it must not push the boss.
            if (laser.Active && !boss.Dead)
            {
                boss.HitByLaser(laser.Damage);
                laser.HitSomething();
            }
            return 0;
        }
    }
}
