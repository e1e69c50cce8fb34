// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.IO;

namespace Mogre
{
    /// <summary>A readable stream on a resource file, from a folder or a zip archive.</summary>
    public class DataStreamPtr : Implementation.Wrapper
    {
        private readonly string mName;
        private readonly Stream mStream;

        internal DataStreamPtr(string name, Stream stream)
        {
            mName = name;
            mStream = stream;
        }

        internal string Name { get { return mName; } }
        public uint Size { get { return (uint)mStream.Length; } }

        /// <summary>The underlying .NET stream (for stand-in code that reads resources).</summary>
        internal Stream Stream { get { return mStream; } }

        /// <summary>Reads up to count bytes into buf; returns the number read.</summary>
        public unsafe uint Read(void* buf, uint count)
        {
            byte[] tmp = new byte[count];
            int total = 0, n;
            while (total < count && (n = mStream.Read(tmp, total, (int)count - total)) > 0) total += n;
            if (total > 0) System.Runtime.InteropServices.Marshal.Copy(tmp, 0, (System.IntPtr)buf, total);
            return (uint)total;
        }

        public void Close() { mStream.Dispose(); }

        public override void Dispose()
        {
            Close();
            base.Dispose();
        }
    }
}
