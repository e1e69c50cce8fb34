using System;
using System.Windows.Forms;

namespace LEXIView
{
    static class Program
    {
        /// <summary>
        /// Starts the viewer. The first argument, if given, is the mesh to open once the viewport
        /// is up.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
