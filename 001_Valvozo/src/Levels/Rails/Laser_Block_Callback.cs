/*
 * Contact callback for a player laser meeting a rails obstacle. The body with the FireNew material
 * type is the laser and the other body is a RailsEnemy. If both are active, the enemy is told
 * where it was hit and the laser explodes and hides. Contacts without a FireNew body go straight
 * to base processing.
 */
using System;
using MogreNewt;
using IxmeRen;

namespace Valvozo.Levels.Rails
{
    ///
    /// Laser_Block_Callback - occurs when a laser hits an obstacle
    /// 
    public class Laser_Block_Callback : ContactCallback
    {
        public Laser_Block_Callback()
            : base()
        {
        }

        public override int UserProcess()
        {
            Body mBlock = null, mLaser = null;

            // If both bodies are FireNew, body1 is taken as the laser.
            if (m_body1.Type == (int)MaterialTypes.FireNew)
            {
                mBlock = m_body0;
                mLaser = m_body1;
            }
            else if (m_body0.Type == (int)MaterialTypes.FireNew)
            {
                mBlock = m_body1;
                mLaser = m_body0;
            }

            if (mBlock == null || mLaser == null)
            {
                return base.UserProcess();
            }

            // Casts without checking, so the other body's UserData must be a RailsEnemy for every
            // material pair using this callback.
            RailsEnemy block = (RailsEnemy)mBlock.UserData;
            Laser laser = (Laser)mLaser.UserData;

            // Both flags clear on a hit, so further contacts of the same pair do nothing.
            if (block.Active && laser.Active)
            {
                block.ProjectileHit(base.ContactPosition);
                laser.HitSomething();
            }

            return base.UserProcess();
        }
    }
}
