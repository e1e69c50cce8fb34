using System;
using System.Collections.Generic;
using Mogre;
using SdlDotNet.Core;
using LanvoRio.SmallTactics.GameObject.MovableUnits;

namespace LanvoRio.SmallTactics.GameObject.Bullets
{
    public class BulletManager
    {
        private static List<AbstractBullet> m_bulletList = new List<AbstractBullet>();
        private static int m_bulletIndex = 0;

        private static List<AbstractBullet> m_destroyList = new List<AbstractBullet>();

        public static AbstractBullet CreateBullet(Type bulletType, AbstractMovableUnit owner, AbstractMovableUnit target)
        {
            SceneNode rootSceneNode = AppContext.OgreWindow.SceneManager.RootSceneNode;

            // A null type yields null and creates nothing.
            if (bulletType == null)
            {
                return null;
            }

            // The type needs a public parameterless constructor and must derive from
            // AbstractBullet.
            AbstractBullet bullet = (AbstractBullet)bulletType.Assembly.CreateInstance(bulletType.FullName);

            m_bulletList.Add(bullet);

            // The running index keeps visual and scene node names unique.
            bullet.CreateVisualAndSceneNode(rootSceneNode, "Bullet_" + m_bulletIndex);
            ++m_bulletIndex;

            bullet.SetupParameters(owner, target);

            // A sound failure must not stop the bullet from being created.
            try
            {
                bullet.PlaySound();
            }
            catch (SdlException)
            { }

            return bullet;
        }

        public static void DestroyTerminatedBullets()
        {
            foreach (AbstractBullet bullet in m_bulletList)
            {
                if (bullet.State == BulletState.Terminated)
                {
                    m_destroyList.Add(bullet);
                }
            }
            foreach (AbstractBullet bullet in m_destroyList)
            {
                bullet.DestroyVisualAndSceneNode();
                m_bulletList.Remove(bullet);
            }
            m_destroyList.Clear();
        }

        public static void DestroyAllBullets()
        {
            foreach (AbstractBullet bullet in m_bulletList)
            {
                bullet.State = BulletState.Terminated;
                bullet.DestroyVisualAndSceneNode();
            }
            m_bulletList.Clear();
        }

        /// <summary>
        /// Update must not create or destroy bullets, since that would modify the list during
        /// iteration.
        /// </summary>
        public static void Update(float delta)
        {
            foreach (AbstractBullet bullet in m_bulletList)
            {
                bullet.Update(delta);
            }
        }
    }
}
