// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace Mogre
{
    /// <summary>
    /// Reads Ogre's .cfg format: "[Section]" lines, "key=value" lines (any of the separator
    /// characters), '#' and '@' comments. As in Ogre, sections come out sorted by name and
    /// the settings of a section sorted by key.
    /// </summary>
    public class ConfigFile
    {
        public class SettingsMultiMap : List<KeyValuePair<string, string>>
        {
        }

        public class SectionIterator : Implementation.MapIterator<string, SettingsMultiMap>
        {
            internal SectionIterator(IEnumerable<KeyValuePair<string, SettingsMultiMap>> items) : base(items) { }
        }

        private readonly SortedDictionary<string, SettingsMultiMap> mSettings = new SortedDictionary<string, SettingsMultiMap>(StringComparer.Ordinal);

        public void Load(string filename, string separators, bool trimWhitespace)
        {
            if (!File.Exists(filename))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_FILE_NOT_FOUND, "'" + filename + "' file not found!", "ConfigFile::load");
            using (StreamReader reader = new StreamReader(filename))
                Load(reader, separators, trimWhitespace);
        }

        private void Load(TextReader reader, string separators, bool trimWhitespace)
        {
            mSettings.Clear();
            string section = "";
            SettingsMultiMap current = new SettingsMultiMap();
            mSettings[section] = current;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == '@') continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = line.Substring(1, line.Length - 2);
                    if (!mSettings.TryGetValue(section, out current))
                    {
                        current = new SettingsMultiMap();
                        mSettings[section] = current;
                    }
                    continue;
                }
                int sep = line.IndexOfAny(separators.ToCharArray());
                if (sep < 0) continue;
                string name = line.Substring(0, sep);
                int valueStart = sep;
                while (valueStart < line.Length && separators.IndexOf(line[valueStart]) >= 0) valueStart++;
                string value = line.Substring(valueStart);
                if (trimWhitespace)
                {
                    name = name.Trim();
                    value = value.Trim();
                }
                int at = current.FindLastIndex(p => string.CompareOrdinal(p.Key, name) <= 0) + 1;
                current.Insert(at, new KeyValuePair<string, string>(name, value));
            }
        }

        internal string GetSetting(string key, string section = "", string defaultValue = "")
        {
            SettingsMultiMap settings;
            if (!mSettings.TryGetValue(section, out settings)) return defaultValue;
            foreach (KeyValuePair<string, string> pair in settings)
                if (pair.Key == key) return pair.Value;
            return defaultValue;
        }

        public SectionIterator GetSectionIterator() { return new SectionIterator(mSettings); }
    }
}
