/*
 * Keeps a list of grw layer records in memory as a 1-based array with a current record and its
 * index. It loads and saves the list to grw.dat in the base data folder through ObjectSerializer,
 * and it keeps the current index in agrw.dat in the project folder. init_grwfeld has to run before
 * load_grw, because it reads that index and creates the array with its unused slot 0; load_grw
 * then picks the current record by the index. new_grw_item, jump_grw_n and jump_grw_v each write
 * the new index back to agrw.dat, so init_grwfeld finds the same position on the next start.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace GalleTra
{
    [StandardModule]
    public sealed class GewListe
    {

        // Einlesen mehrerer Datensätze
        public static GewListe.grwtyp[] grwfeld;



        // grw Schichtenliste
        public class grwtyp
        {
            /// <summary>
            /// ObjectSerializer writes these public fields in the order GetFields returns them,
            /// each string padded to its fixed length, so a record takes 3×40 + 10×10×40 + 2×40 =
            /// 4200 bytes and the field order is the file layout.
            /// </summary>
            [VBFixedString(40)]
            public string t1;

            [VBFixedString(40)]
            public string t2;

            [VBFixedString(40)]
            public string t3;

            /// <summary>
            /// VBFixedArray(10, 10) makes the serializer visit positions 1..10 in both dimensions,
            /// 100 cells, with the first index varying fastest.
            /// </summary>
            [VBFixedArray(10, 10)]
            public GewListe.String40[,] g_n;

            [VBFixedString(40)]
            public string ausw;

            [VBFixedString(40)]
            public string vm;
            public grwtyp()
            {
                // The strings start non-null because the serializer throws on any null it reaches,
                // and ReadClass needs a filled object to read into.
                this.t1 = "t1";
                this.t2 = "t2";
                this.t3 = "t3";
                // Only indices 1..10 get a String40; row 0 and column 0 stay null, and the
                // serializer never reaches them.
                this.g_n = new String40[11, 11];

                for (int i = 1; i < 11; i++)
                {
                    for (int j = 1; j < 11; j++)
                        this.g_n[i, j] = new String40();
                }

                this.ausw = "";
                this.vm = "";
            }
        }

        public static grwtyp aktgrw;
        public static int aktgrwz;
        public static int sizeofgrwfeld;
        private const int f_grw_size = 4200;
        private static ObjectSerializer FIO = new ObjectSerializer();
        public class String40
        {
            [VBFixedString(40)]
            public string value;
            public String40()
            {
                this.value = "";
            }
        }
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void init_grwfeld()
        {
            // In Random mode with record length 4, each record holds one int, and record 1 is the
            // saved current index.
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "agrw.dat", OpenMode.Random, OpenAccess.Default, OpenShare.Default, 4);
            FileSystem.FileGet(1, ref GewListe.aktgrwz, 1L);
            if (FileSystem.LOF(1) < 4L)
            {
                // If the file does not hold a whole record 1, the index starts at 1 and is written
                // back so the next start finds it.
                GewListe.aktgrwz = 1;
                FileSystem.FilePut(1, GewListe.aktgrwz, 1L);
            }
            FileSystem.FileClose(new int[1] { 1 });
            // The one-slot array holds only the unused slot 0, and load_grw grows it from there;
            // sizeofgrwfeld is not reset here.
            GewListe.grwfeld = new grwtyp[1];
        }

        public static void kill_grwfeld()
        {
            GewListe.grwfeld = null;
            GewListe.sizeofgrwfeld = 0;
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void new_grw_item()
        {
            // new_grw_item creates a new blank aktgrw and appends it as a new last entry.
            GewListe.aktgrw = new GewListe.grwtyp();
            int index = 1;
            ++GewListe.sizeofgrwfeld;
            // CopyArray keeps the existing entries. Size+1 slots leaves indices 1..size.
            GewListe.grwfeld = (GewListe.grwtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)GewListe.grwfeld, (Array)new GewListe.grwtyp[GewListe.sizeofgrwfeld + 1]);
            do
            {
                for (int index2 = 1; index2 <= 10; ++index2)
                    GewListe.aktgrw.g_n[index, index2].value = " ";
                ++index;
            }
            while (index <= 10);
            // This overrides the constructor's placeholder texts with empty strings, which are
            // saved as 40 spaces each.
            GewListe.aktgrw.t1 = "";
            GewListe.aktgrw.t2 = "";
            GewListe.aktgrw.t3 = "";
            // The new record becomes current: with 3 records the new one is number 4, and aktgrwz
            // becomes 4.
            GewListe.aktgrwz = GewListe.sizeofgrwfeld;
            GewListe.grwfeld[GewListe.sizeofgrwfeld] = GewListe.aktgrw;
            // Record 1 of agrw.dat is rewritten so that init_grwfeld finds this index next time.
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "agrw.dat", OpenMode.Random, OpenAccess.Default, OpenShare.Default, 4);
            FileSystem.FilePut(1, GewListe.aktgrwz, 1L);
            FileSystem.FileClose(new int[1] { 1 });
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void jump_grw_n()
        {
            // The index range is 1..sizeofgrwfeld, so at the last record nothing moves and nothing
            // is written.
            if (GewListe.aktgrwz >= GewListe.sizeofgrwfeld)
                return;
            ++GewListe.aktgrwz;
            // aktgrw refers to the array element itself, so field edits made through it already
            // land in grwfeld.
            GewListe.aktgrw = GewListe.grwfeld[GewListe.aktgrwz];
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "agrw.dat", OpenMode.Random, OpenAccess.Default, OpenShare.Default, 4);
            FileSystem.FilePut(1, GewListe.aktgrwz, 1L);
            FileSystem.FileClose(new int[1] { 1 });
        }
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void jump_grw_v()
        {
            if (GewListe.aktgrwz <= 1)
                return;
            --GewListe.aktgrwz;
            GewListe.aktgrw = GewListe.grwfeld[GewListe.aktgrwz];
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "agrw.dat", OpenMode.Random, OpenAccess.Default, OpenShare.Default, 4);
            FileSystem.FilePut(1, GewListe.aktgrwz, 1L);
            FileSystem.FileClose(new int[1] { 1 });
        }

        public static void del_grw_item(ref int i)
        {
        }

        public static void save_grw()
        {
            // A Length of 1 or less means there is no record beyond slot 0, so nothing is written
            // and grw.dat keeps its content.
            if (GewListe.grwfeld.Length <= 1)
                return;
            // This puts the current record back in its slot in case aktgrw now refers to a
            // different object.
            GewListe.grwfeld[GewListe.aktgrwz] = GewListe.aktgrw;
            // FileMode.Create truncates grw.dat. Every slot 1..Length-1 is rewritten in order.
            GewListe.FIO.Open(Settings.basisdatenpfad + "grw.dat", FileMode.Create);
            checked
            {
                int num = GewListe.grwfeld.Length - 1;
                int index = 1;
                while (index <= num)
                {
                    object obj = GewListe.grwfeld[index];
                    GewListe.FIO.WriteClass(ref obj);
                    GewListe.grwfeld[index] = (grwtyp)obj;
                    ++index;
                }
            }
            GewListe.FIO.Close();
        }

        public static void load_grw()
        {
            GewListe.FIO.Open(Settings.basisdatenpfad + "grw.dat", FileMode.Open);
            checked
            {
                int num = 0;
                while (!GewListe.FIO.EOF())
                {
                    ++num;
                    // Each record read grows the array by one slot and keeps the earlier ones, so
                    // two records end with Length 3.
                    GewListe.grwfeld = (GewListe.grwtyp[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)GewListe.grwfeld, (Array)new GewListe.grwtyp[num + 1]);
                    GewListe.grwfeld[num] = new GewListe.grwtyp();
                    object obj = GewListe.grwfeld[num];
                    GewListe.FIO.ReadClass(ref obj);
                    GewListe.grwfeld[num] = (GewListe.grwtyp)obj;
                }
                GewListe.sizeofgrwfeld = num;
            }

            GewListe.FIO.Close();
            // For an empty file, new_grw_item adds one blank record, makes it current and saves
            // index 1 to agrw.dat.
            if (GewListe.sizeofgrwfeld == 0)
                GewListe.new_grw_item();
            // aktgrwz comes from init_grwfeld or new_grw_item and has to lie within
            // 1..sizeofgrwfeld.
            GewListe.aktgrw = GewListe.grwfeld[GewListe.aktgrwz];
        }
    }
}
