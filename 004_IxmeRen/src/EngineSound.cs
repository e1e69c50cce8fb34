using System;
using System.Collections.Generic;
using Mogre;

namespace IxmeRen
{
    /// <summary>
    /// Sound management and library for IxmeRen
    /// </summary>
    public class EngineSound
    {
        #region Nested types

        /// <summary>
        /// Represents an audio file containing filename and id
        /// </summary>
        public struct AudioInfo
        {
            public string ID;
            public string Filename;

            public AudioInfo( string id, string filename )
            {
                ID = id;
                Filename = filename;
            }

            /// <summary>
            /// Gets the id of this instance
            /// </summary>
            /// <returns>the id</returns>
            public override string ToString()
            {
                return ID;
            }
        }

        #endregion Nested types

        #region Member variables

        /// <summary>
        /// FMOD system
        /// </summary>
        private FMOD.System system;
        /// <summary>
        /// Sounds accessed by id
        /// </summary>
        private Dictionary<string, CEPair<FMOD.Sound, List<FMOD.Channel>>> sounds;
        /// <summary>
        /// Music accessed by id
        /// </summary>
        private Dictionary<string, CEPair<FMOD.Sound, List<FMOD.Channel>>> music;
        /// <summary>
        /// Number of sounds loaded
        /// </summary>
        private uint soundCount;
        /// <summary>
        /// Currently playing music (null if nothing playing)
        /// </summary>
        private CEPair<string, FMOD.Channel> currentMusic;
        /// <summary>
        /// Whether or not the sound object was initialized
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Music filenames accessed by id
        /// </summary>
        private List<AudioInfo> musicFiles;
        /// <summary>
        /// Sound filenames accessed by id
        /// </summary>
        private List<AudioInfo> soundFiles;
        /// <summary>
        /// Mute
        /// </summary>
        private bool mute;

        #endregion Member variables

        #region Properties and Events

        public FMOD.System System
        {
            get { return system; }
        }

        public bool Initialized
        {
            get { return initialized; }
        }

        public List<AudioInfo> MusicFiles
        {
            get { return musicFiles; }
        }

        public List<AudioInfo> SoundFiles
        {
            get { return soundFiles; }
        }

        public bool Mute
        {
            get
            {
                return mute;
            }
            set
            {
                mute = value;
            }
        }

        #endregion Properties and Events

        #region Constructors

        /// <summary>
        /// Creates the EngineSound instance but doesn't initialize
        /// </summary>
        public EngineSound()
        {
            system = null;
            currentMusic = null;

            sounds = new Dictionary<string, CEPair<FMOD.Sound, List<FMOD.Channel>>>();
            music = new Dictionary<string, CEPair<FMOD.Sound, List<FMOD.Channel>>>();

            musicFiles = new List<AudioInfo>();
            soundFiles = new List<AudioInfo>();

            soundCount = 0;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Releases all sounds & music and clears all stored names and ids
        /// </summary>
        public void Clear()
        {
            // Channels are stopped before their sounds are released.
            StopMusic();
            StopAllSounds();

            foreach (CEPair<FMOD.Sound, List<FMOD.Channel>> pair in sounds.Values)
                pair.First.release();
            foreach (CEPair<FMOD.Sound, List<FMOD.Channel>> pair in music.Values)
                pair.First.release();

            soundFiles.Clear();
            musicFiles.Clear();
            sounds.Clear();
            music.Clear();
            
            soundCount = 0;
            currentMusic = null;
        }

        /// <summary>
        /// Disposes the FMOD AudioSystem
        /// </summary>
        public void Dispose()
        {
            // Closes the system but does not release it, and leaves the loaded sounds as they are.
            if (system != null)
                FMODErrorCheck(system.close());
        }

        /// <summary>
        /// Initializes the sound library
        /// </summary>
        /// <param name="maxChannels">Max sounds to be played at once</param>
        /// <returns>true if successful</returns>
        public unsafe bool Initialize(int maxChannels)
        {
            uint version = 0;

            FMOD.RESULT result = FMOD.Factory.System_Create(ref system);
            if (!FMODErrorCheck(result))  return false;

            result = system.getVersion(ref version);
            if (!FMODErrorCheck(result))  return false;
            // An older runtime is only logged, and initialization goes on anyway.
            if (version < FMOD.VERSION.number)
            {
                CEDebug.WriteLine("FMOD: You are using an old version of FMOD " + version.ToString("X") + ".  This program requires " + FMOD.VERSION.number.ToString("X") + ".");
            }
            
            result = system.init(maxChannels, FMOD.INITFLAG.NORMAL, (IntPtr)null);
            if (!FMODErrorCheck(result))  return false;

            initialized = true;

            return true;
        }

        /// <summary>
        /// Loads a song from the file system
        /// </summary>
        /// <param name="id">Name to reference this song</param>
        /// <param name="filename">File to open</param>
        /// <param name="loopMode">Song repeat mode</param>
        /// <returns>Id of song file</returns>
        public int LoadMusic(string id, string filename, bool loopMode)
        {
            // Uses the resource group named General.
            return LoadMusic(id, filename, "General", loopMode);
        }

        /// <summary>
        /// Loads a song from the file system
        /// </summary>
        /// <param name="id">Name to reference this song</param>
        /// <param name="filename">File to open</param>
        /// <param name="resourceGroup">The resource group to retrieve the file from</param>
        /// <param name="loopMode">Song repeat mode</param>
        /// <returns>Id of song file</returns>
        public int LoadMusic(string id, string filename, string resourceGroup, bool loopMode)
        {
            bool found = false;
            foreach (AudioInfo info in musicFiles)
			{
				if (info.ID == id)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				musicFiles.Add(new AudioInfo(id, filename));
			}

            FMOD.Sound newSong = null;

            filename = Functions.GetResourcePath(resourceGroup, filename);

            // The path lookup returns null for an unknown file, and that is reported as -1.
            if ( filename == null )
				return -1;

            if ( !FMODErrorCheck( system.createSound( filename, FMOD.MODE.HARDWARE, ref newSong ) ) )
                return -1;
        

            if (loopMode)
                newSong.setMode(FMOD.MODE.LOOP_NORMAL);
            else
                newSong.setMode(FMOD.MODE.LOOP_OFF);

            CEPair<FMOD.Sound, List<FMOD.Channel>> newPair = new CEPair<FMOD.Sound, List<FMOD.Channel>>();
            newPair.First = newSong;
            newPair.Second = new List<FMOD.Channel>();

            // add music and data
            music.Add(id, newPair);

            // The returned number is not a key; later calls still use the string id.
            return (int)(soundCount++);
        }

        /// <summary>
        /// Releases an existing song
        /// </summary>
        /// <param name="id">Id of the song to release</param>
        /// <returns>true if successful</returns>
        public bool UnloadMusic(string id)
        {
            // return if doesn't exist
            if ( !music.ContainsKey( id ) )
                return false;

            // if it is the current song, stop it
            if (currentMusic != null && currentMusic.First == id)
                StopMusic();

            // release and remove
            music[id].First.release();
            // Its channel list is dropped with the entry, without stopping those channels.
            music.Remove(id);

            return true;
        }

        /// <summary>
        /// Plays an existing song
        /// </summary>
        /// <param name="id">Id of the song to play</param>
        /// <returns>true if successful</returns>
        public bool PlayMusic(string id)
        {
            return PlayMusic(id, 1);
        }

        /// <summary>
        /// Plays an existing song
        /// </summary>
        /// <param name="id">Id of the song to play</param>
        /// <param name="volume">Volume to play at 0-1</param>
        /// <returns>true if successful</returns>
        public bool PlayMusic(string id, float volume)
        {
            if (mute)
                return false;

            // music is never null after construction, so this check always passes.
            if (music != null)
            {
                // return if it doesn't exist
                if (!music.ContainsKey(id))
                    return false;

                // if it is the current song, return
                if (currentMusic != null)
                {
                    // Asking for the song already playing leaves it running and returns false.
                    if (currentMusic.First == id)
                        return false;

                    StopMusic();
                }

                // play sound and add to channel list
                FMOD.Channel tempChannel = null;
                // Starts paused so volume and priority are set before anything is heard.
                if (!FMODErrorCheck(system.playSound(FMOD.CHANNELINDEX.FREE, music[id].First, true, ref tempChannel)))
                    return false;

                // set sound parameters
                if (!FMODErrorCheck(tempChannel.setVolume(volume)))
                    return false;
                if (!FMODErrorCheck(tempChannel.setPaused(false)))
                    return false;

                // 0 is the highest priority for playback
                if (!FMODErrorCheck(tempChannel.setPriority(0)))
                    return false;
                

                // set current song and add to channel list
                currentMusic = new CEPair<string, FMOD.Channel>(id, tempChannel);
                music[id].Second.Add(tempChannel);
            }

            return true;
        }

        /// <summary>
        /// Gets the first matching channel used for the specified music id
        /// </summary>
        /// <param name="id">The id of the music</param>
        /// <returns>null if not found</returns>
        public FMOD.Channel GetMusicChannel(string id)
        {
            if (music != null)
            {
                // return if it doesn't exist
                if (!music.ContainsKey(id))
                    return null;

                //check for active channels that match
                if (music[id].Second.Count > 0)
                {
                    // Returns the oldest tracked channel, which may already have finished.
                    return music[id].Second[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the music's current position in milliseconds
        /// </summary>
        /// <returns>0 if no music is playing</returns>
        public uint GetMusicPosition()
        {
            uint position = 0; // in ms
            if (currentMusic == null)
                return 0;

            currentMusic.Second.getPosition(ref position, FMOD.TIMEUNIT.MS);

            return position;
        }

        /// <summary>
        /// Gets the music's length in milliseconds
        /// </summary>
        /// <returns>max value if no music is playing</returns>
        public uint GetMusicLength()
        {
            uint length = 0; // in ms
            if (currentMusic == null)
                return uint.MaxValue;

            // Only valid while the current id is still in music; UnloadMusic stops first to keep
            // this true.
            music[currentMusic.First].First.getLength(ref length, FMOD.TIMEUNIT.MS);

            return length;
        }

        /// <summary>
        /// Stops the currently playing music
        /// </summary>
        public void StopMusic()
        {
            if (currentMusic != null)
            {
                // The channel is stopped first, then removed from its song's list, then the pair
                // is dropped.
                currentMusic.Second.stop();
                music[currentMusic.First].Second.Remove(currentMusic.Second);
                currentMusic.Second = null;
                currentMusic = null;
            }
        }

        /// <summary>
        /// Loads a sound effect from the file system
        /// </summary>
        /// <param name="id">Name to reference this sound effect</param>
        /// <param name="filename">File to open</param>
        /// <param name="loopMode">Sound repeat mode</param>
        /// <returns>Id of song file</returns>
        public int LoadSound( string id, string filename, bool loopMode )
        {
            return LoadSound(id, filename, "General", loopMode);
        }
        
        /// <summary>
        /// Loads a sound effect from the file system
        /// </summary>
        /// <param name="id">Name to reference this sound effect</param>
        /// <param name="filename">File to open</param>
        /// <param name="resourceGroup">The resource group to retrieve the file from</param>
        /// <param name="loopMode">Sound repeat mode</param>
        /// <returns>Id of song file</returns>
        public int LoadSound(string id, string filename, string resourceGroup, bool loopMode)
        {
            bool found = false;
            foreach (AudioInfo info in soundFiles)
			{
				if (info.ID == id)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				soundFiles.Add(new AudioInfo(id, filename));
			}

            FMOD.Sound newSound = null;

            // Unlike LoadMusic, a null path is passed straight to FMOD, which reports the error.
            filename = Functions.GetResourcePath(resourceGroup, filename);

            if ( !FMODErrorCheck( system.createSound( filename, FMOD.MODE.HARDWARE, ref newSound ) ) )
                return -1;

            if (loopMode)
                newSound.setMode(FMOD.MODE.LOOP_NORMAL);
            else
                newSound.setMode(FMOD.MODE.LOOP_OFF);

            CEPair<FMOD.Sound, List<FMOD.Channel>> newPair = new CEPair<FMOD.Sound, List<FMOD.Channel>>();
            newPair.First = newSound;
            newPair.Second = new List<FMOD.Channel>();

            // add music and data
            sounds.Add(id, newPair);

            return (int)(soundCount++);
        }

        /// <summary>
        /// Releases an existing sound
        /// </summary>
        /// <param name="id">Id of the sound to release</param>
        /// <returns>true if successful</returns>
        public bool UnloadSound(string id)
        {
            // return if doesn't exist
            if ( !sounds.ContainsKey( id ) )
                return false;

            // release and remove
            sounds[id].First.release();
            // Clears tracking but does not stop its channels.
            sounds[id].Second.Clear();
            sounds.Remove( id );

            return true;
        }

        /// <summary>
        /// Plays an existing sound
        /// </summary>
        /// <param name="id">Id of the sound to play</param>
        /// <returns>true if successful</returns>
        public bool PlaySound(string id)
        {
            if (mute)
                return false;

            FMOD.Channel tempChannel = null;
            // The id must exist, or the dictionary indexer throws. Plays unpaused at the sound's
            // default volume.
            if (!FMODErrorCheck(system.playSound(FMOD.CHANNELINDEX.FREE, sounds[id].First, false, ref tempChannel)))
                    return false;

            // add to channel
            sounds[id].Second.Add(tempChannel);

            return true;
        }

        /// <summary>
        /// Plays an existing sound
        /// </summary>
        /// <param name="id">Id of the sound to play</param>
        /// <param name="volume">Volume to play at 0-1</param>
        /// <returns>true if successful</returns>
        public bool PlaySound( string id, float volume )
        {
            if (mute)
                return false;

            FMOD.Channel tempChannel = null;
            // Starts paused so the volume applies before playback.
            if ( !FMODErrorCheck( system.playSound( FMOD.CHANNELINDEX.FREE, sounds[id].First, true, ref tempChannel ) ) )
                return false;

            // set sound parameters
            if ( !FMODErrorCheck( tempChannel.setVolume( volume ) ) )
                return false;
            if ( !FMODErrorCheck( tempChannel.setPaused( false ) ) )
                return false;

            // add to channel
            sounds[id].Second.Add( tempChannel );

            return true;
        }

        /// <summary>
        /// Stops the currently playing sound
        /// </summary>
        public void StopSound(string id)
        {
            // Throws if the id is unknown.
            foreach (FMOD.Channel chan in sounds[id].Second)
            {
                chan.stop();
            }
            sounds[id].Second.Clear();
        }

        /// <summary>
        /// Stop all sounds
        /// </summary>
        public void StopAllSounds()
        {
            foreach ( CEPair<FMOD.Sound, List<FMOD.Channel>> pair in sounds.Values )
            {
                foreach (FMOD.Channel chan in pair.Second)
                {
                    chan.stop();
                }
                pair.Second.Clear();
            }
        }

        /// <summary>
        /// Performs error checking on result
        /// </summary>
        /// <param name="result">FMOD result to check</param>
        private static bool FMODErrorCheck( FMOD.RESULT result )
        {
            if ( result != FMOD.RESULT.OK )
            {
                CEDebug.WriteLine( "FMOD: " + result + " - " + FMOD.Error.String( result ) );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Plays an existing music or sound
        /// </summary>
        /// <param name="id">Id of the music/sound to play</param>
        public void PlayAudio( string id )
        {
            if ( music.ContainsKey( id ) )
                PlayMusic( id );
            else if ( sounds.ContainsKey( id ) )
                PlaySound( id );
        }

        /// <summary>
        /// Stops the currently playing music or sound
        /// </summary>
        public void StopAudio( string id )
        {
            // Any music id stops whatever music is playing, not just that one.
            if ( music.ContainsKey( id ) )
                StopMusic();
            else if ( sounds.ContainsKey( id ) )
                StopSound( id );
        }

        /// <summary>
        /// Stops all music and sound
        /// </summary>
        public void StopAllAudio()
        {
            StopAllSounds();
            StopMusic();
        }

        #endregion Methods
    }
}
