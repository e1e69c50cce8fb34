/*
 * Passes the first command-line argument, or null if there is none, to GameAppValvozo, turns on
 * the config dialog, and starts rendering only if Initialize succeeds.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IxmeRen;
using Mogre;

namespace Valvozo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            try
            {
                GameAppValvozo gameApp;
                if (args.Length >= 1)
                {
                    gameApp = new GameAppValvozo(args[0]);
                }
                else
                {
                    gameApp = new GameAppValvozo(null);
                }
                gameApp.ConfigDialog = true;
                if (gameApp.Initialize())
                    gameApp.StartRendering();
            }
            catch (SEHException)
            {
                if (OgreException.IsThrown)
                {
                    CEDebug.WriteLine(OgreException.LastException.FullDescription);
                    MessageBox.Show(OgreException.LastException.FullDescription, "An exception has occured!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                throw;
            }
            catch (Exception e)
            {
                CEDebug.WriteLine(e);
                MessageBox.Show(e.ToString());
            }
        }
    }
}
