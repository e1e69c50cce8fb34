#region Using Directives

using System;
using System.Diagnostics;
using System.IO;

#endregion

namespace IxmeRen
{
    /// <summary>
    /// A debugging utility for writing messages to a log file and adding to the
    /// trace
    /// </summary>
    public static class CEDebug
    {
        /// <summary>
        /// WriteLine has no branch for Debug, so Debug writes nothing, like None.
        /// </summary>
        public enum WriteModes
        {
            None,
            Debug,
            Trace,
            File,
            TraceAndFile
        }

        /// <summary>
        /// WriteLine never reads this state.
        /// </summary>
        public enum DebugStates
        {
            None,
            All
        }

        #region Member Variables

        /// <summary>
        /// Denotes which way we should be writing messages
        /// </summary>
        private static WriteModes writeMode;

        /// <summary>
        /// Used to determine if we should be running in debug mode or not
        /// </summary>
        private static DebugStates debugState;

        /// <summary>
        /// The filename to output logs to
        /// </summary>
        public static string Filename = "ixmeren.log";

        /// <summary>
        /// Determines if this the first time we've written to the file or not
        /// </summary>
        private static bool first = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the current mode of writing
        /// </summary>
        public static WriteModes WriteMode
        {
            get { return writeMode; }
            set { writeMode = value; }
        }

        public static DebugStates DebugState
        {
            get { return debugState; }
            set { debugState = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the value out depending on the current mode
        /// </summary>
        /// <param name="value">The value to write out</param>
        public static void WriteLine(object value)
        {
            // writeMode starts at the enum default None, so nothing is written until a mode is
            // set.
            if (writeMode == WriteModes.None)
                return;

            if (writeMode == WriteModes.Trace ||
                writeMode == WriteModes.TraceAndFile)
            {
                Trace.WriteLine(value);
            }

            if (writeMode == WriteModes.File ||
                writeMode == WriteModes.TraceAndFile)
            {
                // The file is opened and closed on every call, so each line reaches disk at once,
                // at the cost of one open per message.
                try
                {
                    StreamWriter writer;
                    // Check if this is the first write when generating a
                    // new log file
                    if (first)
                    {
                        // The first file write in the process truncates any log left by an earlier
                        // run. Later writes append.
                        writer = new StreamWriter(Filename, false);
                        // Cleared only after the open succeeds, so a failed first open means the
                        // next call tries to truncate again.
                        first = false;
                    }
                    else
                    {
                        writer = new StreamWriter(Filename, true);
                    }

                    // Create a log file and write out the message
                    writer.WriteLine(value);
                    writer.Flush();
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                catch (Exception e)
                {
                    // Failures are reported to the trace and swallowed. The message itself is not
                    // written anywhere.
                    Trace.WriteLine("Couldn't open log file: \n\n" + e);
                }
            }
        }
        #endregion
    }
}
