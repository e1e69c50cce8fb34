/*
 * Defines the missile-launcher unit. CreateVisual builds an entity from MissileLauncher.mesh and
 * picks player or computer materials by side, and SetupParameters fills combat stats from the
 * MissileLauncher values that AppForm loaded into Constants from MovableUnitDefs.xml.
 */
using Mogre;
using LanvoRio.Media.Data;
using LanvoRio.SmallTactics.GameObject.Bullets;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	public class MissileLauncher : AbstractMovableUnit
	{
		public override MovableObject CreateVisual( SceneManager sceneManager, string visualUID, MovableUnitSide side )
		{
			Mogre.Entity visual = sceneManager.CreateEntity( visualUID, "MissileLauncher.mesh" );
			
			//Apply material
			if( side == MovableUnitSide.Player )
			{
				// The highlighted material name is only stored here for later use; the visual gets
				// the normal material.
				this.MaterialName = "Application/Materials/MovableUnit/Player";
				this.HighlightedMaterialName = "Application/Materials/MovableUnit/Player/Highlighted";
				visual.SetMaterialName( this.MaterialName );
			}
			else
			{
				// Any side other than Player gets the computer materials.
				this.MaterialName = "Application/Materials/MovableUnit/Computer";
				this.HighlightedMaterialName = "Application/Materials/MovableUnit/Computer/Highlighted";
				visual.SetMaterialName( this.MaterialName );
			}
			this.Side = side;

			return visual;
		}

		public override void SetupParameters()
		{
			base.SetupParameters();

			this.BulletType = typeof( HomingMissile );
			// Hit points start at the maximum.
			this.MaxHitPoint = this.HitPoint = Constants.MovableUnit_MissileLauncher_MaxHitPoint;
			this.Speed = Constants.MovableUnit_MissileLauncher_MoveSpeed;
			this.FireInterval = Constants.MovableUnit_MissileLauncher_FireInterval;
			this.ShootRange = Constants.MovableUnit_MissileLauncher_ShootRange;
			// Collectable resources are 60% of the production cost; for example, a cost of 100
			// gives 60.
			this.CollectableResources = Constants.MovableUnit_MissileLauncher_ProductionResources * 0.6f;
		}
	}
}
