// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>
    /// Objects by name, in the order they were added. Adding a name that is taken, or getting a
    /// name that is missing, raises the Ogre error (ERR_DUPLICATE_ITEM / ERR_ITEM_NOT_FOUND).
    /// </summary>
    internal class NameMap<T> where T : class
    {
        private readonly Dictionary<string, T> mItems = new Dictionary<string, T>();
        private readonly List<T> mOrder = new List<T>();

        internal T Add(string name, T item, string duplicateDescription, string source)
        {
            if (mItems.ContainsKey(name))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM, duplicateDescription, source);
            mItems.Add(name, item);
            mOrder.Add(item);
            return item;
        }

        internal T Get(string name, string missingDescription, string source)
        {
            T item = Find(name);
            if (item == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, missingDescription, source);
            return item;
        }

        internal T Find(string name)
        {
            T item;
            return name != null && mItems.TryGetValue(name, out item) ? item : null;
        }

        internal bool Contains(string name) { return name != null && mItems.ContainsKey(name); }

        internal bool Remove(string name)
        {
            T item = Find(name);
            if (item == null) return false;
            mItems.Remove(name);
            mOrder.Remove(item);
            return true;
        }

        internal void Clear()
        {
            mItems.Clear();
            mOrder.Clear();
        }

        internal int Count { get { return mOrder.Count; } }
        internal T this[int index] { get { return mOrder[index]; } }

        /// <summary>The items in order (a copy, so callers may remove while walking it).</summary>
        internal List<T> Values { get { return new List<T>(mOrder); } }
    }
}
