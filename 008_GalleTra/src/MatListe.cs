/*
 * Holds the material list as a 1-based array with a current entry and its index, and reads and
 * writes it as mat.dat in the base data folder through ObjectSerializer. new_mat_item appends
 * entries, the jump methods move through the list after first copying the current entry back into
 * its slot, and del_mat_item removes entries. Loading an empty file and deleting the last entry
 * both add a placeholder entry named "Nummer 1". save_mat writes the file and then reloads the
 * list from it, so after saving, the first entry is current.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using System.IO;

namespace GalleTra
{
    [StandardModule]
    public sealed class MatListe
    {
        // Einlesen mehrerer Datensätze
        public static mattyp[] matfeld;
        public static mattyp aktmat;
        public static int sizeofmatfeld;
        public static int aktmati;
        /// <summary>
        /// This scratch array is used only inside del_mat_item, which sets it back to null.
        /// </summary>
        public static MatListe.mattyp[] mathfeld;
        private const int f_mat_size = 76;
        private static ObjectSerializer FIO = new ObjectSerializer();

        // mat-Liste
        public class mattyp
        {
            /// <summary>
            /// Fields are serialized in order, so each entry takes 20 + 4 + 4 + 40 + 4 + 4 = 76
            /// bytes in mat.dat.
            /// </summary>
            [VBFixedString(20)]
            public string m_name;
            public float m_rho;
            public int m_col;
            [VBFixedString(40)]
            public string m_filen;
            /// <summary>
            /// NUKListe.init_RPSFtyp puts this number into the .rsf file name it builds for each
            /// material.
            /// </summary>
            public int m_revmat;
            public float m_cor;
            public mattyp()
            {
                // Only the strings need defaults, because number fields can't be null and a null
                // string makes the serializer throw.
                this.m_name = "m_name";
                this.m_filen = "m_filen";
            }
        }

        public static void init_matfeld()
        {
            // Only the count is reset and matfeld keeps its array; a count of 0 is what puts a
            // placeholder added by new_mat_item at index 1.
            MatListe.sizeofmatfeld = 0;
        }

        public static void kill_matfeld()
        {
            MatListe.matfeld = null;
            MatListe.sizeofmatfeld = 0;
        }

        /// <summary>
        /// This stores the caller's object itself and makes it current: with 2 entries it lands at
        /// index 3, and aktmati becomes 3.
        /// </summary>
        public static void new_mat_item(ref MatListe.mattyp a)
        {
            ++MatListe.sizeofmatfeld;
            MatListe.matfeld = (MatListe.mattyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)MatListe.matfeld, (Array)new MatListe.mattyp[MatListe.sizeofmatfeld + 1]);
            MatListe.matfeld[MatListe.sizeofmatfeld] = a;
            MatListe.aktmat = a;
            MatListe.aktmati = MatListe.sizeofmatfeld;
        }

        public static void jump_mat_n()
        {
            // Writing back first keeps an aktmat that was replaced by another object from being
            // lost when the index moves.
            MatListe.matfeld[MatListe.aktmati] = MatListe.aktmat;
            // At the last entry the index stays put, and the same entry is loaded again.
            if (MatListe.aktmati < MatListe.sizeofmatfeld)
                ++MatListe.aktmati;
            MatListe.aktmat = MatListe.matfeld[MatListe.aktmati];
        }

        public static void jump_mat_v()
        {
            MatListe.matfeld[MatListe.aktmati] = MatListe.aktmat;
            if (MatListe.aktmati > 1)
                --MatListe.aktmati;
            MatListe.aktmat = MatListe.matfeld[MatListe.aktmati];
        }

        public static void jump_mat_first()
        {
            // This needs an entry at index 1, which load_mat and del_mat_item ensure.
            MatListe.aktmati = 1;
            MatListe.aktmat = MatListe.matfeld[MatListe.aktmati];
        }

        public static void del_mat_item(ref int i)
        {
            checked
            {
                // i is a 1-based position and is read only, even though it is passed by ref.
                if (MatListe.sizeofmatfeld <= 0)
                    return;

                if (MatListe.sizeofmatfeld == i)
                {
                    MatListe.sizeofmatfeld = i - 1;
                }
                else
                {
                    // Later entries shift down one slot: with 4 entries and i = 2, slots 2..3 get
                    // entries 3..4 and the count becomes 3.
                    int num1 = i + 1;
                    int num2 = MatListe.sizeofmatfeld;
                    for (int index = num1; index <= num2; ++index)
                        MatListe.matfeld[index - 1] = MatListe.matfeld[index];
                    --MatListe.sizeofmatfeld;
                }
                // Copying out to mathfeld and back trims matfeld to sizeofmatfeld + 1 slots, which
                // drops the stale last slot.
                MatListe.mathfeld = (MatListe.mattyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)MatListe.mathfeld, (Array)new MatListe.mattyp[MatListe.sizeofmatfeld + 1]);
                int sizeofmatfeld1 = MatListe.sizeofmatfeld;

                for (int index = 0; index <= sizeofmatfeld1; ++index)
                    MatListe.mathfeld[index] = MatListe.matfeld[index];
                MatListe.matfeld = null;
                MatListe.matfeld = (MatListe.mattyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)MatListe.matfeld, (Array)new MatListe.mattyp[MatListe.sizeofmatfeld + 1]);
                int sizeofmatfeld2 = MatListe.sizeofmatfeld;

                for (int index = 0; index <= sizeofmatfeld2; ++index)
                    MatListe.matfeld[index] = MatListe.mathfeld[index];
                MatListe.mathfeld = null;
                // aktmati keeps its number unless it now points past the end, so after deleting an
                // entry below it, the entry that followed becomes current.
                if (MatListe.aktmati > MatListe.sizeofmatfeld)
                    MatListe.aktmati = MatListe.sizeofmatfeld;
                if (MatListe.sizeofmatfeld == 0)
                {
                    // As in load_mat, one placeholder material keeps index 1 present.
                    MatListe.mattyp p = new MatListe.mattyp();
                    p.m_name = "Nummer 1";
                    p.m_filen = "";
                    p.m_col = 0;
                    p.m_rho = 0.0f;
                    MatListe.new_mat_item(ref p);
                    return;
                }
                MatListe.aktmat = MatListe.matfeld[MatListe.aktmati];
            }
        }

        public static void save_mat()
        {
            // The write-back below would otherwise put null into the array, and the serializer
            // throws on null.
            if (MatListe.aktmat == null) throw new Exception("aktmat should not be null.");

            MatListe.matfeld[MatListe.aktmati] = MatListe.aktmat;
            if (MatListe.sizeofmatfeld > 0)
            {
                // FileMode.Create empties mat.dat, and then entries 1..sizeofmatfeld are written
                // in order.
                MatListe.FIO.Open(Settings.basisdatenpfad + "mat.dat", FileMode.Create);
                checked
                {
                    int sizeofmatfeld = MatListe.sizeofmatfeld;

                    for (int index = 1; index <= sizeofmatfeld; ++index)
                    {
                        object obj = MatListe.matfeld[index];
                        MatListe.FIO.WriteClass(ref obj);
                        MatListe.matfeld[index] = (mattyp)obj;
                    }
                }
                MatListe.FIO.Close();
            }

            // kill_matfeld drops the array so that load_mat's CopyArray starts fresh, and the
            // reload makes entry 1 current.
            MatListe.kill_matfeld();
            MatListe.init_matfeld();
            MatListe.load_mat();
        }

        public static void load_mat()
        {
            // OpenOrCreate turns a missing mat.dat into an empty file, which takes the placeholder
            // branch.
            MatListe.FIO.Open(Settings.basisdatenpfad + "mat.dat", FileMode.OpenOrCreate);
            checked
                {
                    int num = 0;
                    if (!MatListe.FIO.EOF())
                    {
                        while (!MatListe.FIO.EOF())
                        {
                            ++num;
                            MatListe.aktmat = new MatListe.mattyp();
                            ObjectSerializer fio = MatListe.FIO;
                            object aktmat = MatListe.aktmat;
                            fio.ReadClass(ref aktmat);
                            MatListe.aktmat = (MatListe.mattyp)aktmat;
                            // The array grows by one slot per entry read and keeps the earlier
                            // entries, so three entries give Length 4.
                            MatListe.matfeld = (MatListe.mattyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)MatListe.matfeld, (Array)new MatListe.mattyp[num + 1]);
                            MatListe.matfeld[num] = MatListe.aktmat;
                            MatListe.sizeofmatfeld = num;
                            MatListe.aktmati = num;
                        }
                    }
                    else
                    {
                        // An empty file yields the single entry "Nummer 1" with an empty m_filen
                        // and zero m_col and m_rho.
                        MatListe.aktmat = new MatListe.mattyp();
                        MatListe.aktmat.m_name = "Nummer 1";
                        MatListe.aktmat.m_filen = "";
                        MatListe.aktmat.m_col = 0;
                        MatListe.aktmat.m_rho = 0.0f;
                        var temp = MatListe.aktmat;
                        MatListe.new_mat_item(ref temp);
                        MatListe.aktmat = temp;
                    }
                    MatListe.FIO.Close();
                    // Whatever index the loop left, the first entry becomes current.
                    MatListe.aktmati = 1;
                    MatListe.aktmat = MatListe.matfeld[MatListe.aktmati];
                }
        }
    }
}
