/*
 * Provides text-output helpers: a cursor position shared in prax and pray, cursor routines that
 * take coordinates, and getformstr, which formats a number right-aligned in an eight-column field
 * with a chosen number of decimals. curlf moves to the stored column and four units below the
 * stored row.
 */
using Microsoft.VisualBasic;
using System;
using System.Runtime.InteropServices;

namespace GalleTra
{
    public static class Protokoll
    {
        /// <summary>
        /// Cursor column and row; curlf reads them but does not change them.
        /// </summary>
        public static float prax;
        public static float pray;

        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern void Sleep(int dwMilliseconds);

        public static void curxy(int x, int y)
        {
        }

        public static void acurx(ref float a)
        {
        }

        public static void acury(ref float a)
        {
        }

        public static void ocurx(ref float o)
        {
        }

        public static void curlf()
        {
            checked
            {
                // Rounds the stored position to whole units and steps the row down by 4.
                curxy((int)Math.Round((double)prax), (int)Math.Round((double)(pray + 4f)));
            }
        }

        public static void curx(ref float x)
        {
        }

        /// <summary>
        /// Gibt Funktionsergebnisse mit bestimmter Genauigkeit und richtiger
        /// Stellenzahl aus.
        /// </summary>
        /// <param name="i">
        /// i : Rückgabeparameter als Einzelwert
        /// </param>
        /// <param name="c">
        /// c : Anzahl zulässiger Nachkommastellen (minimal 0 ,maximal 5)
        /// </param>
        public static string getformstr(double i, ref int c)
        {
            string returnValue;
            int j;
            string lfs;
            string st = "0.";
            int loopTo;
            // st becomes a format pattern with exactly c decimals, so c = 2 gives "0.00"; c of 0
            // or less gives "0".
            if (c > 0)
            {
                loopTo = c;
                for (j = 1; j <= loopTo; j++)
                    st += "0";
            }
            else
            {
                st = "0";
            }

            // j counts the characters before the decimal point, the minus sign included. Values of
            // 100000 and above, or -100000 and below, switch to the VB "Scientific" named format
            // and force c to 5.
            j = 0;
            double wert = i;
            if (wert <= -100000d)
            {
                j = 3;
                st = "Scientific";
                c = 5;
            }
            else if (wert <= -10000d)
            {
                j = 6;
            }
            else if (wert <= -1000d)
            {
                j = 5;
            }
            else if (wert <= -100d)
            {
                j = 4;
            }
            else if (wert <= -10d)
            {
                j = 3;
            }
            else if (wert < 0d)
            {
                j = 2;
            }
            else if (wert < 10d)
            {
                j = 1;
            }
            else if (wert < 100d)
            {
                j = 2;
            }
            else if (wert < 1000d)
            {
                j = 3;
            }
            else if (wert < 10000d)
            {
                j = 4;
            }
            else if (wert < 100000d)
            {
                j = 5;
            }
            else
            {
                j = 2;
                st = "Scientific";
                c = 5;
            }
            // Nonzero values too small to show with c decimals (|i| below 10^-c) also switch to
            // scientific; with c = 0 this applies to any nonzero value under 1.
            if (!(i == 0d) & Math.Abs(i) < 1d / Math.Exp(Math.Log(10d) * c))
            {
                c = 5;
                if (i > 0d)
                {
                    j = 2;
                    st = "Scientific";
                }
                else
                {
                    j = 3;
                    st = "Scientific";
                }
            }

            lfs = Strings.Format(i, st);
            // c grows by one for the decimal point, and the caller sees the change through ref.
            // Example: i = 3.14159, c = 2 gives "3.14", c = 3, j = 1, so 8 - 1 - 3 = 4 spaces and
            // "    3.14"; i = -12.5, c = 1 gives "   -12.5".
            if (c > 0)
                c = checked(c + 1);
            // Math.Max keeps the padding at zero when the text is already eight columns or wider.
            returnValue = new string(' ', Math.Max(0, checked(8 - j - c))) + lfs;
            return returnValue;
        }
    }
}
