// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A named resource of a group, registered with its manager.</summary>
    public class Resource : Implementation.Wrapper
    {
        private static ulong sNextHandle = 1;

        private readonly string mName;
        private readonly string mGroup;

        internal Resource(string name, string group)
        {
            mName = name;
            mGroup = group;
            Handle = sNextHandle++;
            Origin = "";
        }

        public string Name { get { return mName; } }
        public string Group { get { return mGroup; } }
        internal ulong Handle { get; private set; }

        /// <summary>The script (file name) that declared the resource; empty for resources made in code.</summary>
        public string Origin { get; internal set; }

        internal bool IsLoaded { get; private set; }
        internal virtual uint Size { get { return 0; } }

        internal void Load() { IsLoaded = true; }
        internal void Unload() { IsLoaded = false; }
    }

    /// <summary>The handle callers hold on a resource; here it is the resource itself.</summary>
    public class ResourcePtr : Resource
    {
        internal ResourcePtr(string name, string group) : base(name, group) { }
    }
}
