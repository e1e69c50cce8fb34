/*
 * Plain holder pairing an integer technology value with a StaticControl button.
 */
using LanvoRio.SmallTactics.UI;

namespace LanvoRio.SmallTactics.GameObject.Upgrade {
    public class TechnologyAndButtonPair {
        public int Technology;
        public StaticControl Button;
    }
}
