/*
 * Loads game levels whose C# source sits in per-level folders, compiling that source at run time
 * into an assembly and entering the named level type, and reloads assets while the game runs. The
 * constructor puts watchers on each folder of the "Valvozo" resource group for material and
 * particle scripts. Their handlers re-parse the changed script and either refresh the player's
 * particles or set the shared ReloadLevel flag. AddValvozoLevel must register levels before Load,
 * since a level's index in the list is the level number kept in the game state. Loading a level
 * also starts a watcher on its .cs files, whose handler flags a reload when the current level's
 * code changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Valvozo.Levels
{
    public class LevelManagerDynamic
    {
        /// <summary>
        /// The level number and reload flag used below are stored in this object, not in the
        /// manager.
        /// </summary>
        GameStateValvozo gameState;

        int LevelNumber { get { return gameState.LevelNumber; } set { gameState.LevelNumber = value; } }
        bool ReloadLevel { get { return gameState.ReloadLevel; } set { gameState.ReloadLevel = value; } }

        private LevelBase currentLevel = null;
        public LevelBase CurrentLevel { get { return currentLevel; } }

        /// <summary>
        /// Registered levels in the order AddValvozoLevel received them; a level's index here is
        /// its level number.
        /// </summary>
        private List<LevelInfo> levels;
        /// <summary>
        /// Keyed by the folder path built in AddValvozoLevel, so change handlers can map a watched
        /// directory back to its level.
        /// </summary>
        private Dictionary<string, LevelInfo> levelFiles = new Dictionary<string, LevelInfo>();
        /// <summary>
        /// Pairs the type name looked up in the compiled level assembly with the level's folder
        /// name under ValvozoLevels.
        /// </summary>
        private class LevelInfo
        {
            public string Type;
            public string Path;

            public LevelInfo(string type, string path)
            {
                Type = type;
                Path = path;
            }
        }

        public LevelManagerDynamic(GameStateValvozo gameState)
        {
            this.gameState = gameState;
            // Collects each distinct folder holding a file of the "Valvozo" resource group, as an
            // absolute path under the application's base directory, so a folder with many files
            // still gets only one pair of watchers.
            List<string> paths = new List<string>();
            levels = new List<LevelInfo>();
            Mogre.FileInfoListPtr files = Mogre.ResourceGroupManager.Singleton.ListResourceFileInfo("Valvozo");
            for (var it = files.Begin(); it != files.End(); it.MoveNext())
            {
                string fullPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, it.Value.archive.Name);
                if (!paths.Contains(fullPath)) paths.Add(fullPath);
                IxmeRen.CEDebug.WriteLine(it.Value.filename + " " + it.Value.path);
            }

            foreach (var path in paths)
            {           
                // One watcher per script kind, each sending created and changed events to its
                // handler; these events arrive on thread-pool threads, which is why the handlers
                // take the level lock.
                FileSystemWatcher materialWatcher = new FileSystemWatcher();
                materialWatcher.Path = path;
                materialWatcher.Filter = "*.material";
                // Attribute and write-time changes raise events, so a plain save is noticed.
                materialWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite;
                materialWatcher.Changed += new FileSystemEventHandler(Material_Changed);
                materialWatcher.Created += new FileSystemEventHandler(Material_Changed);
                materialWatcher.EnableRaisingEvents = true;

                FileSystemWatcher particleWatcher = new FileSystemWatcher();
                particleWatcher.Path = path;
                particleWatcher.Filter = "*.particle";
                particleWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite;
                particleWatcher.Changed += new FileSystemEventHandler(Particle_Changed);
                particleWatcher.Created += new FileSystemEventHandler(Particle_Changed);
                particleWatcher.EnableRaisingEvents = true;
            }
        }

        private void Particle_Changed(object sender, FileSystemEventArgs e)
        {
            // Held for the whole reparse, so code taking the same lock never sees the templates
            // half removed.
            lock (gameState.LevelLocker)
            {
                try
                {
                    var it = Mogre.ParticleSystemManager.Singleton.GetTemplateIterator();
                    // Names are gathered first and removed after the loop, so the template
                    // iterator isn't walked while its set changes. Only "Valvozo" templates whose
                    // origin is the changed file's name are dropped, letting ParseScript define
                    // the same names again.
                    List<string> removedTemplates = new List<string>();
                    for (; it.MoveNext(); )
                    {
                        Mogre.ParticleSystem t = it.Current;
                        if ((t.ResourceGroupName == "Valvozo") && (e.Name == t.Origin))
                        {
                            IxmeRen.CEDebug.WriteLine(t.Name + " " + t.Origin);
                            removedTemplates.Add(t.Name);
                        }
                    }
                    foreach (string templateName in removedTemplates)
                    {
                        Mogre.ParticleSystemManager.Singleton.RemoveTemplate(templateName);
                    }
                    // The script is opened by bare file name through the resource group, not by
                    // the watcher's full path.
                    var ds = Mogre.ResourceGroupManager.Singleton.OpenResource(e.Name);
                    Mogre.ParticleSystemManager.Singleton.ParseScript(ds, "Valvozo");

                    // A change to player.particle only refreshes the player's particle systems;
                    // any other particle file marks the whole level for reload.
                    if (e.Name == "player.particle") {
                        gameState.Player.ReloadParticles();
                    }
                    else {
                        ReloadLevel = true;
                    }
                }
                catch (Exception ex)
                {
                    IxmeRen.CEDebug.WriteLine(ex);
                }
            }
        }
        private void Material_Changed(object sender, FileSystemEventArgs e)
        {
            lock (gameState.LevelLocker)
            {
                // materialNames holds the names to compile again after reparsing and
                // removedMaterials everything taken out; both come from "Valvozo" materials whose
                // origin is the changed file.
                List<string> materialNames = new List<string>();
                List<string> removedMaterials = new List<string>();

                var it = Mogre.MaterialManager.Singleton.GetResourceIterator();
                for (; it.MoveNext(); )
                {
                    Mogre.ResourcePtr t = it.Current;
                    if ((t.Group == "Valvozo") && (e.Name == t.Origin))
                    {
                        string name = t.Name;
                        if (t.Origin != "") {
                            materialNames.Add(name);
                        }
                        IxmeRen.CEDebug.WriteLine(t.Name + " " + t.Origin);
                        removedMaterials.Add(t.Name);
                    }
                }
                // Each old material is unloaded and then removed from the manager, so ParseScript
                // can register the same names again.
                foreach (string removedName in removedMaterials)
                {
                    Mogre.MaterialManager.Singleton.Unload(removedName);
                    Mogre.MaterialManager.Singleton.Remove(removedName);
                }
                try
                {
                    // If the script fails to open or parse, the error is logged and the handler
                    // returns, so nothing is compiled and no reload is flagged.
                    Mogre.DataStreamPtr ds = Mogre.ResourceGroupManager.Singleton.OpenResource(e.Name);
                    Mogre.MaterialManager.Singleton.ParseScript(ds, "Valvozo");
                }
                catch (Exception ex)
                {
                    IxmeRen.CEDebug.WriteLine(ex);
                    return;
                }
                // Each material that came from the file is fetched again by name and compiled.
                foreach (string name in materialNames)
                {
                    Mogre.MaterialPtr m = Mogre.MaterialManager.Singleton.GetByName(name);
                    m.Compile();
                }
                // Strips the file name to get its folder, for example
                // "..\..\ValvozoLevels\Lava\a.material" becomes "..\..\ValvozoLevels\Lava".
                string path = e.FullPath.Replace("\\" + e.Name, "");
                IxmeRen.CEDebug.WriteLine(sender + " " + e.Name + " " +  e.ChangeType + " " + e.FullPath);
                // A folder that is a registered key falls straight through to the particle
                // refresh. Otherwise the path is cut to start at its last "..", e.g.
                // "C:\game\bin\..\..\ValvozoLevels\Lava" becomes "..\ValvozoLevels\Lava", and
                // compared case-insensitively with each level folder; only a match on the current
                // level flags a reload and returns.
                if (!levelFiles.ContainsKey(path))
                {
                    path = path.Remove(0, Math.Max(0, path.LastIndexOf("..")));
                    for (int i = 0; i < levels.Count; i++)
                    {
                        LevelInfo li = levels[i];
                        if (((path.ToLower().Contains(li.Path.ToLower())) && (i == LevelNumber)))
                        {
                            ReloadLevel = true;
                            return;
                        }
                    }
                }
                // Reached when the folder is a registered key or no current-level folder matched;
                // only the player's particles are refreshed then.
                gameState.Player.ReloadParticles();
            }
        }

        /// <summary>
        /// Flags a reload only when the changed .cs file's folder is a registered key and that
        /// level is the current one. The scan finds the level's index by reference, since levels
        /// and levelFiles share the same LevelInfo objects.
        /// </summary>
        private void Code_Changed(object sender, FileSystemEventArgs e)
        {
            string path = e.FullPath.Replace("\\" + e.Name, "");
            int i;
            IxmeRen.CEDebug.WriteLine(sender + " " + e.Name + " " + e.ChangeType + " " + e.FullPath);
            if (levelFiles.ContainsKey(path))
            {
                for (i = 0; i < levels.Count; i++)
                {
                    if ((levels[i] == levelFiles[path]) && (LevelNumber == i))
                    {
                        ReloadLevel = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the level number already in the game state when it is in range. Otherwise the
        /// command-line argument is compared case-insensitively with each folder name, e.g. "lava"
        /// matches "Lava", and the first match sets the level number and loads it. With an
        /// out-of-range number and no argument nothing is loaded.
        /// </summary>
        public void Load(string levelCmdLine)
        {
            if ((LevelNumber >= 0) && (LevelNumber < levels.Count))
            {
                LoadValvozoLevel(false);
            }
            else
            {
                if (levelCmdLine != null)
                {
                    for (int i = 0; i < levels.Count; i++)
                    {
                        if (levels[i].Path.ToLower() == levelCmdLine.ToLower())
                        {
                            LevelNumber = i;
                            LoadValvozoLevel(false);
                            break;
                        }
                    }
                    // currentLevel stays null both when no folder matched and when the matched
                    // level failed to compile, and both show the not-found message.
                    if (currentLevel == null)
                    {
                        IxmeRen.CEDebug.WriteLine("Couldn't find level: " + levelCmdLine);
                        MessageBox.Show("Couldn't find level: " + levelCmdLine);
                    }
                }
            }
        }

        /// <summary>
        /// The key is the folder joined under "..\..\ValvozoLevels", the form the change handlers
        /// rebuild from event paths. Dictionary.Add throws on a folder added twice, before the
        /// level reaches the list.
        /// </summary>
        public void AddValvozoLevel(string levelType, string folderName)
        {
            LevelInfo li = new LevelInfo(levelType, folderName);
            string path = System.IO.Path.Combine("..\\..\\ValvozoLevels", li.Path);
            levelFiles.Add(path, li);
            levels.Add(li);
        }

        /// <summary>
        /// Compiles every .cs file in the current level's folder into one library and, on success,
        /// swaps in a new instance of the level type. With reload set, the old level gets Leave
        /// before the new one Enters and no code watcher is added. LevelNumber must be a valid
        /// index into levels.
        /// </summary>
        public void LoadValvozoLevel(bool reload)
        {
            var prov = new Microsoft.CSharp.CSharpCodeProvider();

            var pars = new System.CodeDom.Compiler.CompilerParameters();
            // A DEBUG/TRACE library with debug information; temp files go to the TEMP folder and
            // are kept, and the assembly is written to disk rather than generated in memory.
            pars.CompilerOptions = "/target:library /D:DEBUG /D:TRACE";
            pars.GenerateInMemory = false;
            pars.TempFiles = new System.CodeDom.Compiler.TempFileCollection(System.Environment.GetEnvironmentVariable("TEMP"), true);
            pars.IncludeDebugInformation = true;

            pars.ReferencedAssemblies.Add("system.dll");
            pars.ReferencedAssemblies.Add("system.windows.forms.dll");
            pars.ReferencedAssemblies.Add("ixmeren.dll");
            pars.ReferencedAssemblies.Add("mogre.dll");
            pars.ReferencedAssemblies.Add("mogrenewt.dll");
            // Level code is compiled against the game executable, so it can use LevelBase and
            // GameStateValvozo.
            pars.ReferencedAssemblies.Add("Valvozo.exe");
            pars.ReferencedAssemblies.Add("mois.dll");

            LevelInfo li = levels[LevelNumber];

            string path = System.IO.Path.Combine("..\\..\\ValvozoLevels", li.Path);
            // The path is relative to the working directory, so the game must run two folders
            // below the one holding ValvozoLevels.
            string[] files = System.IO.Directory.GetFiles(path, "*.cs");

            System.CodeDom.Compiler.CompilerResults result;
            result = prov.CompileAssemblyFromFile(pars, files);

            // On any compile error every message is shown in one box and the current level is left
            // as it was.
            if (result.Errors.HasErrors)
            {
                string errorString = "Level compilation errors:\n";
                foreach (System.CodeDom.Compiler.CompilerError error in result.Errors)
                {
                    errorString += error + "\n";
                }
                MessageBox.Show(errorString, "Compilation errors", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (!result.Errors.HasErrors)
                {
                    // li.Type is looked up by name in the new assembly, so it must be the full
                    // type name including its namespace.
                    Type type = result.CompiledAssembly.GetType(li.Type);
                    foreach (var line in result.Output)
                    {
                        IxmeRen.CEDebug.WriteLine(line);
                    }

                    if (reload)
                    {
                        currentLevel.Leave();
                    }

                    // The level type needs a constructor that takes GameStateValvozo.
                    object o = Activator.CreateInstance(type, this.gameState);
                    LevelBase lb = (LevelBase)o;
                    if (lb != null)
                    {
                        currentLevel = lb;
                        IxmeRen.CEDebug.WriteLine("Entering level...");
                        currentLevel.Enter();
                    }

                    // Watches the folder's .cs files so an edit flags a reload through
                    // Code_Changed; done only when not reloading, so a reload adds no second
                    // watcher on the same folder.
                    if (!reload)
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher();
                        watcher.Path = path;
                        watcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite;
                        watcher.Filter = "*.cs";
                        watcher.Changed += new FileSystemEventHandler(Code_Changed);
                        watcher.Created += new FileSystemEventHandler(Code_Changed);
                        watcher.EnableRaisingEvents = true;
                    }
                }
            }

        }
    }
}
