// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A technique of a material: its passes.</summary>
    public class Technique
    {
        public class PassIterator : Implementation.VectorIterator<Pass>
        {
            internal PassIterator(IEnumerable<Pass> items) : base(items) { }
        }

        private readonly List<Pass> mPasses = new List<Pass>();

        internal Technique(Material parent)
        {
            Parent = parent;
        }

        internal Material Parent { get; private set; }

        /// <summary>Every technique is taken as supported: there is no hardware to check against.</summary>
        public bool IsSupported { get { return true; } }

        internal Pass CreatePass()
        {
            Pass p = new Pass(this);
            mPasses.Add(p);
            return p;
        }

        public ushort NumPasses { get { return (ushort)mPasses.Count; } }

        public Pass GetPass(ushort index)
        {
            if (index >= mPasses.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Index out of bounds.", "Technique::getPass");
            return mPasses[index];
        }

        public PassIterator GetPassIterator() { return new PassIterator(mPasses); }

        internal Technique Clone(Material parent)
        {
            Technique t = new Technique(parent);
            foreach (Pass p in mPasses) t.mPasses.Add(p.Clone(t));
            return t;
        }

        public void SetLightingEnabled(bool enabled) { foreach (Pass p in mPasses) p.LightingEnabled = enabled; }
    }
}
