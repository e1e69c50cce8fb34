/*
 * A Newton contact callback that detects a rock meeting the boss: the body with the BossWeapon
 * collision type is taken as the boss, and the other body as the rock. Only a rock whose Shot flag
 * is set triggers HitBoss, and contact handling is then left to the base callback.
 */
using System;
using MogreNewt;
using IxmeRen;
using Mogre;

namespace Valvozo.Levels.Volcano
{
    public class RockBossCallback : ContactCallback
    {
        public RockBossCallback() : base() {  }

        public override int UserProcess()
        {
            Body rockBody = null;
            Body bossBody = null;

            if (m_body0.Type == (uint)CollisionTypes.BossWeapon)
            {
                bossBody = m_body0;
                rockBody = m_body1;
            }
            else if (m_body1.Type == (uint)CollisionTypes.BossWeapon)
            {
                rockBody = m_body0;
                bossBody = m_body1;
            }

            // Contacts with no BossWeapon body go straight to the base callback.
            if (rockBody == null || bossBody == null)
                return base.UserProcess();

            Rock rock = (Rock)rockBody.UserData;
            if (rock.Shot)
            {
                rock.HitBoss();
            }


            return base.UserProcess();
        }
    }
}
