// Plain stand-in for the FMOD Ex C# wrapper and its native sound system so the project's code runs
// here, compiled beside the wrapper's own FMOD_VERSION.cs: nothing is played. A sound's length
// comes from its file's own header; a channel's position runs on with real time, scaled by its
// frequency over the sound's base frequency, and stops at the end unless the sound loops.
using System;
using System.Diagnostics;
using System.IO;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_FILE_NOTFOUND,
        ERR_FORMAT,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_UNINITIALIZED
    }

    [Flags]
    public enum MODE : uint
    {
        LOOP_OFF = 0x1,
        LOOP_NORMAL = 0x2,
        HARDWARE = 0x20
    }

    public enum INITFLAG
    {
        NORMAL = 0
    }

    public enum CHANNELINDEX
    {
        FREE = -1
    }

    public enum TIMEUNIT
    {
        MS = 1
    }

    public enum DSP_TYPE
    {
        PITCHSHIFT
    }

    public class Error
    {
        public static string String(RESULT result)
        {
            switch (result)
            {
                case RESULT.OK: return "No errors.";
                case RESULT.ERR_FILE_NOTFOUND: return "File not found.";
                case RESULT.ERR_FORMAT: return "Unsupported file or audio format.";
                case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
                case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
                case RESULT.ERR_UNINITIALIZED: return "This command failed because System::init was not called.";
                default: return "Unknown error.";
            }
        }
    }

    public class Factory
    {
        public static RESULT System_Create(ref System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    public class System
    {
        private bool initialized;
        private readonly ChannelGroup masterGroup = new ChannelGroup();

        /// <summary>This stand-in is the version the wrapper was written for.</summary>
        public RESULT getVersion(ref uint version)
        {
            version = (uint)VERSION.number;
            return RESULT.OK;
        }

        public RESULT init(int maxchannels, INITFLAG flags, IntPtr extradriverdata)
        {
            if (maxchannels < 0)
                return RESULT.ERR_INVALID_PARAM;
            initialized = true;
            return RESULT.OK;
        }

        public RESULT close()
        {
            initialized = false;
            return RESULT.OK;
        }

        /// <summary>Opens a WAV or MP3 file and reads its length and sample rate from its headers.</summary>
        public RESULT createSound(string name, MODE mode, ref Sound sound)
        {
            if (!initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (name == null)
                return RESULT.ERR_INVALID_PARAM;
            if (!File.Exists(name))
                return RESULT.ERR_FILE_NOTFOUND;
            long samples;
            int rate;
            if (!SoundHeader.Read(File.ReadAllBytes(name), out samples, out rate))
                return RESULT.ERR_FORMAT;
            sound = new Sound(samples, rate);
            sound.setMode(mode);
            return RESULT.OK;
        }

        public RESULT playSound(CHANNELINDEX channelid, Sound sound, bool paused, ref Channel channel)
        {
            if (!initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (sound == null)
                return RESULT.ERR_INVALID_PARAM;
            if (sound.Released)
                return RESULT.ERR_INVALID_HANDLE;
            channel = new Channel(sound, masterGroup, paused);
            return RESULT.OK;
        }

        public RESULT createDSPByType(DSP_TYPE type, ref DSP dsp)
        {
            if (!initialized)
                return RESULT.ERR_UNINITIALIZED;
            dsp = new DSP();
            return RESULT.OK;
        }
    }

    public class Sound
    {
        internal readonly long Samples;
        internal readonly int Rate;
        internal bool Loop;
        internal bool Released;

        internal Sound(long samples, int rate)
        {
            Samples = samples;
            Rate = rate;
        }

        public RESULT setMode(MODE mode)
        {
            if (Released)
                return RESULT.ERR_INVALID_HANDLE;
            if ((mode & MODE.LOOP_NORMAL) != 0)
                Loop = true;
            else if ((mode & MODE.LOOP_OFF) != 0)
                Loop = false;
            return RESULT.OK;
        }

        public RESULT getLength(ref uint length, TIMEUNIT lengthtype)
        {
            if (Released)
                return RESULT.ERR_INVALID_HANDLE;
            length = (uint)(Samples * 1000 / Rate);
            return RESULT.OK;
        }

        public RESULT release()
        {
            Released = true;
            return RESULT.OK;
        }
    }

    /// <summary>A playing sound. Once stopped or run to its end the handle is no longer valid.</summary>
    public class Channel
    {
        private readonly Sound sound;
        private readonly ChannelGroup group;
        private readonly bool loop;
        private bool paused;
        private bool ended;
        private float frequency;
        /// <summary>Position in samples of the sound, as of the timestamp below.</summary>
        private double position;
        private long timestamp = Stopwatch.GetTimestamp();

        internal Channel(Sound sound, ChannelGroup group, bool paused)
        {
            this.sound = sound;
            this.group = group;
            this.paused = paused;
            loop = sound.Loop;
            frequency = sound.Rate;
        }

        /// <summary>Brings the position up to now; false once the channel is over.</summary>
        private bool Advance()
        {
            long now = Stopwatch.GetTimestamp();
            if (!ended && !paused)
            {
                position += (double)(now - timestamp) / Stopwatch.Frequency * frequency;
                if (position >= sound.Samples || position < 0)
                {
                    if (loop && sound.Samples > 0)
                        position = (position % sound.Samples + sound.Samples) % sound.Samples;
                    else
                        ended = true;
                }
            }
            timestamp = now;
            return !ended;
        }

        public RESULT getPosition(ref uint position, TIMEUNIT postype)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            position = (uint)(this.position * 1000 / sound.Rate);
            return RESULT.OK;
        }

        public RESULT getFrequency(ref float frequency)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            frequency = this.frequency;
            return RESULT.OK;
        }

        /// <summary>Playback speed in samples per second; the sound's own rate plays it at normal speed.</summary>
        public RESULT setFrequency(float frequency)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            this.frequency = frequency;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            this.paused = paused;
            return RESULT.OK;
        }

        /// <summary>Nothing is heard, so the volume changes nothing.</summary>
        public RESULT setVolume(float volume)
        {
            return Advance() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>Channels are never stolen here, so the priority changes nothing.</summary>
        public RESULT setPriority(int priority)
        {
            return Advance() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT stop()
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            ended = true;
            return RESULT.OK;
        }

        public RESULT getChannelGroup(ref ChannelGroup channelgroup)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            channelgroup = group;
            return RESULT.OK;
        }

        public RESULT getCurrentSound(ref Sound sound)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            sound = this.sound;
            return RESULT.OK;
        }

        public RESULT addDSP(DSP dsp)
        {
            if (!Advance())
                return RESULT.ERR_INVALID_HANDLE;
            return dsp == null ? RESULT.ERR_INVALID_PARAM : RESULT.OK;
        }
    }

    /// <summary>The group every channel plays in.</summary>
    public class ChannelGroup
    {
    }

    /// <summary>An effect unit; it changes no sound here.</summary>
    public class DSP
    {
        public RESULT setParameter(int index, float value)
        {
            return index < 0 ? RESULT.ERR_INVALID_PARAM : RESULT.OK;
        }
    }
}
