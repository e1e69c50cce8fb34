/*
 * Console entry point that runs the collision playback test: it builds the form, creates the
 * Newton world, replays the log and waits for a key.
 */
using System;
using System.Windows.Forms;
using Mogre;

namespace CollisionDetection_Newt2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                OgreForm form = new OgreForm();
                form.Init_Newton();
                form.StartNewtonTest();

                System.Console.WriteLine("\n\nThe test was SUCCESSFUL.\nPress a random key to exit...");
                System.Console.ReadKey();

            }
            catch (System.Runtime.InteropServices.SEHException)
            {
                // A native SEH exception is shown as an Ogre error box only when Ogre recorded an
                // exception; any other SEH exception is rethrown.
                if (OgreException.IsThrown)
                {
                    MessageBox.Show(OgreException.LastException.FullDescription, "OgreError", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                    throw;
            }
        }
    }
}
