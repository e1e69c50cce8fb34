/*
 * Pairs a target unit Type with a lower and an upper float limit.
 */
using System;

namespace LanvoRio.SmallTactics.GameObject
{
    public class ProductProportion_RangeExpression
    {
        public Type TargetMovableUnitType;
        public float LowerLimit;
        public float UpperLimit;
    }
}
