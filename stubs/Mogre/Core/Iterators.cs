// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace Mogre.Implementation
{
    /// <summary>
    /// Base of Mogre's iterator classes over a snapshot of keyed values: MoveNext/Current/CurrentKey
    /// as an enumerator, Ogre's HasMoreElements/GetNext/PeekNextValue, and foreach.
    /// </summary>
    public class MapIterator<TKey, TValue> : IEnumerator<TValue>, IEnumerable<TValue>
    {
        private readonly List<KeyValuePair<TKey, TValue>> mItems;
        private int mIndex = -1;

        internal MapIterator(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            mItems = new List<KeyValuePair<TKey, TValue>>(items);
        }

        public bool MoveNext() { return ++mIndex < mItems.Count; }
        public void Reset() { mIndex = -1; }
        public TValue Current { get { return mItems[mIndex].Value; } }
        public TKey CurrentKey { get { return mItems[mIndex].Key; } }
        object IEnumerator.Current { get { return Current; } }

        public IEnumerator<TValue> GetEnumerator()
        {
            foreach (KeyValuePair<TKey, TValue> item in mItems) yield return item.Value;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }

        internal static IEnumerable<KeyValuePair<TKey, TValue>> Pairs(IEnumerable<TValue> values, System.Func<TValue, TKey> key)
        {
            foreach (TValue v in values) yield return new KeyValuePair<TKey, TValue>(key(v), v);
        }
    }

    /// <summary>Base of Mogre's iterator classes over a list (the key is the index).</summary>
    public class VectorIterator<TValue> : MapIterator<int, TValue>
    {
        internal VectorIterator(IEnumerable<TValue> items) : base(Indexed(items)) { }

        private static IEnumerable<KeyValuePair<int, TValue>> Indexed(IEnumerable<TValue> items)
        {
            int i = 0;
            foreach (TValue v in items) yield return new KeyValuePair<int, TValue>(i++, v);
        }
    }

    /// <summary>An STL-style position in a list (Begin()/End(), MoveNext, Value, == and !=).</summary>
    public class ListIterator<T>
    {
        private readonly IList<T> mList;
        private int mIndex;

        internal ListIterator(IList<T> list, int index)
        {
            mList = list;
            mIndex = index;
        }

        public T Value { get { return mList[mIndex]; } }
        public bool MoveNext() { return ++mIndex < mList.Count; }

        public static bool operator ==(ListIterator<T> a, ListIterator<T> b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return a.mList == b.mList && a.mIndex == b.mIndex;
        }

        public static bool operator !=(ListIterator<T> a, ListIterator<T> b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj as ListIterator<T>; }
        public override int GetHashCode() { return mIndex; }
    }
}
