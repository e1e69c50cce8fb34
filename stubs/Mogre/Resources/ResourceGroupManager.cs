// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Mogre
{
    /// <summary>
    /// Resource groups over folders and zip archives. Initialising a group reads the scripts in
    /// its locations (see ScriptNames) so the names they declare exist in the managers.
    /// </summary>
    public class ResourceGroupManager
    {
        public const string DEFAULT_RESOURCE_GROUP_NAME = "General";
        internal const string INTERNAL_RESOURCE_GROUP_NAME = "Internal";
        internal const string AUTODETECT_RESOURCE_GROUP_NAME = "Autodetect";

        private class ResourceGroup
        {
            public readonly List<Archive> Locations = new List<Archive>();
            public bool Initialised;
        }

        /// <summary>A reader of one kind of script, run on group initialisation (lowest order first).</summary>
        private class ScriptLoader
        {
            public string Extension;
            public float Order;
            public Action<DataStreamPtr, string> Parse;
        }

        private static ResourceGroupManager sSingleton;
        private readonly Dictionary<string, ResourceGroup> mGroups = new Dictionary<string, ResourceGroup>();
        private readonly List<ScriptLoader> mScriptLoaders = new List<ScriptLoader>();

        internal ResourceGroupManager()
        {
            sSingleton = this;
            mGroups[DEFAULT_RESOURCE_GROUP_NAME] = new ResourceGroup();
            mGroups[INTERNAL_RESOURCE_GROUP_NAME] = new ResourceGroup();
            mGroups[AUTODETECT_RESOURCE_GROUP_NAME] = new ResourceGroup();
            ScriptNames.RegisterLoaders(this);
        }

        /// <summary>
        /// Reading Singleton before any manager exists builds one here, and that also sets up the
        /// three default groups and the script loaders. In Ogre the resource group manager is
        /// created by Root, and the singleton does not exist before that.
        /// </summary>
        public static ResourceGroupManager Singleton { get { return sSingleton ?? new ResourceGroupManager(); } }

        /// <summary>Registers a reader for scripts with the given extension (e.g. ".material").</summary>
        internal void _registerScriptLoader(string extension, float order, Action<DataStreamPtr, string> parse)
        {
            ScriptLoader loader = new ScriptLoader();
            loader.Extension = extension;
            loader.Order = order;
            loader.Parse = parse;
            int at = mScriptLoaders.FindLastIndex(l => l.Order <= order) + 1;
            mScriptLoaders.Insert(at, loader);
        }

        private ResourceGroup GetGroup(string name, string source)
        {
            ResourceGroup grp;
            if (name == null || !mGroups.TryGetValue(name, out grp))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Cannot find a group named " + name, source);
            return grp;
        }

        public void CreateResourceGroup(string name)
        {
            if (mGroups.ContainsKey(name))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM,
                    "Resource group with name '" + name + "' already exists!", "ResourceGroupManager::createResourceGroup");
            mGroups[name] = new ResourceGroup();
            LogManager.Singleton.LogMessage("Creating resource group " + name);
        }

        /// <summary>Unloads and removes the group's resources; the locations stay.</summary>
        public void ClearResourceGroup(string name)
        {
            ResourceGroup grp = GetGroup(name, "ResourceGroupManager::clearResourceGroup");
            Managers.RemoveGroup(name);
            grp.Initialised = false;
        }

        public void DestroyResourceGroup(string name)
        {
            ClearResourceGroup(name);
            mGroups.Remove(name);
        }

        public void AddResourceLocation(string name, string locType, string resGroup) { AddResourceLocation(name, locType, resGroup, false); }

        public void AddResourceLocation(string name, string locType, string resGroup, bool recursive)
        {
            ResourceGroup grp;
            if (!mGroups.TryGetValue(resGroup, out grp))
            {
                grp = new ResourceGroup();
                mGroups[resGroup] = grp;
            }
            grp.Locations.Add(Archive.Create(name, locType, recursive));
            LogManager.Singleton.LogMessage("Added resource location '" + name + "' of type '" + locType + "' to resource group '" + resGroup + "'");
        }

        /// <summary>Reads the scripts in the group's locations, in loader order.</summary>
        public void InitialiseResourceGroup(string name)
        {
            ResourceGroup grp = GetGroup(name, "ResourceGroupManager::initialiseResourceGroup");
            if (grp.Initialised) return;
            grp.Initialised = true;
            LogManager.Singleton.LogMessage("Parsing scripts for resource group " + name);
            foreach (ScriptLoader loader in mScriptLoaders)
                foreach (Archive arch in grp.Locations.ToArray())
                    foreach (string file in arch.Files)
                        if (file.EndsWith(loader.Extension, StringComparison.OrdinalIgnoreCase))
                            using (DataStreamPtr stream = new DataStreamPtr(file, arch.Open(file)))
                                loader.Parse(stream, name);
        }

        public void InitialiseAllResourceGroups()
        {
            foreach (string name in new List<string>(mGroups.Keys)) InitialiseResourceGroup(name);
        }

        private string FindInGroup(ResourceGroup grp, string resourceName, out Archive archive)
        {
            foreach (Archive arch in grp.Locations)
            {
                string path = arch.Resolve(resourceName);
                if (path != null)
                {
                    archive = arch;
                    return path;
                }
            }
            archive = null;
            return null;
        }

        internal string FindGroupContainingResource(string resourceName)
        {
            Archive arch;
            foreach (KeyValuePair<string, ResourceGroup> pair in mGroups)
                if (FindInGroup(pair.Value, resourceName, out arch) != null) return pair.Key;
            throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND,
                "Unable to derive resource group for " + resourceName + " automatically since the resource was not found.",
                "ResourceGroupManager::findGroupContainingResource");
        }

        public bool ResourceExists(string group, string resourceName)
        {
            Archive arch;
            return FindInGroup(GetGroup(group, "ResourceGroupManager::resourceExists"), resourceName, out arch) != null;
        }

        public DataStreamPtr OpenResource(string resourceName) { return OpenResource(resourceName, DEFAULT_RESOURCE_GROUP_NAME); }

        /// <summary>Opens a resource file of the group (or, when not there, of any group).</summary>
        public DataStreamPtr OpenResource(string resourceName, string groupName)
        {
            ResourceGroup grp;
            if (!mGroups.TryGetValue(groupName ?? "", out grp))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND,
                    "Cannot locate a resource group called '" + groupName + "' for resource '" + resourceName + "'", "ResourceGroupManager::openResource");
            Archive arch;
            string path = FindInGroup(grp, resourceName, out arch);
            if (path == null)
                foreach (ResourceGroup other in mGroups.Values)
                    if ((path = FindInGroup(other, resourceName, out arch)) != null) break;
            if (path == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_FILE_NOT_FOUND,
                    "Cannot locate resource " + resourceName + " in resource group " + groupName + " or any other group.", "ResourceGroupManager::openResource");
            return new DataStreamPtr(path, arch.Open(path));
        }

        public FileInfoListPtr ListResourceFileInfo(string groupName)
        {
            return FindResourceFileInfo(groupName, "*");
        }

        /// <summary>Files of the group whose name (or path) matches the pattern ('*' wildcards, any case).</summary>
        public FileInfoListPtr FindResourceFileInfo(string groupName, string pattern)
        {
            ResourceGroup grp = GetGroup(groupName, "ResourceGroupManager::findResourceFileInfo");
            Regex regex = new Regex("^" + Regex.Escape(pattern.Replace('\\', '/')).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            FileInfoList list = new FileInfoList();
            foreach (Archive arch in grp.Locations)
                foreach (string file in arch.Files)
                {
                    string bare = Path.GetFileName(file);
                    if (!regex.IsMatch(file) && !regex.IsMatch(bare)) continue;
                    FileInfo_NativePtr info = new FileInfo_NativePtr();
                    info.archive = arch;
                    info.filename = file;
                    info.path = file.Substring(0, file.Length - bare.Length);
                    list.Add(info);
                }
            return new FileInfoListPtr(list);
        }
    }
}
