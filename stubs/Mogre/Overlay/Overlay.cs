// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An overlay: a Z-order, visibility, scroll and its 2D containers.</summary>
    public class Overlay : Implementation.Wrapper
    {
        private readonly List<OverlayContainer> m2DElements = new List<OverlayContainer>();
        private bool mVisible;

        internal Overlay(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
        public ushort ZOrder { get; set; }
        internal float ScrollX { get; private set; }
        internal float ScrollY { get; private set; }

        public void Show() { mVisible = true; }
        public void Hide() { mVisible = false; }
        public bool IsVisible { get { return mVisible; } }

        public void Add2D(OverlayContainer cont)
        {
            if (!m2DElements.Contains(cont)) m2DElements.Add(cont);
        }

        public void SetScroll(float x, float y) { ScrollX = x; ScrollY = y; }
    }
}
