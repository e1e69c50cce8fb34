/*
 * Laser gunner unit: creates its mesh entity with player or computer materials and fills its
 * combat stats from constants, firing LaserBeam bullets.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.Bullets;
using LanvoRio.SmallTactics.Core;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
    /// <summary>
    /// レーザー砲
    /// </summary>
    public class LaserGunner : AbstractMovableUnit
    {
        public override MovableObject CreateVisual(SceneManager sceneManager, string visualUID, MovableUnitSide side)
        {
            Entity entity = sceneManager.CreateEntity(visualUID, "LaserGunner.mesh");
            // Any side other than Player gets the Computer materials; the highlighted material
            // name is stored alongside the normal one.
            if (side == MovableUnitSide.Player)
            {
                MaterialName = "Application/Materials/MovableUnit/Player";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Player/Highlighted";
                entity.SetMaterialName(MaterialName);
            }
            else
            {
                MaterialName = "Application/Materials/MovableUnit/Computer";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Computer/Highlighted";
                entity.SetMaterialName(MaterialName);
            }
            Side = side;
            return entity;
        }

        public override void SetupParameters()
        {
            // Base setup runs first so the values below override whatever it assigns.
            base.SetupParameters();

            BulletType = typeof(LaserBeam);
            MaxHitPoint = HitPoint = Constants.MovableUnit_LaserGunner_MaxHitPoint;
            Speed = Constants.MovableUnit_LaserGunner_MoveSpeed;
            FireInterval = Constants.MovableUnit_LaserGunner_FireInterval;
            ShootRange = Constants.MovableUnit_LaserGunner_ShootRange;
            // Collectable resources are 60% of the production cost, e.g. a cost of 100 gives 60.
            CollectableResources = Constants.MovableUnit_LaserGunner_ProductionResources * 0.6f;
        }

    }
}
