/*
 * Base for a timed explosion effect tied to the unit that caused it. A subclass builds its scene
 * node in CreateVisualAndSceneNode. SetupParameters then records owner, radius and duration, marks
 * the explosion Active and moves the node to the owner's position, so the node must exist before
 * that call. Update is then driven per frame until the subclass sets State to Terminated, after
 * which DestroyVisualAndSceneNode releases what was created.
 */
using System;
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using log4net;
using LogManager = log4net.LogManager;
using System.Reflection;

namespace LanvoRio.SmallTactics.GameObject.Explosions
{
    public abstract class AbstractExplosion
    {
        /// <summary>
        /// Set to Active by SetupParameters; subclasses set it to Terminated when their effect
        /// ends.
        /// </summary>
        private ExplosionState m_state;
        /// <summary>
        /// Radius and duration default to 1 until SetupParameters replaces them.
        /// </summary>
        private float m_radius = 1f;
        private float m_effectDuration = 1f;
        private AbstractMovableUnit m_owner;

        protected static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        protected AbstractExplosion()
        {
        }

        public ExplosionState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public AbstractMovableUnit Owner
        {
            get { return m_owner; }
        }

        public SceneNode SceneNode { get; set; }

        public float Radius
        {
            get { return m_radius; }
        }

        public float EffectDuration
        {
            get { return m_effectDuration; }
        }

        /// <summary>
        /// 各種パラメーターを設定する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="radius"></param>
        /// <param name="duration"></param>
        public virtual void SetupParameters(AbstractMovableUnit owner, float radius, float duration)
        {
            m_owner = owner;
            m_state = ExplosionState.Active;
            m_radius = radius;
            m_effectDuration = duration;

            if (SceneNode == null)
            {
                logger.Error("SceneNode == null.");
            }
            SceneNode.Position = owner.SceneNode.Position;
        }
        
        /// <summary>
        /// SceneNode、爆発用マテリアルを作成する
        /// </summary>
        /// <param name="parentSceneNode"></param>
        /// <param name="visualName"></param>
        public abstract void CreateVisualAndSceneNode(SceneNode parentSceneNode, String visualName);

        public abstract void PlaySound();
        public abstract void Update(float delta);
        
        /// <summary>
        /// このオブジェクトによって作成されたSceneNode、爆発用マテリアルを削除する
        /// </summary>
        public abstract void DestroyVisualAndSceneNode();
    }
}
