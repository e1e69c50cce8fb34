/*
 * Starts the application. It logs the assembly name, PE kind and target machine, then hides the
 * mouse cursor while the Ogre window's Go runs. Afterwards it shows the cursor again and logs the
 * end.
 */
using System;
using System.Reflection;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using LanvoRio.SmallTactics;

namespace LanvoRio.SmallTactics
{
    static class Program
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // アプリケーションのメイン エントリ ポイントです。
        [STAThread]
        static void Main()
        {
            // An SEHException is reported in a message box only when Ogre has recorded an
            // exception; in any other case it is rethrown.
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string fullName = assembly.FullName;
                PortableExecutableKinds peKind = PortableExecutableKinds.NotAPortableExecutableImage;
                ImageFileMachine imageFileMachine = 0;
                // The PE kind and machine come from the first module of the executing assembly.
                assembly.GetModules(false)[0].GetPEKind(out peKind, out imageFileMachine);
                logger.InfoFormat(">>>___ Program start [{0}][PEKind: {1}][ImageFileMachine: {2}] ______", fullName, peKind.ToString(), imageFileMachine.ToString());

                System.Windows.Forms.Cursor.Hide();
                AppForm tactics = AppContext.OgreWindow;
                tactics.Go();
                System.Windows.Forms.Cursor.Show();
                logger.InfoFormat("______ Program end   [{0}][PEKind: {1}][ImageFileMachine: {2}] ___<<<", fullName, peKind.ToString(), imageFileMachine.ToString());
            }
            catch (System.Runtime.InteropServices.SEHException)
            {
                //Ogre例外が発生した

                if (OgreException.IsThrown)
                {
                    //OgreExceptionが発生した

                    System.Windows.Forms.MessageBox.Show(OgreException.LastException.FullDescription,
                        "An Ogre exception has occurred!");
                }
                else
                {
                    //Ogre例外が発生していない

                    throw;
                }
            }
        }
    }
}
