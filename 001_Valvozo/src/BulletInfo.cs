using IxmeRen;

namespace Valvozo
{
    /// <summary>What kind of shot a body is, as its body type.</summary>
    public class BulletInfo
    {
        public enum BulletType
        {
            /// <summary>The player's laser.</summary>
            LASER = MaterialTypes.FireNew,
        }
    }
}
