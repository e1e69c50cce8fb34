// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A colour with red, green, blue and alpha from 0 to 1.</summary>
    [System.Serializable]
    public struct ColourValue
    {
        public float r, g, b, a;

        public ColourValue(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static readonly ColourValue Black = new ColourValue(0, 0, 0);
        internal static readonly ColourValue White = new ColourValue(1, 1, 1);

        public override string ToString() { return "(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }
}
