/*
 * Spends player resources on one productivity step and sets the production speed from the grade.
 */
using LanvoRio.SmallTactics.GameObject.Production;

namespace LanvoRio.SmallTactics.GameObject.Upgrade
{
    public class ProductivityUpgrade : IUpgrade
    {
        public bool DoUpgrade(int grade)
        {
            // Grade 2 reads the first cost entry, so grade must be at least 2; a failed check
            // changes nothing and returns false.
            if ((PlayerSideContext.ResourceQuantity >= Constants.Upgrade_Productivity_RequiredResources[grade - 2]) &&
                (PlayerSideContext.Productivity < Constants.Upgrade_Productivity_MaxValue))
            {
                PlayerSideContext.ResourceQuantity -= Constants.Upgrade_Productivity_RequiredResources[grade - 2];
                PlayerSideContext.Productivity++;

                // Grade 2 gives 1.3, grade 3 gives 1.6.
                ProductionManager.SetProductionSpeed(1 + ((grade - 1) * 0.3F));

                return true;
            }

            return false;
        }
    }
}
