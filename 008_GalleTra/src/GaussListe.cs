/*
 * Solves a 3 by 3 linear system held as an augmented matrix in the shared rmatrix, with rows and
 * columns counted from 1 and the right-hand side in column 4. gauss swaps rows only where a pivot
 * is zero, eliminates below the diagonal with mula_plus_b, and back-substitutes. The solution x1,
 * x2, x3 ends up in column 4 of rows 1 to 3. The work is done in place, so rmatrix must be filled
 * before every call, and a false result means no usable pivot was found.
 */
using Microsoft.VisualBasic;

namespace GalleTra
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    public sealed class GaussListe
    {
        /// <summary>
        /// Index 0 of both dimensions is unused. Rows 1 to 3 hold the coefficients, and column 4
        /// holds the constant terms and later the solution.
        /// </summary>
        public static decimal[,] rmatrix = new decimal[4, 5];
        /// <summary>
        /// Makes entry [1,1] nonzero by swapping row 1 with row 2, or else with row 3, whichever
        /// first has a nonzero value in column 1. Returns false when the whole first column is
        /// zero.
        /// </summary>
        public static bool setze_keine_null_in_eins_eins()
        {
            bool setze_keine_null_in_eins_eins = false;
            if (decimal.Compare(rmatrix[1, 1], 0) == 0)
            {
                byte j;
                decimal mh;
                if (decimal.Compare(rmatrix[2, 1], 0) == 0)
                {
                    if (decimal.Compare(rmatrix[3, 1], 0) == 0)
                    {
                        setze_keine_null_in_eins_eins = false;
                        return setze_keine_null_in_eins_eins;
                    }
                    else
                    {
                        for (j = 1; j <= 4; ++j)
                        {
                            mh = rmatrix[1, (int)j];
                            rmatrix[1, (int)j] = rmatrix[3, (int)j];
                            rmatrix[3, (int)j] = mh;
                        };
                        setze_keine_null_in_eins_eins = true;
                    }
                }
                else
                {
                    for (j = 1; j <= 4; ++j)
                    {
                        mh = rmatrix[1, (int)j];
                        rmatrix[1, (int)j] = rmatrix[2, (int)j];
                        rmatrix[2, (int)j] = mh;
                    };
                    setze_keine_null_in_eins_eins = true;
                }
            }
            else
                setze_keine_null_in_eins_eins = true;
            return setze_keine_null_in_eins_eins;
        }
        /// <summary>
        /// Does the same for entry [2,2], which can only swap with row 3 because row 1 already
        /// serves as the first pivot row.
        /// </summary>
        public static bool setze_keine_null_in_zwei_zwei()
        {
            bool setze_keine_null_in_zwei_zwei = false;
            if (decimal.Compare(rmatrix[2, 2], 0) == 0)
            {
                if (decimal.Compare(rmatrix[3, 2], 0) == 0)
                {
                    setze_keine_null_in_zwei_zwei = false;
                    return setze_keine_null_in_zwei_zwei;
                }
                else
                {
                    for (byte j = 1; j <= 4; ++j)
                    {
                        decimal mh = rmatrix[2, (int)j];
                        rmatrix[2, (int)j] = rmatrix[3, (int)j];
                        rmatrix[3, (int)j] = mh;
                    };
                    setze_keine_null_in_zwei_zwei = true;
                }
            }
            else
                setze_keine_null_in_zwei_zwei = true;
            return setze_keine_null_in_zwei_zwei;
        }
        /// <summary>
        /// Adds mull times row a_zeile to row b_zeile across columns 1 to 4, the constant column
        /// included.
        /// </summary>
        public static void mula_plus_b(ref byte a_zeile, ref byte b_zeile, ref decimal mull)
        {
            for (byte j = 1; j <= 4; ++j)
                rmatrix[(int)b_zeile, (int)j] = decimal.Add(decimal.Multiply(rmatrix[(int)a_zeile, (int)j], mull), rmatrix[(int)b_zeile, (int)j]);
        }
        /// <summary>
        /// Example: rows (0,1,0|2), (1,0,0|3), (0,0,2|4). [1,1] is 0, so rows 1 and 2 swap, and no
        /// elimination is needed. Then x3 = 4/2 = 2, x2 = 2 and x1 = 3.
        /// </summary>
        public static bool gauss()
        {
            bool gauss = false;
            bool ok_flag = true;
            if (setze_keine_null_in_eins_eins())
            {
                byte azeile;
                byte bzeile;
                decimal mull;
                if (decimal.Compare(rmatrix[2, 1], 0) != 0)
                {
                    azeile = 1;
                    bzeile = 2;
                    // The factor is minus the ratio of the entries in column 1; an entry of 4
                    // under a pivot of 2 gives -2, which sets [2,1] to zero. The division cannot
                    // hit zero because [1,1] was made nonzero.
                    mull = decimal.Multiply(decimal.Divide(rmatrix[2, 1], rmatrix[1, 1]), decimal.MinusOne);
                    mula_plus_b(ref azeile, ref bzeile, ref mull);
                }
                if (decimal.Compare(rmatrix[3, 1], 0) != 0)
                {
                    azeile = 1;
                    bzeile = 3;
                    mull = decimal.Multiply(decimal.Divide(rmatrix[3, 1], rmatrix[1, 1]), decimal.MinusOne);
                    mula_plus_b(ref azeile, ref bzeile, ref mull);
                }
                if (setze_keine_null_in_zwei_zwei())
                {
                    if (decimal.Compare(rmatrix[3, 2], 0) != 0)
                    {
                        azeile = 2;
                        bzeile = 3;
                        mull = decimal.Multiply(decimal.Divide(rmatrix[3, 2], rmatrix[2, 2]), decimal.MinusOne);
                        mula_plus_b(ref azeile, ref bzeile, ref mull);
                    }
                    // A zero in [3,3] after elimination means there is no unique solution, and
                    // back-substitution would divide by zero.
                    if (decimal.Compare(rmatrix[3, 3], 0) == 0)
                    {
                        ok_flag = false;
                    }
                    else
                    {
                        // Back-substitution runs from row 3 upward. Each result overwrites the
                        // constant in column 4 and is used by the rows above it.
                        rmatrix[3, 4] = decimal.Divide(rmatrix[3, 4], rmatrix[3, 3]);
                        rmatrix[2, 4] = decimal.Divide(decimal.Subtract(rmatrix[2, 4], decimal.Multiply(rmatrix[3, 4], rmatrix[2, 3])), rmatrix[2, 2]);
                        rmatrix[1, 4] = decimal.Divide(decimal.Subtract(decimal.Subtract(rmatrix[1, 4], decimal.Multiply(rmatrix[2, 4], rmatrix[1, 2])), decimal.Multiply(rmatrix[3, 4], rmatrix[1, 3])), rmatrix[1, 1]);
                    }
                }
                else

                    ok_flag = false;
            }
            else
                ok_flag = false;

            gauss = ok_flag;
            return gauss;
        }
    }
}
