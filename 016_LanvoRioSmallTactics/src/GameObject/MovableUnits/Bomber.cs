/*
 * Defines the bomber unit type. It creates a Bomber.mesh entity with player or computer materials,
 * then loads its stats from Constants on top of the base setup.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.Bullets;
using log4net;
using LanvoRio.SmallTactics.Audio;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits {
    public class Bomber : AbstractMovableUnit {

        /// <summary>
        /// Any side other than Player gets the computer materials. Both the normal and highlighted
        /// material names are stored on the unit along with Side, and the entity starts with the
        /// normal one.
        /// </summary>
        public override MovableObject CreateVisual(SceneManager sceneManager, string visualUID, MovableUnitSide side) {
            Entity entity = sceneManager.CreateEntity(visualUID, "Bomber.mesh");

            if (side == MovableUnitSide.Player) {
                MaterialName = "Application/Materials/MovableUnit/Player";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Player/Highlighted";
                entity.SetMaterialName(MaterialName);
            }
            else {
                MaterialName = "Application/Materials/MovableUnit/Computer";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Computer/Highlighted";
                entity.SetMaterialName(MaterialName);
            }

            Side = side;

            return entity;
        }

        /// <summary>
        /// The base setup runs first so these assignments override it. HitPoint starts full at 200,
        /// and CollectableResources is 1500 × 0.6 = 900.
        /// </summary>
        public override void SetupParameters() {
            base.SetupParameters();
            
            BulletType = typeof(Bomb);
            MaxHitPoint = HitPoint = Constants.MovableUnit_Bomber_MaxHitPoint;
            Speed = Constants.MovableUnit_Bomber_MoveSpeed;
            FireInterval = Constants.MovableUnit_Bomber_FireInterval;
            ShootRange = Constants.MovableUnit_Bomber_ShootRange;
            CollectableResources = Constants.MovableUnit_Bomber_ProductionResources * Constants.MovableUnit_ResourceCollectionRate;
        }
    }
}
