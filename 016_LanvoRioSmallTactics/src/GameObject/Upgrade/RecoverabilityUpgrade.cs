/*
 * Spends resources to raise the recoverability level by one, up to a fixed maximum.
 */
namespace LanvoRio.SmallTactics.GameObject.Upgrade
{
    public class RecoverabilityUpgrade : IUpgrade
    {
        public bool DoUpgrade(int grade)
        {
            // Costs are indexed from grade 2, so grade 2 reads entry 0. Both conditions must hold,
            // or nothing changes.
            if (PlayerSideContext.ResourceQuantity >= Constants.Upgrade_Recoverability_RequiredResources[grade-2] &&
                PlayerSideContext.Recoveravility < Constants.Upgrade_Recoverability_MaxValue)
            {
                PlayerSideContext.ResourceQuantity -= Constants.Upgrade_Recoverability_RequiredResources[grade - 2];
                PlayerSideContext.Recoveravility += 1;

                return true;
            }

            return false;
        }
    }
}
