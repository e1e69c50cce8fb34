// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A compositor as declared by a .compositor script.</summary>
    internal class Compositor : ResourcePtr
    {
        internal Compositor(string name, string group) : base(name, group) { }
    }

    /// <summary>A compositor added to a viewport's chain; it only holds whether it is enabled.</summary>
    public class CompositorInstance : Implementation.Wrapper
    {
        internal CompositorInstance(Compositor compositor)
        {
            Compositor = compositor;
        }

        internal Compositor Compositor { get; private set; }
        internal bool Enabled { get; set; }
    }

    /// <summary>Compositors by name, and the chain of compositor instances of each viewport.</summary>
    public class CompositorManager : ResourceManager
    {
        private static CompositorManager sSingleton;
        private readonly Dictionary<Viewport, List<CompositorInstance>> mChains = new Dictionary<Viewport, List<CompositorInstance>>();

        internal CompositorManager() { sSingleton = this; }

        public static CompositorManager Singleton { get { return sSingleton ?? new CompositorManager(); } }

        internal Compositor GetByName(string name) { return (Compositor)Find(name); }

        internal Compositor Create(string name, string group) { return Register(new Compositor(name, group)); }

        private List<CompositorInstance> Chain(Viewport vp)
        {
            List<CompositorInstance> chain;
            if (!mChains.TryGetValue(vp, out chain)) mChains[vp] = chain = new List<CompositorInstance>();
            return chain;
        }

        /// <summary>Adds the named compositor to the viewport's chain (at addPosition, -1 = end); null when no such compositor.</summary>
        public CompositorInstance AddCompositor(Viewport vp, string compositor, int addPosition = -1)
        {
            Compositor comp = GetByName(compositor);
            if (comp == null) return null;
            List<CompositorInstance> chain = Chain(vp);
            CompositorInstance inst = new CompositorInstance(comp);
            if (addPosition < 0 || addPosition > chain.Count) chain.Add(inst);
            else chain.Insert(addPosition, inst);
            return inst;
        }

        public void SetCompositorEnabled(Viewport vp, string compositor, bool value)
        {
            CompositorInstance inst = Chain(vp).Find(i => i.Compositor.Name == compositor);
            if (inst != null) inst.Enabled = value;
        }
    }
}
