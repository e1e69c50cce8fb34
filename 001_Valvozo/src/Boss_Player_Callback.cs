/*
 * Reacts to contact between a body of type BigPlayer and one of type Boss, in either order, by
 * calling HitPlayer on the Boss object stored in the boss body's UserData. Every other pairing
 * goes straight to the base class.
 */
using Mogre;
using MogreNewt;
using IxmeRen;
namespace Valvozo
{
    /// <summary>
    /// contact callback that tells a boss when it touches the player
    /// </summary>
    public class Boss_Player_Callback : ContactCallback
    {
        /// <summary>
        /// CALLBACK FUNCTION
        /// </summary>
        public Boss_Player_Callback()
        {
        }

        public override int UserProcess()
        {
            Body p1 = null;
            Body p2 = null;
            // Sorts the pair so p1 is the player body and p2 the boss body, whichever slot each
            // arrived in.
            if (m_body0.Type == (int)CollisionTypes.BigPlayer && m_body1.Type == (int)CollisionTypes.Boss)
            {
                p1 = m_body0;
                p2 = m_body1;
            }
            else
                if (m_body0.Type == (int)CollisionTypes.Boss && m_body1.Type == (int)CollisionTypes.BigPlayer)
                {
                    p1 = m_body1;
                    p2 = m_body0;
                }
            if (p1 == null || p2 == null)
                return base.UserProcess();
            Boss boss = (Boss)p2.UserData;

            boss.HitPlayer();

            return base.UserProcess();
        }
    }
}
