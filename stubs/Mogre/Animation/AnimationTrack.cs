// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A track of key frames ordered by time.</summary>
    public class AnimationTrack
    {
        internal readonly List<KeyFrame> mKeyFrames = new List<KeyFrame>();

        internal AnimationTrack(Animation parent, ushort handle)
        {
            Parent = parent;
            Handle = handle;
        }

        internal Animation Parent { get; private set; }
        internal ushort Handle { get; private set; }
        public ushort NumKeyFrames { get { return (ushort)mKeyFrames.Count; } }

        internal T AddKeyFrame<T>(T kf) where T : KeyFrame
        {
            int at = mKeyFrames.FindLastIndex(k => k.Time <= kf.Time) + 1;
            mKeyFrames.Insert(at, kf);
            return kf;
        }

        /// <summary>
        /// The key frames around a time (wrapping past the last one to the first, as Ogre does) and
        /// the position between them from 0 to 1.
        /// </summary>
        internal float GetKeyFramesAtTime(float timePos, out KeyFrame keyFrame1, out KeyFrame keyFrame2)
        {
            float length = Parent.Length;
            if (timePos > length && length > 0f) timePos = timePos % length;
            int i = mKeyFrames.FindIndex(k => k.Time >= timePos);
            float t2;
            if (i < 0)
            {
                keyFrame2 = mKeyFrames[0];
                t2 = length + keyFrame2.Time;
                i = mKeyFrames.Count - 1;
            }
            else
            {
                keyFrame2 = mKeyFrames[i];
                t2 = keyFrame2.Time;
                if (i > 0 && timePos < mKeyFrames[i].Time) i--;
            }
            keyFrame1 = mKeyFrames[i];
            float t1 = keyFrame1.Time;
            return t1 == t2 ? 0f : (timePos - t1) / (t2 - t1);
        }
    }

    /// <summary>A track that moves a node between transform key frames.</summary>
    public class NodeAnimationTrack : AnimationTrack
    {
        internal NodeAnimationTrack(Animation parent, ushort handle, Node node) : base(parent, handle)
        {
            AssociatedNode = node;
        }

        public Node AssociatedNode { get; set; }

        public TransformKeyFrame CreateNodeKeyFrame(float timePos) { return AddKeyFrame(new TransformKeyFrame(timePos)); }

        /// <summary>The transform at a time: linear, or a Catmull-Rom spline through the keys (IM_SPLINE).</summary>
        internal void GetInterpolatedKeyFrame(float timePos, TransformKeyFrame result)
        {
            KeyFrame a, b;
            float t = GetKeyFramesAtTime(timePos, out a, out b);
            TransformKeyFrame k1 = (TransformKeyFrame)a, k2 = (TransformKeyFrame)b;
            if (t == 0f)
            {
                result.Translate = k1.Translate;
                result.Rotation = k1.Rotation;
                result.Scale = k1.Scale;
                return;
            }
            // Rotation is always slerped along the shortest path here, in both modes. Ogre nlerps
            // by default (RIM_LINEAR), slerps only under RIM_SPHERICAL, and in IM_SPLINE mode
            // follows a rotation spline through the keys.
            result.Rotation = Quaternion.Slerp(t, k1.Rotation, k2.Rotation, true);
            if (Parent.GetInterpolationMode() == Animation.InterpolationMode.IM_SPLINE && mKeyFrames.Count > 2)
            {
                int i = mKeyFrames.IndexOf(k1);
                result.Translate = Spline(i, t, k => k.Translate);
                result.Scale = Spline(i, t, k => k.Scale);
            }
            else
            {
                result.Translate = k1.Translate + (k2.Translate - k1.Translate) * t;
                result.Scale = k1.Scale + (k2.Scale - k1.Scale) * t;
            }
        }

        private Vector3 Spline(int i, float t, System.Func<TransformKeyFrame, Vector3> value)
        {
            int n = mKeyFrames.Count;
            System.Func<int, Vector3> p = j => value((TransformKeyFrame)mKeyFrames[System.Math.Max(0, System.Math.Min(n - 1, j))]);
            int next = (i + 1) % n;
            Vector3 p1 = p(i), p2 = p(next);
            Vector3 m1 = (p(i + 1) - p(i - 1)) * 0.5f;
            Vector3 m2 = (p(next + 1) - p(next - 1)) * 0.5f;
            float t2 = t * t, t3 = t2 * t;
            return p1 * (2 * t3 - 3 * t2 + 1) + m1 * (t3 - 2 * t2 + t) + p2 * (-2 * t3 + 3 * t2) + m2 * (t3 - t2);
        }

        /// <summary>Moves the node by the interpolated key, weighted (the node is reset to its initial state first by the caller).</summary>
        internal void ApplyToNode(Node node, float timePos, float weight = 1f)
        {
            if (mKeyFrames.Count == 0 || node == null) return;
            TransformKeyFrame kf = new TransformKeyFrame(timePos);
            GetInterpolatedKeyFrame(timePos, kf);
            node.Translate(kf.Translate * weight);
            node.Rotate(weight == 1f ? kf.Rotation : Quaternion.Slerp(weight, Quaternion.IDENTITY, kf.Rotation, true));
            Vector3 scale = kf.Scale;
            if (scale != Vector3.UNIT_SCALE && weight != 1f) scale = Vector3.UNIT_SCALE + (scale - Vector3.UNIT_SCALE) * weight;
            node.Scale(scale);
        }

        internal void Apply(float timePos, float weight = 1f) { ApplyToNode(AssociatedNode, timePos, weight); }
    }

    public enum VertexAnimationType { VAT_NONE = 0, VAT_MORPH = 1, VAT_POSE = 2 }

    /// <summary>A track of pose or morph key frames of one vertex target.</summary>
    public class VertexAnimationTrack : AnimationTrack
    {
        internal VertexAnimationTrack(Animation parent, ushort handle, VertexAnimationType type) : base(parent, handle)
        {
            AnimationType = type;
        }

        public VertexAnimationType AnimationType { get; private set; }

        public VertexPoseKeyFrame CreateVertexPoseKeyFrame(float timePos) { return AddKeyFrame(new VertexPoseKeyFrame(timePos)); }
        public VertexPoseKeyFrame GetVertexPoseKeyFrame(ushort index) { return (VertexPoseKeyFrame)mKeyFrames[index]; }
    }
}
