/*
 * When a DamageBoss body touches Terrain, in either order, its UserData is treated as a Laser.
 * While that laser is active, each contact adds one wall hit. Default contact handling runs in
 * every case.
 */
using System;
using IxmeRen;
using MogreNewt;

namespace Valvozo
{
    public class Projectile_Terrain_Callback : ContactCallback
    {

        public Projectile_Terrain_Callback()
            : base()
        {
        }

        public override int UserProcess()
        {
            Body body = null;
            Body body2 = null;

            if (m_body0.Type == (int)MaterialTypes.DamageBoss && m_body1.Type == (int)MaterialTypes.Terrain)
            {
                body = m_body0;
                body2 = m_body1;
            }
            else if (m_body0.Type == (int)MaterialTypes.Terrain && m_body1.Type == (int)MaterialTypes.DamageBoss)
            {
                body = m_body1;
                body2 = m_body0;
            }

            if (body == null || body2 == null)
            {
                return base.UserProcess();
            }

            Laser laser = (Laser)body.UserData;
            if (laser.Active)
            {
                laser.NumWallHits += 1;
                // The first ten contacts are only counted; the eleventh and any later ones call
                // HitSomething(false).
                if (laser.NumWallHits > 10)
                {
                    laser.HitSomething(false);
                }
            }
            return base.UserProcess();
        }
    }
}
