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

        internal LogManager()
        {
            mPath = "Ogre.log";
            sSingleton = this;
        }

        public static LogManager Singleton { get { return sSingleton ?? (sSingleton = new LogManager()); } }

        private readonly Log mDefaultLog = new Log();

        /// <summary>The log LogMessage writes to; its listeners get every message.</summary>
        public Log DefaultLog { get { return mDefaultLog; } }

        public void LogMessage(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss") + ": " + message;
            try { File.AppendAllText(mPath, line + Environment.NewLine); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            mDefaultLog.Raise(message, mPath);
        }
    }

    public enum LogMessageLevel { LML_NORMAL = 2 }

    public class LogListener
    {
        public delegate void MessageLoggedHandler(string message, LogMessageLevel lml, bool maskDebug, string logName);
    }

    /// <summary>A log: raises MessageLogged for each message written to it.</summary>
    public class Log
    {
        public event LogListener.MessageLoggedHandler MessageLogged;

        internal void Raise(string message, string logName)
        {
            if (MessageLogged != null) MessageLogged(message, LogMessageLevel.LML_NORMAL, false, logName);
        }
    }
}
