/*
 * Keeps the NUK list as a 1-based array with a current entry, loaded from and saved to iso.dat in
 * the base data folder through ObjectSerializer, with the same append, move and delete pattern as
 * the material list. init_RPSFtyp combines this list with MatListe: for each NUK entry and each
 * material it reads 91 RPSFtyp rows from that pair's own .rsf file into a three-dimensional array.
 * Both lists therefore have to be loaded before init_RPSFtyp runs, and the array is sized by the
 * two counts at the time it is built.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.IO;

namespace GalleTra
{
    [StandardModule]
    public sealed class NUKListe
    {
        // Einlesen mehrerer Datensätze
        public static NUKListe.NUKtyp[] NUKfeld;
        public static int sizeofNUKfeld;
        public static int aktNUKi;
        /// <summary>
        /// When iso.dat is empty, load_NUK renames whatever object aktNUK holds and appends it as
        /// the placeholder, so a first load of an empty file uses this object.
        /// </summary>
        public static NUKListe.NUKtyp aktNUK = new NUKListe.NUKtyp();
        /// <summary>
        /// This scratch array is used only inside del_NUK_item, which sets it back to null.
        /// </summary>
        public static NUKListe.NUKtyp[] NUKfeld_tmp;
        private const int f_NUK_size = 46;
        private static ObjectSerializer FIO = new ObjectSerializer();
        /// <summary>
        /// The indices are [NUK entry, material, row], each 1-based, with rows 1..91; index 0 in
        /// every dimension stays null.
        /// </summary>
        public static NUKListe.RPSFtyp[,,] RPSF_array;

        // nuk Liste
        public class NUKtyp
        {
            /// <summary>
            /// Fields are serialized in order, so each entry takes 20 + 3×4 + 10 + 4 = 46 bytes in
            /// iso.dat.
            /// </summary>
            [VBFixedString(20)]
            public string m_name;
            public float m_HWZ;
            public float m_alw;
            public float m_H10;
            /// <summary>
            /// Trimmed, this gives the first part of each .rsf file name built in init_RPSFtyp.
            /// </summary>
            [VBFixedString(10)]
            public string m_DateiFN;
            public float m_cor;            
            public NUKtyp()
            {
                this.m_name = "m_name";
                this.m_DateiFN = "m_fn";
            }
        }

        public static void init_NUKfeld()
        {
            // Only the count is reset; new_NUK_item relies on a count of 0 to place the first
            // entry at index 1.
            NUKListe.sizeofNUKfeld = 0;
        }

        public static void kill_NUKfeld()
        {
            NUKListe.NUKfeld = null;
            NUKListe.sizeofNUKfeld = 0;
        }

        public static void new_NUK_item(ref NUKListe.NUKtyp a)
        {
            ++NUKListe.sizeofNUKfeld;
            // The array grows by one slot and keeps the existing entries, and then the caller's
            // object itself goes into the new last slot.
            NUKListe.NUKfeld = (NUKListe.NUKtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)NUKListe.NUKfeld, (Array)new NUKListe.NUKtyp[NUKListe.sizeofNUKfeld + 1]);
            NUKListe.NUKfeld[NUKListe.sizeofNUKfeld] = a;
            NUKListe.aktNUK = a;
            NUKListe.aktNUKi = NUKListe.sizeofNUKfeld;
        }

        public static void jump_NUK_n()
        {
            // Writing the current entry back before moving keeps an aktNUK that was replaced by
            // another object.
            NUKListe.NUKfeld[NUKListe.aktNUKi] = NUKListe.aktNUK;
            if (NUKListe.aktNUKi < NUKListe.sizeofNUKfeld)
                ++NUKListe.aktNUKi;
            NUKListe.aktNUK = NUKListe.NUKfeld[NUKListe.aktNUKi];
        }

        public static void jump_NUK_v()
        {
            NUKListe.NUKfeld[NUKListe.aktNUKi] = NUKListe.aktNUK;
            if (NUKListe.aktNUKi > 1)
                --NUKListe.aktNUKi;
            NUKListe.aktNUK = NUKListe.NUKfeld[NUKListe.aktNUKi];
        }

        public static void jump_NUK_first()
        {
            NUKListe.aktNUKi = 1;
            NUKListe.aktNUK = NUKListe.NUKfeld[NUKListe.aktNUKi];
        }

        public static void del_NUK_item(ref int i)
        {
            checked
            {
                // i is a 1-based position and is read only, even though it is passed by ref.
                if (NUKListe.sizeofNUKfeld <= 0)
                    return;

                if (NUKListe.sizeofNUKfeld == i)
                {
                    NUKListe.sizeofNUKfeld = i - 1;
                }
                else
                {
                    // Later entries shift down one slot: with 3 entries and i = 1, slots 1..2 get
                    // entries 2..3 and the count becomes 2.
                    int num1 = i + 1;
                    int num2 = NUKListe.sizeofNUKfeld;
                    for (int index = num1; index <= num2; ++index)
                        NUKListe.NUKfeld[index - 1] = NUKListe.NUKfeld[index];
                    --NUKListe.sizeofNUKfeld;
                }
                // Copying out to NUKfeld_tmp and back leaves NUKfeld with exactly sizeofNUKfeld +
                // 1 slots.
                NUKListe.NUKfeld_tmp = (NUKListe.NUKtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)NUKListe.NUKfeld_tmp, (Array)new NUKListe.NUKtyp[NUKListe.sizeofNUKfeld + 1]);
                int sizeofNukfeld1 = NUKListe.sizeofNUKfeld;

                for (int index = 0; index <= sizeofNukfeld1; ++index)
                    NUKListe.NUKfeld_tmp[index] = NUKListe.NUKfeld[index];
                NUKListe.NUKfeld = null;
                NUKListe.NUKfeld = (NUKListe.NUKtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)NUKListe.NUKfeld, (Array)new NUKListe.NUKtyp[NUKListe.sizeofNUKfeld + 1]);
                int sizeofNukfeld2 = NUKListe.sizeofNUKfeld;

                for (int index = 0; index <= sizeofNukfeld2; ++index)
                    NUKListe.NUKfeld[index] = NUKListe.NUKfeld_tmp[index];
                NUKListe.NUKfeld_tmp = null;
                // Unlike del_mat_item, this adds no placeholder when the list becomes empty.
                if (NUKListe.aktNUKi > NUKListe.sizeofNUKfeld)
                    NUKListe.aktNUKi = NUKListe.sizeofNUKfeld;
                NUKListe.aktNUK = NUKListe.NUKfeld[NUKListe.aktNUKi];
 
            }
        }

        public static void save_NUK()
        {
            // The current entry goes back into its slot before the count check and before anything
            // is written.
            NUKListe.NUKfeld[NUKListe.aktNUKi] = NUKListe.aktNUK;
            if (NUKListe.sizeofNUKfeld <= 0)
                return;
            // FileMode.Create empties iso.dat, and then entries 1..sizeofNUKfeld are written in
            // order.
            NUKListe.FIO.Open(Settings.basisdatenpfad + "iso.dat", FileMode.Create);
            int sizeofNukfeld = NUKListe.sizeofNUKfeld;

            for (int index = 1; index <= sizeofNukfeld; ++index)
            {
                object obj = NUKListe.NUKfeld[index];
                NUKListe.FIO.WriteClass(ref obj);
                NUKListe.NUKfeld[index] = (NUKListe.NUKtyp)obj;

            }
            NUKListe.FIO.Close();
        }

        public static void load_NUK()
        {
            // OpenOrCreate turns a missing iso.dat into an empty file, which takes the placeholder
            // branch.
            NUKListe.FIO.Open(Settings.basisdatenpfad + "iso.dat", FileMode.OpenOrCreate);
            checked
            {
                int index = 0;
                if (!NUKListe.FIO.EOF())
                {
                    while (!NUKListe.FIO.EOF())
                    {
                        ++index;
                        NUKListe.aktNUK = new NUKListe.NUKtyp();
                        ObjectSerializer fio = NUKListe.FIO;
                        object aktNuk = NUKListe.aktNUK;
                        fio.ReadClass(ref aktNuk);
                        NUKListe.aktNUK = (NUKListe.NUKtyp)aktNuk;
                        // The array grows by one slot per entry read and keeps the earlier ones,
                        // so three entries give Length 4.
                        NUKListe.NUKfeld = (NUKListe.NUKtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)NUKListe.NUKfeld, (Array)new NUKListe.NUKtyp[index + 1]);
                        NUKListe.NUKfeld[index] = NUKListe.aktNUK;
                        NUKListe.sizeofNUKfeld = index;
                        NUKListe.aktNUKi = index;
                    }

                }
                else
                {
                    // This renames the existing aktNUK object and appends that same object; its
                    // other fields keep their values.
                    NUKListe.aktNUK.m_name = "Nummer 1";
                    NUKListe.new_NUK_item(ref NUKListe.aktNUK);
                }

                NUKListe.FIO.Close();
                // After loading, entry 1 is current, whatever index the loop left.
                NUKListe.jump_NUK_first();
            }
        }

        public static void init_RPSFtyp()
        {
            // A third dimension of 92 gives rows 1..91, so 2 NUK entries and 3 materials give a
            // 3×4×92 array.
            NUKListe.RPSF_array = new NUKListe.RPSFtyp[NUKListe.sizeofNUKfeld + 1, MatListe.sizeofmatfeld + 1, 92];
            int sizeofNukfeld = NUKListe.sizeofNUKfeld;

            checked
            {
                for (int index1 = 1; index1 <= sizeofNukfeld; ++index1)
                {
                    int sizeofmatfeld = MatListe.sizeofmatfeld;
                    for (int index2 = 1; index2 <= sizeofmatfeld; ++index2)
                    {
                        var NUK = NUKListe.NUKfeld[index1];
                        var MAT = MatListe.matfeld[index2];
                        // As an example, an m_DateiFN of "ab" padded with spaces and an m_revmat
                        // of 7 give rpsf_dat/ab_7.rsf under the base data folder.
                        var pfad = Settings.basisdatenpfad + "rpsf_dat" + Path.DirectorySeparatorChar + Strings.Trim(NUK.m_DateiFN) + "_" + Strings.Trim(Conversions.ToString(MAT.m_revmat)) + ".rsf";
                        NUKListe.FIO.Open(pfad, FileMode.Open);
                        // A non-empty file is read for exactly 91 rows, while an empty one leaves
                        // that pair's rows null.
                        if (!NUKListe.FIO.EOF())
                        {
                            int index3 = 1;
                            do
                            {
                                // A fresh object per row gives ReadClass non-null fields to fill.
                                NUKListe.RPSFtyp rpsftyp = new NUKListe.RPSFtyp();
                                ObjectSerializer fio = NUKListe.FIO;
                                object obj = (object)rpsftyp;
                                fio.ReadClass(ref obj);
                                NUKListe.RPSF_array[index1, index2, index3] = (NUKListe.RPSFtyp)obj;
                                ++index3;
                            }
                            while (index3 <= 91);
                        }
                        NUKListe.FIO.Close();
                    }
                }

            }
        }

        public static void kill_RPSFtyp()
        {
            NUKListe.RPSF_array = null;
        }

        /// <summary>
        /// One row of an .rsf file is serialized as Nr, Dicke and RPSF in field order, 4 bytes
        /// each, so each row takes 12 bytes.
        /// </summary>
        public class RPSFtyp
        {
            // RPSF Liste einlesen
            public int Nr = default;
            public float Dicke = default;
            public float RPSF = default;
        }
    }
}
