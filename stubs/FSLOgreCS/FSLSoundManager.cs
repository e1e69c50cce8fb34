// Plain stand-in for the FSLOgreCS sound library (OpenAL sound for Ogre) so the project's code
// runs here: sounds can be made and played; nothing is heard.
using Mogre;

namespace FSLOgreCS
{
    /// <summary>The sound system, heard from a camera.</summary>
    public class FSLSoundManager
    {
        private static FSLSoundManager sInstance;

        public static FSLSoundManager Instance { get { return sInstance ?? (sInstance = new FSLSoundManager()); } }

        public void InitializeSound(Camera listener) { }

        /// <summary>A sound heard the same everywhere.</summary>
        public FSLSoundObject CreateAmbientSound(string soundFile, string name, bool loop) { return new FSLSoundObject(); }

        /// <summary>A sound that sits on a scene node.</summary>
        public FSLSoundObject CreateSoundEntity(string soundFile, SceneNode node, string name, bool loop) { return new FSLSoundObject(); }

        /// <summary>Per frame the sounds would follow their nodes and the listener.</summary>
        public bool FrameStarted(FrameEvent evt) { return true; }
    }

    public class FSLSoundObject
    {
        internal FSLSoundObject() { }

        public void Play() { }
    }
}
