/*
 * Builds the form, runs its setup steps in the required order, and then enters the render loop.
 */
using System;
using System.Windows.Forms;
using Mogre;
using MogreNewt;

namespace CollisionDetection_Newt2
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                OgreForm ogreForm = new OgreForm();
                ogreForm.Init_Mogre();
                ogreForm.Init_Newton();
                ogreForm.Add_Floor();
                ogreForm.Add_Tetrahedron();
                ogreForm.Go();
            }
            catch (System.Runtime.InteropServices.SEHException)
            {
                // Native failures arrive as SEHException; Ogre's own error is shown in a dialog,
                // and anything else is rethrown.
                if (OgreException.IsThrown)
                    System.Windows.Forms.MessageBox.Show(OgreException.LastException.FullDescription, "OgreError", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                else
                    throw;
            }
        }
    }
}
