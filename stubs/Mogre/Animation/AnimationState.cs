// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>The playing state of an animation: time position (wrapped when looping, else clamped), weight, enabled.</summary>
    public class AnimationState
    {
        private float mTimePos;
        private bool mLoop = true;

        internal AnimationState(AnimationStateSet parent, string animName, float timePos, float length, float weight, bool enabled)
        {
            Parent = parent;
            AnimationName = animName;
            Length = length;
            Weight = weight;
            Enabled = enabled;
            TimePosition = timePos;
        }

        public AnimationStateSet Parent { get; private set; }
        public string AnimationName { get; private set; }
        public float Length { get; set; }
        public float Weight { get; set; }
        public bool Enabled { get; set; }

        public bool Loop
        {
            get { return mLoop; }
            set { mLoop = value; }
        }

        public float TimePosition
        {
            get { return mTimePos; }
            set
            {
                mTimePos = value;
                if (mLoop)
                {
                    // A length of zero or less sets the time to 0 here. Ogre wraps with fmod by
                    // the length with no such guard, so a zero length gives NaN there.
                    if (Length > 0f)
                    {
                        mTimePos = mTimePos % Length;
                        if (mTimePos < 0f) mTimePos += Length;
                    }
                    else mTimePos = 0f;
                }
                else
                {
                    if (mTimePos < 0f) mTimePos = 0f;
                    else if (mTimePos > Length) mTimePos = Length;
                }
            }
        }

        public void AddTime(float offset) { TimePosition = mTimePos + offset; }

        public bool HasEnded { get { return mTimePos >= Length && !mLoop; } }
    }

    /// <summary>Iterates animation states by name.</summary>
    public class AnimationStateIterator : Implementation.MapIterator<string, AnimationState>
    {
        internal AnimationStateIterator(IEnumerable<AnimationState> items) : base(Pairs(items, s => s.AnimationName)) { }
    }

    /// <summary>The animation states of an entity or a scene manager, by animation name.</summary>
    public class AnimationStateSet
    {
        private readonly NameMap<AnimationState> mStates = new NameMap<AnimationState>();

        internal AnimationState CreateAnimationState(string animName, float timePos, float length, float weight = 1f, bool enabled = false)
        {
            return mStates.Add(animName, new AnimationState(this, animName, timePos, length, weight, enabled),
                "State for animation named '" + animName + "' already exists.", "AnimationStateSet::createAnimationState");
        }

        internal bool HasAnimationState(string name) { return mStates.Contains(name); }

        internal AnimationState GetAnimationState(string name)
        {
            return mStates.Get(name, "No animation entry found named " + name, "AnimationStateSet::getAnimationState");
        }

        internal void RemoveAnimationState(string name) { mStates.Remove(name); }

        internal void RemoveAllAnimationStates() { mStates.Clear(); }
        internal List<AnimationState> EnabledStates { get { return mStates.Values.FindAll(s => s.Enabled); } }

        public AnimationStateIterator GetAnimationStateIterator() { return new AnimationStateIterator(mStates.Values); }

        /// <summary>Marks the set changed so the next frame applies it again (frames here apply every time).</summary>
        public void _notifyDirty() { }
    }
}
