// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A trail following nodes: per-chain colours and widths as set. Nothing is drawn.</summary>
    public class RibbonTrail : MovableObject
    {
        private readonly List<Node> mNodes = new List<Node>();
        private ColourValue[] mInitialColour, mColourChange;
        private float[] mInitialWidth, mWidthChange;

        internal RibbonTrail(string name, uint maxElements, uint numberOfChains) : base(name)
        {
            MaxChainElements = maxElements;
            NumberOfChains = numberOfChains;
            TrailLength = 100f;
            MaterialName = "BaseWhite";
        }

        public override string MovableType { get { return "RibbonTrail"; } }

        public string MaterialName { get; set; }
        public float TrailLength { get; set; }
        public uint MaxChainElements { get; set; }

        internal uint NumberOfChains
        {
            get { return (uint)mInitialColour.Length; }
            set
            {
                mInitialColour = new ColourValue[value];
                mColourChange = new ColourValue[value];
                mInitialWidth = new float[value];
                mWidthChange = new float[value];
                for (int i = 0; i < value; i++) { mInitialColour[i] = ColourValue.White; mInitialWidth[i] = 10f; }
            }
        }

        /// <summary>
        /// Appends without checks. Ogre's addNode throws if the node is already tracked, or if
        /// every chain is already in use (more nodes than NumberOfChains).
        /// </summary>
        public void AddNode(Node n) { mNodes.Add(n); }
        public void RemoveNode(Node n) { mNodes.Remove(n); }

        public void SetInitialColour(uint chainIndex, ColourValue col) { mInitialColour[chainIndex] = col; }
        public void SetColourChange(uint chainIndex, float r, float g, float b, float a) { mColourChange[chainIndex] = new ColourValue(r, g, b, a); }
        public void SetInitialWidth(uint chainIndex, float width) { mInitialWidth[chainIndex] = width; }
        public void SetWidthChange(uint chainIndex, float widthDeltaPerSecond) { mWidthChange[chainIndex] = widthDeltaPerSecond; }
    }
}
