// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mogre
{
    /// <summary>One hit of a ray query: the object and the distance along the ray.</summary>
    public class RaySceneQueryResultEntry
    {
        public float distance;
        public MovableObject movable;
    }

    /// <summary>The hits of a ray query; also walkable with Begin()/End() iterators.</summary>
    public class RaySceneQueryResult : List<RaySceneQueryResultEntry>, IDisposable
    {
        public class Iterator : Implementation.ListIterator<RaySceneQueryResultEntry>
        {
            internal Iterator(RaySceneQueryResult owner, int index) : base(owner, index) { }
        }

        public Iterator Begin() { return new Iterator(this, 0); }
        public Iterator End() { return new Iterator(this, Count); }
        public void Dispose() { }
    }

    /// <summary>Casts a ray against the world bounds of the objects in the scene.</summary>
    public class RaySceneQuery : Implementation.Wrapper
    {
        private readonly SceneManager mParent;

        internal RaySceneQuery(SceneManager parent, Ray ray, uint mask)
        {
            mParent = parent;
            Ray = ray;
            QueryMask = mask;
        }

        internal Ray Ray { get; set; }
        internal uint QueryMask { get; set; }
        internal bool SortByDistance { get; private set; }
        internal ushort MaxResults { get; private set; }

        public void SetSortByDistance(bool sort, ushort maxResults = 0)
        {
            SortByDistance = sort;
            MaxResults = maxResults;
        }

        /// <summary>Objects in the scene matching the mask whose world bounds the ray hits (as Ogre's default query, visible or not).</summary>
        public RaySceneQueryResult Execute()
        {
            RaySceneQueryResult result = new RaySceneQueryResult();
            foreach (MovableObject obj in mParent._allMovableObjects())
            {
                if (!obj.IsInScene || QueryMask == 0) continue;
                Pair<bool, float> hit = Ray.Intersects(obj.GetWorldBoundingBox());
                if (!hit.first) continue;
                RaySceneQueryResultEntry entry = new RaySceneQueryResultEntry();
                entry.distance = hit.second;
                entry.movable = obj;
                result.Add(entry);
            }
            if (SortByDistance)
            {
                List<RaySceneQueryResultEntry> sorted = result.OrderBy(e => e.distance).ToList();
                result.Clear();
                result.AddRange(sorted);
                if (MaxResults > 0 && result.Count > MaxResults) result.RemoveRange(MaxResults, result.Count - MaxResults);
            }
            return result;
        }
    }
}
