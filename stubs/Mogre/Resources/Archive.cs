// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Mogre
{
    /// <summary>
    /// A resource location: a folder ("FileSystem") or a zip file ("Zip"). Files are indexed by
    /// their path inside the location and by their bare name, case-insensitively.
    /// </summary>
    public abstract class Archive
    {
        private readonly string mName;
        private readonly Dictionary<string, string> mIndex = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> mFiles = new List<string>();

        internal Archive(string name)
        {
            mName = name;
        }

        public string Name { get { return mName; } }

        /// <summary>Paths inside the archive ('/' separated).</summary>
        internal IList<string> Files { get { return mFiles; } }

        internal void AddFile(string path)
        {
            mFiles.Add(path);
            if (!mIndex.ContainsKey(path)) mIndex[path] = path;
            string bare = System.IO.Path.GetFileName(path);
            if (!mIndex.ContainsKey(bare)) mIndex[bare] = path;
        }

        /// <summary>The archive path of a resource name, or null.</summary>
        internal string Resolve(string name)
        {
            string path;
            return name != null && mIndex.TryGetValue(name.Replace('\\', '/'), out path) ? path : null;
        }

        internal abstract Stream Open(string path);

        internal static Archive Create(string name, string type, bool recursive)
        {
            // Archive types are matched case-insensitively here, so "filesystem" or "zip" also
            // work. Ogre looks up archive factories by their exact type name and raises this
            // not-found error for any other spelling.
            if (string.Equals(type, "FileSystem", StringComparison.OrdinalIgnoreCase)) return new FileSystemArchive(name, recursive);
            if (string.Equals(type, "Zip", StringComparison.OrdinalIgnoreCase)) return new ZipFileArchive(name);
            throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND,
                "Cannot find an archive factory to deal with archive of type " + type, "ArchiveManager::load");
        }
    }

    internal class FileSystemArchive : Archive
    {
        private readonly string mRoot;

        public FileSystemArchive(string name, bool recursive) : base(name)
        {
            mRoot = name.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            if (!Directory.Exists(mRoot)) return;
            foreach (string file in Directory.GetFiles(mRoot, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                AddFile(file.Substring(mRoot.Length).TrimStart(System.IO.Path.DirectorySeparatorChar).Replace(System.IO.Path.DirectorySeparatorChar, '/'));
        }

        internal override Stream Open(string path) { return File.OpenRead(System.IO.Path.Combine(mRoot, path)); }
    }

    internal class ZipFileArchive : Archive
    {
        private readonly string mFile;

        public ZipFileArchive(string name) : base(name)
        {
            mFile = name.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            if (!File.Exists(mFile))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_FILE_NOT_FOUND, "Could not open zip archive " + name, "ZipArchive::load");
            using (ZipArchive zip = ZipFile.OpenRead(mFile))
                foreach (ZipArchiveEntry entry in zip.Entries)
                    if (entry.Name.Length > 0) AddFile(entry.FullName);
        }

        internal override Stream Open(string path)
        {
            using (ZipArchive zip = ZipFile.OpenRead(mFile))
            using (Stream s = zip.GetEntry(path).Open())
            {
                MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                ms.Position = 0;
                return ms;
            }
        }
    }
}
