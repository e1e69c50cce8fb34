using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Motoclash
{
    static class Program
    {
        /// <summary>
        /// Starts the track editor ("editor"), the game split screen for two players ("split") or
        /// the game for one player against the computer (anything else, "single").
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "single";
            Mogre.Framework app;
            if (mode == "editor")
            {
                app = new Editor();
            }
            else
            {
                app = new MotoWindow(mode == "split");
            }
            app.Go();
        }
    }
}
