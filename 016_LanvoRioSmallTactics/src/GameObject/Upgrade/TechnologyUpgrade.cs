/*
 * Spends player resources to raise Technology by one, failing when resources are short or
 * Technology is already at its maximum.
 */
namespace LanvoRio.SmallTactics.GameObject.Upgrade
{
    public class TechnologyUpgrade : IUpgrade
    {
        public bool DoUpgrade(int grade)
        {
            // Costs start at grade 2: grade 2 reads index 0, grade 5 index 3.
            if (PlayerSideContext.ResourceQuantity >= Constants.Upgrade_Technoloty_RequiredResources[grade - 2] &&
                PlayerSideContext.Technology < Constants.Upgrade_Technology_MaxValue)
            {
                PlayerSideContext.ResourceQuantity -= Constants.Upgrade_Technoloty_RequiredResources[grade - 2];
                PlayerSideContext.Technology++;
                return true;
            }
            return false;
        }
    }
}
