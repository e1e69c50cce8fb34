// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An animation: a length and node/vertex tracks keyed by handle.</summary>
    public class Animation
    {
        public enum InterpolationMode { IM_LINEAR, IM_SPLINE }

        public class NodeTrackIterator : Implementation.MapIterator<ushort, NodeAnimationTrack>
        {
            internal NodeTrackIterator(IEnumerable<KeyValuePair<ushort, NodeAnimationTrack>> items) : base(items) { }
        }

        public class VertexTrackIterator : Implementation.MapIterator<ushort, VertexAnimationTrack>
        {
            internal VertexTrackIterator(IEnumerable<KeyValuePair<ushort, VertexAnimationTrack>> items) : base(items) { }
        }

        private readonly SortedDictionary<ushort, NodeAnimationTrack> mNodeTracks = new SortedDictionary<ushort, NodeAnimationTrack>();
        private readonly SortedDictionary<ushort, VertexAnimationTrack> mVertexTracks = new SortedDictionary<ushort, VertexAnimationTrack>();

        internal Animation(string name, float length)
        {
            Name = name;
            Length = length;
            mInterpolationMode = DefaultInterpolationMode;
        }

        public static InterpolationMode DefaultInterpolationMode { get; set; }

        private InterpolationMode mInterpolationMode;

        public string Name { get; private set; }
        public float Length { get; set; }
        internal InterpolationMode GetInterpolationMode() { return mInterpolationMode; }
        public void SetInterpolationMode(InterpolationMode im) { mInterpolationMode = im; }

        public NodeAnimationTrack CreateNodeTrack(ushort handle, Node node = null)
        {
            if (mNodeTracks.ContainsKey(handle))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM, "Node track with the specified handle " + handle + " already exists", "Animation::createNodeTrack");
            NodeAnimationTrack track = new NodeAnimationTrack(this, handle, node);
            mNodeTracks.Add(handle, track);
            return track;
        }

        public ushort NumNodeTracks { get { return (ushort)mNodeTracks.Count; } }
        public NodeTrackIterator GetNodeTrackIterator() { return new NodeTrackIterator(mNodeTracks); }

        public VertexAnimationTrack CreateVertexTrack(ushort handle, VertexAnimationType animType)
        {
            if (mVertexTracks.ContainsKey(handle))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM, "Vertex track with the specified handle " + handle + " already exists", "Animation::createVertexTrack");
            VertexAnimationTrack track = new VertexAnimationTrack(this, handle, animType);
            mVertexTracks.Add(handle, track);
            return track;
        }

        public ushort NumVertexTracks { get { return (ushort)mVertexTracks.Count; } }
        public VertexTrackIterator GetVertexTrackIterator() { return new VertexTrackIterator(mVertexTracks); }

        /// <summary>The nodes the node tracks move.</summary>
        internal IEnumerable<Node> AnimatedNodes
        {
            get { foreach (NodeAnimationTrack t in mNodeTracks.Values) if (t.AssociatedNode != null) yield return t.AssociatedNode; }
        }

        internal IEnumerable<NodeAnimationTrack> NodeTracks { get { return mNodeTracks.Values; } }

        /// <summary>Applies every node track at the time with the weight.</summary>
        internal void Apply(float timePos, float weight = 1f)
        {
            // Only the node tracks are applied here, so vertex tracks are stored but never take
            // effect. Ogre's Animation::apply applies its vertex and numeric tracks as well.
            foreach (NodeAnimationTrack t in mNodeTracks.Values) t.Apply(timePos, weight);
        }
    }
}
