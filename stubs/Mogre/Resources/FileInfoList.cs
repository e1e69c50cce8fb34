// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A file found in a resource location.</summary>
    public struct FileInfo_NativePtr
    {
        public Archive archive;
        public string filename;
        public string path;
    }

    /// <summary>Files found in resource locations.</summary>
    public class FileInfoList : List<FileInfo_NativePtr>
    {
        public class Iterator : Implementation.ListIterator<FileInfo_NativePtr>
        {
            internal Iterator(FileInfoList owner, int index) : base(owner, index) { }
        }

        public bool IsEmpty { get { return Count == 0; } }
    }

    /// <summary>Handle on a FileInfoList.</summary>
    public class FileInfoListPtr : Implementation.Wrapper
    {
        private readonly FileInfoList mTarget;

        internal FileInfoListPtr(FileInfoList target) { mTarget = target; }

        public FileInfoList Target { get { return mTarget; } }

        public FileInfoList.Iterator Begin() { return new FileInfoList.Iterator(mTarget, 0); }
        public FileInfoList.Iterator End() { return new FileInfoList.Iterator(mTarget, mTarget.Count); }
    }
}
