/*
 * Lets a laser damage a rock on contact: it finds which of the two touching bodies is a laser,
 * treats the other body as a Rock, and applies the laser's damage only while the rock is active.
 */
using System;

using MogreNewt;

namespace Valvozo.Levels.Volcano {
    public class RockProjectileCallback : ContactCallback {
        public RockProjectileCallback()
            : base() {
        }

        /// <summary>
        /// Called when two bodies come in contact.
        /// </summary>
        /// <returns>Collision result</returns>
        public override int UserProcess() {
            Body laserBody = null;
            Body rockBody = null;

            if (m_body0.Type == (int)BulletInfo.BulletType.LASER) {
                laserBody = m_body0;
                rockBody = m_body1;
            } else if (m_body1.Type == (int)BulletInfo.BulletType.LASER) {
                rockBody = m_body0;
                laserBody = m_body1;
            }

            // Neither body is a laser, so nothing is damaged; in every case the base result is
            // returned.
            if (rockBody == null || laserBody == null) {
                return base.UserProcess();
            }

            Rock rock = (Rock)rockBody.UserData;

            if (rock.Active) {
                Laser laser = (Laser)laserBody.UserData;
                rock.HitByLaser(laser.Damage);
                laser.HitSomething();
            }

            return base.UserProcess();
        }
    }
}
