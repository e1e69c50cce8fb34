/*
 * Holds a list of ProductProportion_RangeExpression entries and no other state.
 */
using System.Collections.Generic;

namespace LanvoRio.SmallTactics.GameObject
{
    /// <summary>
    /// 生産物の比率の中で繰り返し登場する場合を処理するためのクラス
    /// </summary>
    public class ProductProportion
    {
        public List<ProductProportion_RangeExpression> RangeExpressionList = new List<ProductProportion_RangeExpression>();
    }
}
