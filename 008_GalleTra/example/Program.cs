using System;
using System.IO;

namespace GalleTra.Example
{
    /// <summary>
    /// Loads a project folder of list files, runs the shielding calculation on it and prints the
    /// receptor doses the calculation writes to apo.dat. The folder holds the base data too.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample");
            Load(dir);
            Calculate();
            Print();
        }

        /// <summary>Sets both paths to the folder and loads base data, then the project.</summary>
        public static void Load(string dir)
        {
            Settings.projektverzeichnis = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Settings.basisdatenpfad = Settings.projektverzeichnis;
            MatListe.init_matfeld(); MatListe.load_mat();
            NUKListe.init_NUKfeld(); NUKListe.load_NUK(); NUKListe.init_RPSFtyp();
            GewListe.init_grwfeld(); GewListe.load_grw();
            BtlModul.init_btlfeld(); BtlModul.load_btl();
            QuellListe.init_QModel_Array(); QuellListe.init_QPktArray(); QuellListe.init_QPktPosArray();
            QuellListe.load_QModel(); QuellListe.load_QPkt(); QuellListe.load_QPos();
            AufpListe.init_APktModel_Array(); AufpListe.init_APkt_Array(); AufpListe.init_APos_Array();
            AufpListe.einlesen_AModelle(); AufpListe.einlesen_APkte(); AufpListe.einlesen_APositionen();
            // Models, correction model and the direct-path option as last saved (berpara.dat).
            Liste_Berech.load_b_param();
            Liste_Berech.keep_qa_data = 0;
        }

        /// <summary>Runs the chain; init_rqa_feld writes rqa.dat, berpara.dat and the receptor files.</summary>
        public static void Calculate()
        {
            Liste_Berech.init_RechFeld();
            Liste_Berech.make_ber_feld();
            Liste_Berech.chk_ber_feld();
            Liste_Berech.add_btl_rpsf_to_ber_feld();
            Liste_Berech.init_rqa_feld();
        }

        /// <summary>Reads apo.dat back and prints one line per receptor position.</summary>
        public static void Print()
        {
            AufpListe.init_APos_Array();
            AufpListe.einlesen_APositionen();
            int m = Liste_Berech.Berech_param.APktModel;
            Console.WriteLine("Receptor model " + m + ": " + AufpListe.AModel_Array[m].m_name.Trim()
                + " (correction model " + Liste_Berech.Berech_param.KorrModel + ")");
            Console.WriteLine("{0,-20} {1,-20} {2,8} {3,8} {4,8} {5,12} {6,12}", "Point", "Position", "x", "y", "z", "uSv/h", "mSv/a");
            for (int p = 1; p <= AufpListe.AModel_Array[m].m_AnzAPkte; p++)
            {
                for (int k = 1; k <= AufpListe.APkt_Array[m, p].a_AnzPos; k++)
                {
                    AufpListe.APos_Typ pos = AufpListe.APktPos_Array[m, p, k];
                    Console.WriteLine("{0,-20} {1,-20} {2,8:0.00} {3,8:0.00} {4,8:0.00} {5,12:0.0000} {6,12:0.0000}",
                        AufpListe.APkt_Array[m, p].Bezeichnung.Trim(), pos.m_pos.Trim(), pos.m_x, pos.m_y, pos.m_z, pos.m_uSvh, pos.m_mSva);
                }
            }
        }
    }
}
