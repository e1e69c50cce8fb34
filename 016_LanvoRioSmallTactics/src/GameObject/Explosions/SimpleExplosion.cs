/*
 * Expanding shock-wave explosion whose mesh grows and fades from white through yellow and red to
 * transparent over its duration. Each instance clones a shared bomb material, recolours that clone
 * every frame, and on destroy unloads it along with the entity and scene node.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.Audio;
using log4net;

namespace LanvoRio.SmallTactics.GameObject.Explosions
{
    public class SimpleExplosion : AbstractExplosion
    {
        private float m_colorR = 1f;
        private float m_colorG = 1f;
        private float m_colorB = 1f;
        private float m_colorA = 1f;

        private float m_effectTimer;

        private static int m_materialIndex = 0;
        private MaterialPtr m_materialPtr;

        public override void CreateVisualAndSceneNode(SceneNode parentSceneNode, string visualName)
        {
            MaterialPtr copyMtPtr = (MaterialPtr)MaterialManager.Singleton.GetByName(Constants.Material_Bomb);

            Entity e = parentSceneNode.Creator.CreateEntity(visualName + "_Explosion", "BombShockWave.mesh");
            // Cloning under a name numbered by the static counter gives this explosion its own
            // material, so Update recolours it without affecting other explosions.
            m_materialPtr = (MaterialPtr)copyMtPtr.Clone("Application/Explosion" + m_materialIndex);
            m_materialIndex++;
            e.SetMaterialName(m_materialPtr.Name);
            SceneNode node = parentSceneNode.CreateChildSceneNode();
            node.AttachObject(e);
            SceneNode = node;
        }

        /// <summary>
        /// 各種パラメーターを設定する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="radius"></param>
        /// <param name="duration"></param>
        public override void SetupParameters(AbstractMovableUnit owner, float radius, float duration)
        {
            base.SetupParameters(owner, radius, duration);
        }

        public override void PlaySound()
        {
            if (Owner is Fortress)
            {
                AppAudioContext.FortressExploded.Play();
            }
            else
            {
                AppAudioContext.MovableUnitExploded.Play();
            }
        }

        public override void Update(float delta)
        {
            // The check runs before the timer advances, so the frame that reaches the duration is
            // still drawn and termination happens on the next call.
            if (m_effectTimer >= EffectDuration)
            {
                State = ExplosionState.Terminated;
                return;
            }
            m_effectTimer += delta;

            float rate = m_effectTimer / EffectDuration;
            // Scale grows linearly with the elapsed fraction and is flattened vertically: radius
            // 10 at rate 0.5 gives scale (5, 2.5, 5).
            float r2 = rate * Radius;
            SceneNode.SetScale(r2, r2 / 2f, r2);

            // Colour stages by rate: at 0.2, G is 0.7 and B 0.4; at 0.5, G is 0.25 and B 0; at
            // 0.8, R is about 0.58 with G and B 0.
            if (rate < 0.33f)
            {
                m_colorR = 1f;
                m_colorG = 1f - rate * 1.5f;
                m_colorB = 1f - rate * 3f;
            }
            else if(rate < 0.66f)
            {
                m_colorR = 1f;
                m_colorG = 1f - rate * 1.5f;
                m_colorB = 0f;
            }
            else
            {
                m_colorR = 1f - (rate - 0.66f) * 3f;
                m_colorG = 0f;
                m_colorB = 0f;
            }
            // Alpha falls linearly from 1 to 0 as rate goes from 0 to 1.
            m_colorA = 1f - rate;

            m_materialPtr.SetDiffuse(m_colorR, m_colorG, m_colorB, m_colorA);
            m_materialPtr.SetAmbient(m_colorR, m_colorG, m_colorB);
        }

        public override void DestroyVisualAndSceneNode()
        {
            // Index 0 is the single entity attached in CreateVisualAndSceneNode; it is detached
            // and destroyed before the node is removed from its parent.
            MovableObject movableObject = SceneNode.GetAttachedObject(0);
            SceneNode.DetachObject(movableObject);
            SceneNode.Creator.DestroyEntity(movableObject as Entity);
            MaterialManager.Singleton.Unload(m_materialPtr.Name);
            m_materialPtr = null;
            SceneNode.ParentSceneNode.RemoveAndDestroyChild(SceneNode.Name);
            SceneNode = null;
        }
    }
}
