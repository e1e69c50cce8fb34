/*
 * Three static string fields shared process-wide; each stays null until some code assigns it.
 */
using System.Windows;
using System.Windows.Forms;

namespace GalleTra
{
    public class Settings
    {
        public static string projektverzeichnis;
        public static string projektname;
        public static string basisdatenpfad;
    }
}
