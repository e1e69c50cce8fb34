// Plain stand-in for SdlDotNet's audio so the project's code runs here: nothing is played;
// data of no sound format fails as loading does in SDL (SdlException).
using System;
using System.Text;
using SdlDotNet.Core;

namespace SdlDotNet.Core
{
    public class SdlException : Exception
    {
        public SdlException(string message)
            : base(message)
        {
        }
    }
}

namespace SdlDotNet.Audio
{
    public class Sound
    {
        /// <summary>Loads a sound from the bytes of a WAV, Ogg Vorbis or MP3 file.</summary>
        public Sound(byte[] data)
        {
            if (data == null || !IsSoundData(data))
                throw new SdlException("Unrecognized audio format");
        }

        private static bool IsSoundData(byte[] data)
        {
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(12, data.Length));
            if (head.StartsWith("RIFF") && head.Length == 12 && head.Substring(8) == "WAVE")
                return true;
            if (head.StartsWith("OggS") || head.StartsWith("ID3"))
                return true;
            // An MP3 without a tag starts with a frame's sync bits.
            return data.Length > 1 && data[0] == 0xFF && (data[1] & 0xE0) == 0xE0;
        }

        /// <summary>0 (silent) to 128 (full).</summary>
        public int Volume { get; set; }

        public void Play()
        {
        }

        /// <summary>Plays once, or over and over until closed.</summary>
        public void Play(bool loop)
        {
        }

        public void Close()
        {
        }
    }
}

namespace SdlDotNet.Input
{
    /// <summary>Directions a joystick hat points in.</summary>
    [Flags]
    public enum JoystickHatStates
    {
        Up = 1,
        Right = 2,
        Down = 4,
        Left = 8
    }
}
