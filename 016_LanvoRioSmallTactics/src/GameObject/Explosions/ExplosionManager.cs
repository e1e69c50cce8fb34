/*
 * Static registry of live explosions. CreateExplosion instantiates, shows, configures and sounds
 * an explosion and keeps it in m_explosionList; Update advances every listed explosion;
 * DestroyTerminatedExplosions removes those whose State has become Terminated. Update removes
 * nothing itself, so callers need both Update and DestroyTerminatedExplosions each frame.
 */
using System;
using System.Collections.Generic;
using Mogre;
using SdlDotNet.Core;
using LanvoRio.SmallTactics.GameObject.MovableUnits;

namespace LanvoRio.SmallTactics.GameObject.Explosions
{
    public class ExplosionManager
    {
        private static List<AbstractExplosion> m_explosionList = new List<AbstractExplosion>();
        /// <summary>
        /// Only ever increments, so each explosion's scene objects get a distinct name, even after
        /// DestroyAllExplosions.
        /// </summary>
        private static int m_explosionIndex = 0;

        private static List<AbstractExplosion> m_destroyList = new List<AbstractExplosion>();

        public static AbstractExplosion CreateExplosion(Type explosionType, AbstractMovableUnit owner, float radius, float duration)
        {
            SceneNode rootSceneNode = AppContext.OgreWindow.SceneManager.RootSceneNode;

            AbstractExplosion explosion = null;
            if (explosionType != null)
            {
                // Creation by reflection needs a public parameterless constructor in the type's
                // own assembly.
                explosion = (AbstractExplosion)explosionType.Assembly.CreateInstance(explosionType.FullName);
            }
            else
            {
                return null;
            }

            m_explosionList.Add(explosion);

            explosion.CreateVisualAndSceneNode(rootSceneNode, "Explosion_" + m_explosionIndex);
            ++m_explosionIndex;

            explosion.SetupParameters(owner, radius, duration);

            // An SdlException from playback is swallowed, so an audio failure never prevents the
            // explosion from being returned.
            try
            {
                // 初期化時点での状態を音で表現する
                explosion.PlaySound();
            }
            catch (SdlException)
            { }

            return explosion;
        }

        public static void DestroyTerminatedExplosions()
        {
            foreach (AbstractExplosion explosion in m_explosionList)
            {
                if (explosion.State == ExplosionState.Terminated)
                {
                    // Terminated explosions are collected first and removed in a second loop,
                    // because removing from m_explosionList inside its own foreach would throw
                    // InvalidOperationException.
                    m_destroyList.Add(explosion);
                }
            }
            foreach (AbstractExplosion explosion in m_destroyList)
            {
                explosion.DestroyVisualAndSceneNode();
                m_explosionList.Remove(explosion);
            }
            m_destroyList.Clear();
        }

        public static void DestroyAllExplosions()
        {
            foreach (AbstractExplosion explosion in m_explosionList)
            {
                explosion.State = ExplosionState.Terminated;
                explosion.DestroyVisualAndSceneNode();
            }
            m_explosionList.Clear();
        }

        public static void Update(float delta)
        {
            foreach (AbstractExplosion explosion in m_explosionList)
            {
                explosion.Update(delta);
            }
        }
    }
}
