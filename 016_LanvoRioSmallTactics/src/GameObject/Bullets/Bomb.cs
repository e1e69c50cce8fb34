/*
 * Bomb builds on LinearBullet's visual and setup, then swaps in the bomb's billboard material,
 * overrides power, speed and range, and plays its own firing sound.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.Audio;

namespace LanvoRio.SmallTactics.GameObject.Bullets {
    /// <summary>
    /// The Bomber's shot: flies straight like LinearBullet, with the bomb's material, sound and
    /// statistics.
    /// </summary>
    public class Bomb : LinearBullet {
        public override void CreateVisualAndSceneNode(SceneNode parentSceneNode, string visualName) {
            base.CreateVisualAndSceneNode(parentSceneNode, visualName);

            // Relies on the base having put an offset child node first, with a BillboardSet as its
            // first attached object.
            SceneNode offsetSceneNode = SceneNode.GetChild(0) as SceneNode;
            ((BillboardSet)offsetSceneNode.GetAttachedObject(0)).MaterialName = Constants.Material_Bomb;
        }

        public override void SetupParameters(AbstractMovableUnit owner, AbstractMovableUnit target) {
            base.SetupParameters(owner, target);

            AttackPoint = Constants.Bullet_Bomb_Power;
            Speed = Constants.Bullet_Bomb_Speed;
            TravelRange = Constants.Bullet_Bomb_TravelRange;

            // Re-aimed at the bomb's own Speed, e.g. target 3 units along x from owner, Speed 10,
            // gives velocity (10, 0, 0).
            Velocity = (target.SceneNode.Position - owner.SceneNode.Position).NormalisedCopy * Speed;
        }

        public override void PlaySound() {
            AppAudioContext.BombFired.Play();
        }
    }
}
