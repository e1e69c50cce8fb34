// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>Base of the resource managers: a registry of resources by name.</summary>
    public class ResourceManager
    {
        public class ResourceMapIterator : Implementation.MapIterator<ulong, ResourcePtr>
        {
            internal ResourceMapIterator(IEnumerable<ResourcePtr> items) : base(Pairs(items, r => r.Handle)) { }
        }

        private readonly NameMap<ResourcePtr> mResources = new NameMap<ResourcePtr>();

        internal T Register<T>(T res) where T : ResourcePtr
        {
            mResources.Add(res.Name, res, "Resource with the name " + res.Name + " already exists.", "ResourceManager::add");
            return res;
        }

        /// <summary>The resource of that name, or null.</summary>
        internal ResourcePtr Find(string name) { return mResources.Find(name); }

        public bool ResourceExists(string name) { return Find(name) != null; }
        public ResourceMapIterator GetResourceIterator() { return new ResourceMapIterator(mResources.Values); }

        public void Remove(string name) { mResources.Remove(name); }

        public void Unload(string name)
        {
            ResourcePtr res = Find(name);
            if (res != null) res.Unload();
        }

        public void ReloadAll() { foreach (ResourcePtr res in mResources.Values) if (res.IsLoaded) { res.Unload(); res.Load(); } }
        public void UnloadUnreferencedResources() { }

        public ulong MemoryUsage
        {
            get
            {
                ulong total = 0;
                foreach (ResourcePtr res in mResources.Values) if (res.IsLoaded) total += res.Size;
                return total;
            }
        }

        /// <summary>Removes the resources of a group (when the group is cleared or destroyed).</summary>
        internal void RemoveGroup(string group)
        {
            foreach (ResourcePtr res in mResources.Values)
                if (res.Group == group) mResources.Remove(res.Name);
        }
    }
}
