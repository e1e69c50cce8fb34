// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An overlay: a Z-order, visibility, scroll/rotation and its 2D containers and 3D nodes.</summary>
    public class Overlay : Implementation.Wrapper
    {
        private readonly List<OverlayContainer> m2DElements = new List<OverlayContainer>();
        private bool mVisible;

        internal Overlay(string name)
        {
            Name = name;
            Origin = "";
        }

        internal string Name { get; private set; }
        internal string Origin { get; set; }
        public ushort ZOrder { get; set; }
        internal float ScrollX { get; private set; }
        internal float ScrollY { get; private set; }

        public void Show() { mVisible = true; }
        public void Hide() { mVisible = false; }
        public bool IsVisible { get { return mVisible; } }

        public void Add2D(OverlayContainer cont)
        {
            if (!m2DElements.Contains(cont)) m2DElements.Add(cont);
            cont.ParentOverlay = this;
        }

        /// <summary>The 2D containers (a copy).</summary>
        internal List<OverlayContainer> Elements2D { get { return new List<OverlayContainer>(m2DElements); } }

        public void SetScroll(float x, float y) { ScrollX = x; ScrollY = y; }
    }
}
