// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.IO;

namespace Mogre
{
    /// <summary>Ogre's log: messages go to Ogre.log beside the program (as Root's default) and to listeners.</summary>
    public class LogManager
    {
        private static LogManager sSingleton;
        private readonly string mPath;

        internal LogManager(string logFileName = "Ogre.log")
        {
            mPath = logFileName;
            sSingleton = this;
        }

        public static LogManager Singleton { get { return sSingleton ?? (sSingleton = new LogManager()); } }

        public void LogMessage(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss") + ": " + message;
            try { File.AppendAllText(mPath, line + Environment.NewLine); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
