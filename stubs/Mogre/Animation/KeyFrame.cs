// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A key frame at a time of a track.</summary>
    public class KeyFrame
    {
        internal KeyFrame(float time) { Time = time; }

        internal float Time { get; private set; }
    }

    /// <summary>A node key frame: translation, rotation and scale relative to the node's initial state.</summary>
    public class TransformKeyFrame : KeyFrame
    {
        internal TransformKeyFrame(float time) : base(time)
        {
            Translate = Vector3.ZERO;
            Rotation = Quaternion.IDENTITY;
            Scale = Vector3.UNIT_SCALE;
        }

        public Vector3 Translate { get; set; }
        internal Quaternion Rotation { get; set; }
        public Vector3 Scale { get; set; }
    }

    /// <summary>A pose key frame: pose indices with their influence.</summary>
    public class VertexPoseKeyFrame : KeyFrame
    {
        private readonly List<KeyValuePair<ushort, float>> mRefs = new List<KeyValuePair<ushort, float>>();

        internal VertexPoseKeyFrame(float time) : base(time) { }

        public void AddPoseReference(ushort poseIndex, float influence)
        {
            mRefs.Add(new KeyValuePair<ushort, float>(poseIndex, influence));
        }

        /// <summary>Changes a reference's influence (adds the reference when missing).</summary>
        public void UpdatePoseReference(ushort poseIndex, float influence)
        {
            int i = mRefs.FindIndex(r => r.Key == poseIndex);
            if (i < 0) AddPoseReference(poseIndex, influence);
            else mRefs[i] = new KeyValuePair<ushort, float>(poseIndex, influence);
        }

        /// <summary>The references (pose index, influence) in order.</summary>
        internal IList<KeyValuePair<ushort, float>> PoseReferences { get { return mRefs; } }
    }
}
