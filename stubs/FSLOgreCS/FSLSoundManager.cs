// Plain stand-in for the FSLOgreCS sound library (OpenAL sound for Ogre) so the project's code
// runs here: sounds are made and keep their settings; nothing is played.
using Mogre;

namespace FSLOgreCS
{
    /// <summary>The sound system, heard from a camera.</summary>
    public class FSLSoundManager
    {
        private static FSLSoundManager sInstance;

        public static FSLSoundManager Instance { get { return sInstance ?? (sInstance = new FSLSoundManager()); } }

        internal Camera Listener { get; private set; }

        public void InitializeSound(Camera listener) { Listener = listener; }

        /// <summary>A sound heard the same everywhere.</summary>
        public FSLSoundObject CreateAmbientSound(string soundFile, string name, bool loop)
        {
            return new FSLSoundObject(soundFile, name, loop, null);
        }

        /// <summary>A sound that sits on a scene node.</summary>
        public FSLSoundObject CreateSoundEntity(string soundFile, SceneNode node, string name, bool loop)
        {
            return new FSLSoundObject(soundFile, name, loop, node);
        }

        /// <summary>Per frame the sounds would follow their nodes and the listener; nothing is heard here.</summary>
        public bool FrameStarted(FrameEvent evt) { return true; }
    }

    public class FSLSoundObject
    {
        internal FSLSoundObject(string file, string name, bool loop, SceneNode node)
        {
            File = file;
            Name = name;
            Loop = loop;
            Node = node;
        }

        internal string File { get; private set; }
        internal string Name { get; private set; }
        internal bool Loop { get; private set; }
        internal SceneNode Node { get; private set; }

        public void Play() { }
    }
}
