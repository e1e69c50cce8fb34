// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An integer rectangle given by its edges.</summary>
    public struct Rect
    {
        public int left, top, right, bottom;

        public Rect(int l, int t, int r, int b) { left = l; top = t; right = r; bottom = b; }
    }
}
