/*
 * Plain settings holder; its ProductProportion is created with each instance, so it starts
 * non-null.
 */
namespace LanvoRio.SmallTactics.GameObject
{
    public class CriticalLevelDesc
    {
        public float HpUpperLimitPercent;
        public float MeanProductionInterval;
        public float Duration;
        public ProductProportion ProductProportion = new ProductProportion();
    }
}
