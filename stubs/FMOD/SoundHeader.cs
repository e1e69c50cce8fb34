// Plain stand-in for the FMOD Ex sound system so the project's code runs here: reads a sound
// file's length (in samples) and sample rate from its own headers, WAV or MP3; nothing is decoded.
using System;
using System.Text;

namespace FMOD
{
    internal static class SoundHeader
    {
        public static bool Read(byte[] data, out long samples, out int rate)
        {
            if (data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF"
                && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
                return ReadWav(data, out samples, out rate);
            return ReadMp3(data, out samples, out rate);
        }

        /// <summary>RIFF chunks: "fmt " gives the rate and bytes per sample frame, "data" the byte count.</summary>
        private static bool ReadWav(byte[] data, out long samples, out int rate)
        {
            samples = 0;
            rate = 0;
            int blockAlign = 0;
            long dataBytes = -1, size = 0;
            for (long pos = 12; pos + 8 <= data.Length; pos += 8 + size + (size & 1))
            {
                string id = Encoding.ASCII.GetString(data, (int)pos, 4);
                size = BitConverter.ToUInt32(data, (int)pos + 4);
                if (id == "fmt " && pos + 22 <= data.Length)
                {
                    rate = BitConverter.ToInt32(data, (int)pos + 12);
                    blockAlign = BitConverter.ToUInt16(data, (int)pos + 20);
                }
                else if (id == "data")
                    dataBytes = Math.Min(size, data.Length - pos - 8);
            }
            if (rate <= 0 || blockAlign == 0 || dataBytes < 0)
                return false;
            samples = dataBytes / blockAlign;
            return true;
        }

        // Bitrates in kbit/s by bitrate index 1-14: MPEG-1 layers I, II, III, then MPEG-2/2.5 layer I, layers II and III.
        private static readonly int[][] Bitrates =
        {
            new[] { 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },
            new[] { 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },
            new[] { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },
            new[] { 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },
            new[] { 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 }
        };

        private static readonly int[] Mpeg1Rates = { 44100, 48000, 32000 };

        /// <summary>Skips an ID3v2 tag, then sums the samples of every MPEG audio frame, walking from header to header.</summary>
        private static bool ReadMp3(byte[] data, out long samples, out int rate)
        {
            samples = 0;
            rate = 0;
            int pos = 0;
            if (data.Length >= 10 && Encoding.ASCII.GetString(data, 0, 3) == "ID3")
                pos = 10 + (data[6] << 21 | data[7] << 14 | data[8] << 7 | data[9]) + ((data[5] & 0x10) != 0 ? 10 : 0);
            while (pos + 4 <= data.Length)
            {
                int version = (data[pos + 1] >> 3) & 3;     // 0 MPEG-2.5, 2 MPEG-2, 3 MPEG-1
                int layer = 4 - ((data[pos + 1] >> 1) & 3); // 1, 2, 3 (4 is reserved)
                int bitrateIndex = data[pos + 2] >> 4;
                int rateIndex = (data[pos + 2] >> 2) & 3;
                if (data[pos] != 0xFF || (data[pos + 1] & 0xE0) != 0xE0 || version == 1 || layer == 4
                    || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                {
                    pos++;
                    continue;
                }
                bool mpeg1 = version == 3;
                int frameRate = Mpeg1Rates[rateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
                int bitrate = 1000 * Bitrates[mpeg1 ? layer - 1 : layer == 1 ? 3 : 4][bitrateIndex - 1];
                int frameSamples = layer == 1 ? 384 : layer == 3 && !mpeg1 ? 576 : 1152;
                int padding = (data[pos + 2] >> 1) & 1;
                int frameBytes = layer == 1
                    ? (12 * bitrate / frameRate + padding) * 4
                    : frameSamples / 8 * bitrate / frameRate + padding;
                if (rate == 0)
                    rate = frameRate;
                samples += frameSamples;
                pos += frameBytes;
            }
            return rate > 0;
        }
    }
}
