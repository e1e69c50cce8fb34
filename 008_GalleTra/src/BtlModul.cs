/*
 * Keeps a grid of component records in shared static state. Each row is a component and its
 * columns hold sub-components, and column 0 of a row carries that row's AnzUBtl count.
 * new_btl_item and Einf_btl_item add rows, new_ubtl_item adds a sub-component to the current row
 * and widens every row when needed, and del_akt_btl removes a row or a sub-component. The cursor
 * aktzofbtlfeld/aktsofbtlfeld selects the cell that get_akt_btl and set_akt_btl work on, and the
 * jump methods move it. save_btl writes the used cells to btl.dat through the serializer and as
 * labelled text to btl.txt, and load_btl rebuilds the grid from btl.dat using the position each
 * record stores.
 */
using Microsoft.VisualBasic;
using System;
using System.IO;
using System.Windows.Forms;

namespace GalleTra
{
    public static class BtlModul
    {
        const int f_btl_size = 101;
        /// <summary>
        /// Serializer that save_btl and load_btl use for btl.dat; each pass opens it and closes it
        /// again.
        /// </summary>
        static ObjectSerializer FIO = new ObjectSerializer();
        public static BtlTyp aktBtl = new BtlTyp();
        /// <summary>
        /// Grid indexed [row, column] and sized [Dim1 + 1, Dim2 + 1]. Columns beyond a row's
        /// AnzUBtl are not part of that row, and after load_btl the cells for positions not present
        /// in the file are null.
        /// </summary>
        public static BtlTyp[,] BauteilFeld; 
        /// <summary>
        /// Scratch copy used while BauteilFeld is resized; it is set back to null after each use.
        /// </summary>
        static BtlTyp[,] hilffeld;
        /// <summary>
        /// Sub-component count of the current row, refreshed from its column-0 AnzUBtl by most
        /// methods that move the cursor or change the grid.
        /// </summary>
        public static int aktus;
        /// <summary>
        /// Highest row index and highest column index of BauteilFeld. Both bounds are inclusive, so
        /// loops run from 0 to Dim1 or Dim2.
        /// </summary>
        public static int Dim1;
        public static int Dim2;
        public static int default_btl_energie;
        /// <summary>
        /// Cursor: the current row and current column, used by get_akt_btl, set_akt_btl and the
        /// insert and delete methods.
        /// </summary>
        public static int aktzofbtlfeld;
        public static int aktsofbtlfeld;
        public static void set_default_btl_energie(ref int i)
        {
            default_btl_energie = i;
        }
        /// <summary>
        /// Resets sizes and cursor to zero but keeps BauteilFeld; kill_btlfeld drops the array
        /// itself.
        /// </summary>
        public static void init_btlfeld()
        {
            Dim1 = 0;
            Dim2 = 0;
            aktzofbtlfeld = 0;
            aktsofbtlfeld = 0;
            aktus = 0;
        }
        public static void kill_btlfeld()
        {
            BauteilFeld = null;
        }
        /// <summary>
        /// Appends a new row at index Dim1 + 1, fills it with a default record and moves the cursor
        /// to column 0 of that row.
        /// </summary>
        public static void new_btl_item()
        {
            BtlTyp abtl = new BtlTyp();
            int i, j;
            if (Dim1 > 0)
            {
                // hilffeld is null here, so CopyArray simply yields a new array of the current
                // size, and every cell is then copied into it by hand.
                hilffeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)hilffeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        hilffeld[i, j] = BauteilFeld[i, j];
                    }
                }
                Dim1 = Dim1 + 1;
                // With BauteilFeld set to null, CopyArray has nothing to preserve and yields the
                // new, larger empty array. The loop below copies the old rows back from hilffeld.
                BauteilFeld = null;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1 - 1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        BauteilFeld[i, j] = hilffeld[i, j];
                    }
                }
                hilffeld = null;
            }
            else
            {
                // First row: Dim1 becomes 1, so the array gets rows 0 and 1. Row 0, column 0
                // receives a record numbered 0/0 if that cell is empty.
                Dim1 = Dim1 + 1;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);

                if (BauteilFeld[0, 0] == null)
                    BauteilFeld[0, 0] = new BtlTyp();
                BauteilFeld[0, 0].NrUBtl = 0;
                BauteilFeld[0, 0].NrBtl = 0;
            }
            // Defaults for a new record are material 1, b_xyz 3, energy 1, zero geometry and an
            // empty name. b_rho is read from entry 1 of MatListe.matfeld, so that list must be
            // filled before any item is created.
            abtl.AnzUBtl = 0;
            abtl.b_name = "";
            abtl.b_x1 = 0;
            abtl.b_x2 = 0;
            abtl.b_dx = 0;
            abtl.b_wx = 0;
            abtl.b_y1 = 0;
            abtl.b_y2 = 0;
            abtl.b_dy = 0;
            abtl.b_wy = 0;
            abtl.b_z1 = 0;
            abtl.b_z2 = 0;
            abtl.b_dz = 0;
            abtl.b_wz = 0;
            abtl.b_xyz = 3;
            abtl.b_strk = 0;
            abtl.b_mat = 1;
            abtl.b_schw = 0;
            abtl.b_rho = MatListe.matfeld[abtl.b_mat].m_rho;
            abtl.b_energie = 1;
            // The same abtl instance goes into every column of the new row, so after the loop its
            // NrUBtl equals Dim2 and its NrBtl equals Dim1. save_btl rewrites both from the cell
            // position before writing.
            for (i = 0; i <= Dim2; i++)
            {
                abtl.NrUBtl = i;
                abtl.NrBtl = Dim1;
                BauteilFeld[Dim1, i] = abtl;
            }
            aktzofbtlfeld = Dim1;
            aktsofbtlfeld = 0;
            aktus = 0;
        }
        /// <summary>
        /// Inserts a default row at the cursor row instead of appending it. The grid grows by one
        /// row just as in new_btl_item, then the rows from the cursor onward shift one step toward
        /// the end.
        /// </summary>
        public static void Einf_btl_item()
        {
            BtlTyp abtl = new BtlTyp();
            int i, j;
            int aktzofbtlfeld_neu;
            aktzofbtlfeld_neu = aktzofbtlfeld;
            // With an empty grid the insert position becomes row 1, the first row after row 0.
            if (Dim1 == 0)
                aktzofbtlfeld_neu = 1;
            if (Dim1 > 0)
            {
                hilffeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)hilffeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        hilffeld[i, j] = BauteilFeld[i, j];
                    }
                }
                Dim1 = Dim1 + 1;
                BauteilFeld = null;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1 - 1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        BauteilFeld[i, j] = hilffeld[i, j];
                    }
                }
                hilffeld = null;
            }
            else
            {
                Dim1 = Dim1 + 1;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);

                if (BauteilFeld[0, 0] == null)
                    BauteilFeld[0, 0] = new BtlTyp();
                BauteilFeld[0, 0].NrUBtl = 0;
                BauteilFeld[0, 0].NrBtl = 0;
            }

            abtl.AnzUBtl = 0;
            abtl.b_name = "";
            abtl.b_x1 = 0;
            abtl.b_x2 = 0;
            abtl.b_dx = 0;
            abtl.b_wx = 0;
            abtl.b_y1 = 0;
            abtl.b_y2 = 0;
            abtl.b_dy = 0;
            abtl.b_wy = 0;
            abtl.b_z1 = 0;
            abtl.b_z2 = 0;
            abtl.b_dz = 0;
            abtl.b_wz = 0;
            abtl.b_xyz = 3;
            abtl.b_strk = 0;
            abtl.b_mat = 1;
            abtl.b_schw = 0;
            abtl.b_rho = MatListe.matfeld[abtl.b_mat].m_rho;
            abtl.b_energie = 1;
            for (i = 0; i <= Dim2; i++)
            {
                abtl.NrUBtl = i;
                abtl.NrBtl = Dim1;
                BauteilFeld[Dim1, i] = abtl;
            }
            // The shift runs from the last old row backwards, so no row is overwritten before it
            // is copied. For example, with Dim1 now 4 and the cursor on 2, row 3 moves to 4 and
            // row 2 moves to 3, replacing the default row placed at 4.
            for (i = Dim1 - 1; i >= aktzofbtlfeld_neu; i--)
            {
                for (j = 0; j <= Dim2; j++)
                {
                    BauteilFeld[i + 1, j] = BauteilFeld[i, j];
                }
            }
            aktzofbtlfeld = aktzofbtlfeld_neu;
            aktsofbtlfeld = 0;
            // Column 0 of the insert position receives the new record, and the cursor moves there.
            BauteilFeld[aktzofbtlfeld, aktsofbtlfeld] = abtl;
            aktus = 0;
        }
        /// <summary>
        /// Adds one sub-component to the current row: AnzUBtl in column 0 grows by one and becomes
        /// the cursor column. If that column lies beyond Dim2, the grid first gains one column for
        /// all rows.
        /// </summary>
        public static void new_ubtl_item()
        {
            BtlTyp abtl = new BtlTyp();
            BauteilFeld[aktzofbtlfeld, 0].AnzUBtl = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl + 1;
            aktsofbtlfeld = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
            if (BauteilFeld[aktzofbtlfeld, 0].AnzUBtl > Dim2)
            {
                // Widening uses the same copy-out, reallocate and copy-back steps as adding a row,
                // here with Dim2 growing by one.
                hilffeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)hilffeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (int i = 0; i <= Dim1; i++)
                {
                    for (int j = 0; j <= Dim2; j++)
                    {
                        hilffeld[i, j] = BauteilFeld[i, j];
                    }
                }
                Dim2 = Dim2 + 1;
                BauteilFeld = null;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (int i = 0; i <= Dim1; i++)
                {
                    for (int j = 0; j <= Dim2 - 1; j++)
                    {
                        BauteilFeld[i, j] = hilffeld[i, j];
                    }
                }
                hilffeld = null;
                abtl.AnzUBtl = 0;
                abtl.b_name = "";
                abtl.b_x1 = 0;
                abtl.b_x2 = 0;
                abtl.b_dx = 0;
                abtl.b_wx = 0;
                abtl.b_y1 = 0;
                abtl.b_y2 = 0;
                abtl.b_dy = 0;
                abtl.b_wy = 0;
                abtl.b_z1 = 0;
                abtl.b_z2 = 0;
                abtl.b_dz = 0;
                abtl.b_wz = 0;
                abtl.b_xyz = 3;
                abtl.b_strk = 0;
                abtl.b_mat = 1;
                abtl.b_schw = 0;
                abtl.b_rho = MatListe.matfeld[abtl.b_mat].m_rho;
                abtl.b_energie = 1;
                // The new last column of every row is filled with one shared instance. The same
                // instance is reset below and also stored in the current cell.
                for (int i = 0; i <= Dim1; i++)
                {
                    abtl.NrBtl = Dim1;
                    abtl.NrUBtl = i;
                    BauteilFeld[i, Dim2] = abtl;
                }
            }
            // Record for the current cell. For example, a row with AnzUBtl 2 and Dim2 2 reaches
            // AnzUBtl 3, which forces Dim2 to 3, and the record lands in column 3.
            abtl.AnzUBtl = 0;
            abtl.b_name = "";
            abtl.b_x1 = 0;
            abtl.b_x2 = 0;
            abtl.b_dx = 0;
            abtl.b_wx = 0;
            abtl.b_y1 = 0;
            abtl.b_y2 = 0;
            abtl.b_dy = 0;
            abtl.b_wy = 0;
            abtl.b_z1 = 0;
            abtl.b_z2 = 0;
            abtl.b_dz = 0;
            abtl.b_wz = 0;
            abtl.b_xyz = 3;
            abtl.b_strk = 0;
            abtl.b_mat = 1;
            abtl.b_schw = 0;
            abtl.b_rho = MatListe.matfeld[abtl.b_mat].m_rho;
            abtl.b_energie = 1;
            BauteilFeld[aktzofbtlfeld, aktsofbtlfeld] = abtl;
            aktus = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
        }
        /// <summary>
        /// Moves the cursor one row forward, no further than Dim1, and back to column 0.
        /// </summary>
        public static void jump_btl_n()
        {
            if (aktzofbtlfeld < Dim1)
            {
                aktzofbtlfeld = aktzofbtlfeld + 1;
                aktus = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
                aktsofbtlfeld = 0;
            }
        }
        /// <summary>
        /// Moves the cursor one row back but stops at row 1, so row 0 is never reached this way.
        /// </summary>
        public static void jump_btl_v()
        {
            if (aktzofbtlfeld > 1)
            {
                aktzofbtlfeld = aktzofbtlfeld - 1;
                aktus = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
                aktsofbtlfeld = 0;
            }
        }
        /// <summary>
        /// Column moves stay between 0 and the row's AnzUBtl; cells beyond that count are not
        /// visited.
        /// </summary>
        public static void jump_ubtl_n()
        {
            if (aktsofbtlfeld < BauteilFeld[aktzofbtlfeld, 0].AnzUBtl)
            {
                aktsofbtlfeld = aktsofbtlfeld + 1;
            }
        }
        public static void jump_ubtl_v()
        {
            if (aktsofbtlfeld > 0)
            {
                aktsofbtlfeld = aktsofbtlfeld - 1;
            }
        }
        /// <summary>
        /// Returns the stored instance itself, not a copy, so changing its fields changes the grid
        /// directly. Returns null when no grid exists.
        /// </summary>
        public static BtlTyp get_akt_btl()
        {
            BtlTyp abtl = default;
            if (BauteilFeld != null)
            {
                abtl = BauteilFeld[aktzofbtlfeld, aktsofbtlfeld];
            }
            else
            {
                abtl = null;
            }
            return abtl;
        }
        /// <summary>
        /// Replaces the cursor cell with the given reference and does nothing when there is no
        /// grid. The ref parameter is not reassigned.
        /// </summary>
        public static void set_akt_btl(ref BtlTyp abtl)
        {
            if (BauteilFeld != null)
            {
                BauteilFeld[aktzofbtlfeld, aktsofbtlfeld] = abtl;
            }
        }
        /// <summary>
        /// With the cursor on column 0 the whole row is removed; on a sub-component column only
        /// that entry is removed. Both cases need Dim1 above 1, so the last row besides row 0 is
        /// never deleted.
        /// </summary>
        public static void del_akt_btl()
        {
            int i, j;
            BtlTyp[,] hilffld = default;
            if ((aktsofbtlfeld == 0 & Dim1 > 1))
            {
                // Rows after the cursor move up by one, then the array is rebuilt through hilffld
                // one row smaller, which drops the old last row.
                for (i = aktzofbtlfeld + 1; i <= Dim1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        BauteilFeld[i - 1, j] = BauteilFeld[i, j];
                    }
                }
                Dim1 = Dim1 - 1;
                hilffld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)hilffld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        hilffld[i, j] = BauteilFeld[i, j];
                    }
                }
                BauteilFeld = null;
                BauteilFeld = (BtlTyp[,])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)BauteilFeld, new BtlTyp[Dim1 + 1, Dim2 + 1]);
                for (i = 0; i <= Dim1; i++)
                {
                    for (j = 0; j <= Dim2; j++)
                    {
                        BauteilFeld[i, j] = hilffld[i, j];
                    }
                }
                hilffld = null;
                // Deleting the last row leaves the cursor past the end, so it is pulled back. For
                // example, Dim1 3 with the cursor on 3 gives Dim1 2 and cursor 2.
                if (aktzofbtlfeld > Dim1)
                {
                    aktzofbtlfeld = Dim1;
                    aktus = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
                }
            }
            else if (Dim1 > 1)
            {
                // This branch is reached only with the cursor column above 0. Entries after it
                // move one column left, the count in column 0 drops by one and the cursor steps
                // back one column, while Dim2 stays unchanged.
                for (j = aktsofbtlfeld + 1; j <= BauteilFeld[aktzofbtlfeld, 0].AnzUBtl; j++)
                {
                    BauteilFeld[aktzofbtlfeld, j - 1] = BauteilFeld[aktzofbtlfeld, j];
                }
                if (BauteilFeld[aktzofbtlfeld, 0].AnzUBtl > 0)
                    BauteilFeld[aktzofbtlfeld, 0].AnzUBtl = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl - 1;
                if (aktsofbtlfeld > 0)
                    aktsofbtlfeld = aktsofbtlfeld - 1;
                aktus = BauteilFeld[aktzofbtlfeld, 0].AnzUBtl;
            }
        }
        /// <summary>
        /// Writes rows 0 to Dim1, and in each row columns 0 to that row's AnzUBtl. The data goes
        /// first to btl.dat through the serializer and then as labelled text to btl.txt in the
        /// project directory.
        /// </summary>
        public static void save_btl()
        {
            FIO.Open(Settings.projektverzeichnis + "btl.dat", FileMode.Create);
            int i, j;
            BtlTyp ExVal;
            for (i = 0; i <= Dim1; i++)
            {
                for (j = 0; j <= BauteilFeld[i, 0].AnzUBtl; j++)
                {
                    ExVal = BauteilFeld[i, j];
                    // The cell position is stamped into the stored record itself before writing,
                    // and load_btl relies on it to put each record back in its cell.
                    ExVal.NrUBtl = j;
                    ExVal.NrBtl = i;
                    Object obj_ExVal = ExVal;
                    FIO.WriteClass(ref obj_ExVal);
                    ExVal = (BtlTyp)obj_ExVal;
                }
            }
            FIO.Close();
            // Dir returns an empty string when the file does not exist, so an existing btl.txt is
            // deleted before it is written anew.
            if (Microsoft.VisualBasic.FileSystem.Dir(Settings.projektverzeichnis + "btl.txt", FileAttribute.Normal) != "")
            {
                Microsoft.VisualBasic.FileSystem.Kill(Settings.projektverzeichnis + "btl.txt");
            }
            // File number 1 holds the text output and is closed at the end. Each record yields
            // labelled lines for some of its fields, followed by an empty line.
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "btl.txt", OpenMode.Output, OpenAccess.Default, OpenShare.Default, -1);
            {
                BtlTyp withBlock = default;
                for (i = 0; i <= Dim1; i++)
                {
                    for (j = 0; j <= BauteilFeld[i, 0].AnzUBtl; j++)
                    {
                        withBlock = BauteilFeld[i, j];
                        withBlock.NrUBtl = j;
                        withBlock.NrBtl = i;
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, ("{*Name*}" + withBlock.b_name));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*Anzahl der UBtl*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.AnzUBtl));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*x1*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_x1));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*x2*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_x2));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*y1*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_y1));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*y2*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_y2));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*z1*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_z1));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*z2*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_z2));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*dx*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_dx));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*dy*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_dy));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*dz*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_dz));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*energie*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_energie));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*is*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.NrUBtl));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*iz*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.NrBtl));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*Material*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_mat));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*Rho*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_rho));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*wz*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_wz));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*XYZ*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_xyz));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "{*Stärke*}" + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(withBlock.b_strk));
                        Microsoft.VisualBasic.FileSystem.PrintLine(1, "");
                    }
                }
            }
            Microsoft.VisualBasic.FileSystem.FileClose(1);
        }
        /// <summary>
        /// Rebuilds the grid from btl.dat in two passes: the first finds the highest stored row and
        /// column numbers, and the second places each record at its stored position. An empty file
        /// yields default rows through new_btl_item instead.
        /// </summary>
        public static void load_btl()
        {
            int i, j;
            BtlTyp abtl = new BtlTyp();
            {
                var withBlock = abtl;
                j = 0; i = 0;
                FIO.Open(Settings.projektverzeichnis + "btl.dat", FileMode.Open);
                if ((!(FIO.EOF())))
                {
                    {
                        while (FIO.EOF() != true)
                        {
                            Object obj_withBlock = withBlock;
                            FIO.ReadClass(ref obj_withBlock);
                            withBlock = (BtlTyp)obj_withBlock;
                            if (withBlock.NrBtl > i)
                                i = withBlock.NrBtl;
                            if (withBlock.NrUBtl > j)
                                j = withBlock.NrUBtl;
                        }
                    }
                    // The size comes from the largest numbers found; records up to NrBtl 3 and
                    // NrUBtl 2 give a 4 by 3 grid. Cells for positions that are not in the file
                    // stay null.
                    BauteilFeld = new BtlTyp[i + 1, j + 1];
                    FIO.Close();
                    // Reopening the file starts the second pass from the beginning.
                    FIO.Open(Settings.projektverzeichnis + "btl.dat", FileMode.Open);
                    {
                        while (FIO.EOF() != true)
                        {
                            // A fresh instance per record keeps each cell a separate object.
                            abtl = new BtlTyp();
                            Object obj_abtl = abtl;
                            FIO.ReadClass(ref obj_abtl);
                            abtl = (BtlTyp)obj_abtl;
                            BauteilFeld[abtl.NrBtl, abtl.NrUBtl] = abtl;
                        }
                    }
                }
                else
                {
                    // Two calls add rows, then i is set to 1 and j stays 0, so the assignments
                    // below leave Dim1 at 1 and Dim2 at 0.
                    new_btl_item();
                    new_btl_item();
                    i = 1;
                }
            }
            FIO.Close();
            Dim1 = i;
            Dim2 = j;
            // The cursor starts on row 1, column 0; aktus is not updated here.
            aktzofbtlfeld = 1;
            aktsofbtlfeld = 0;
        }
        /// <summary>
        /// Record for one component or sub-component. Because it is a class, storing it in a cell
        /// or returning it from get_akt_btl passes the reference, not a copy.
        /// </summary>
        public class BtlTyp
        {
            /// <summary>
            /// Row and column position of the record in BauteilFeld, written by save_btl and read
            /// back by load_btl.
            /// </summary>
            public int NrBtl;
            public int NrUBtl;
            /// <summary>
            /// Marks b_name as a fixed-length string of 20 characters for Visual Basic style file
            /// I/O.
            /// </summary>
            [Microsoft.VisualBasic.VBFixedString(20)]
            public string b_name;
            /// <summary>
            /// Number of sub-components; the grid methods read only the value in a row's column 0.
            /// </summary>
            public int AnzUBtl;
            public float b_x1;
            public float b_x2;
            public float b_dx;
            public float b_wx;
            public float b_y1;
            public float b_y2;
            public float b_dy;
            public float b_wy;
            public float b_z1;
            public float b_z2;
            public float b_dz;
            public float b_wz;
            public byte b_xyz;
            public float b_strk;
            public int b_mat;
            public float b_schw;
            public float b_rho;
            public int b_energie;
            /// <summary>
            /// The module replaces this default name with an empty string when it creates items.
            /// </summary>
            public BtlTyp()
            {
                b_name = "b_name";
            }
        }
    }
}
