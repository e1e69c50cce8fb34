/*
 * Builds a table of straight paths from each source position to each receptor position through
 * each component, and turns it into per-receptor sums. make_ber_feld enumerates the paths into
 * RechFeld. chk_ber_feld flags the paths that cross their component's rectangle.
 * add_btl_rpsf_to_ber_feld gives each hit a factor from the RPSF table, keeps only hit groups and
 * reloads them through ber.dat. init_rqa_feld combines these factors with an inverse-square
 * distance term into rqa_feld, one cell per source-receptor pair. It and recalc_rqa_feld add into
 * m_uSvh and m_mSva and save through save_calc. All state is static, and every file uses file
 * number 1.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Compatibility.VB6;

namespace GalleTra {
    /// <summary>
    /// The static fields below are shared by every method, and the methods depend on each other's
    /// results in this order: make_ber_feld, chk_ber_feld, add_btl_rpsf_to_ber_feld, then
    /// init_rqa_feld. recalc_rqa_feld can follow once rqa_feld exists.
    /// </summary>
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
    public static class Liste_Berech {
        /// <summary>
        /// Calculation settings. save_b_param writes them to berpara.dat as seven 4-byte records
        /// and load_b_param reads them back.
        /// </summary>
        public struct berechnungsparameter_typ {
            /// <summary>
            /// Index of the receptor model whose points and positions are enumerated; make_ber_feld
            /// copies it into every record's what_AModel.
            /// </summary>
            public int APktModel;

            /// <summary>
            /// Index of the source model that is enumerated against the receptor model.
            /// </summary>
            public int QPktModel;

            /// <summary>
            /// Selects one of the four accumulation branches (0 to 3) in init_rqa_feld and
            /// recalc_rqa_feld. Any other value adds nothing, so the zeroed sums are saved
            /// unchanged.
            /// </summary>
            public int KorrModel;

            /// <summary>
            /// Number of used RechFeld records, 1-based; element 0 is never filled. It first holds
            /// the full path count from make_ber_feld, then the count of records kept in ber.dat.
            /// </summary>
            public int Vert_size;

            /// <summary>
            /// Total receptor positions over all points of the receptor model, counted by
            /// get_AnzAPos; second bound of rqa_feld.
            /// </summary>
            public int APkt_size;

            /// <summary>
            /// Total source positions over all points of the source model, counted by get_AnzQPos;
            /// first bound of rqa_feld.
            /// </summary>
            public int QPkt_size;

            /// <summary>
            /// When 0, bearbeite_relevanz_option gives weight 0 to pairs whose path hit no
            /// component. Any other value leaves those pairs in.
            /// </summary>
            public int relevanz_von_direktverbindungen;
        }

        /// <summary>
        /// One path record: a source position, a receptor position and one component or
        /// subcomponent. The fields add up to 57 bytes (ten ints, four floats, one byte), the
        /// record length of ber.dat.
        /// </summary>
        public struct berrec {
            /// <summary>
            /// Source model, point and position of the path, used as indices into the QuellListe
            /// arrays.
            /// </summary>
            public int what_QModel;

            public int what_QPkt;

            public int what_QPos;

            /// <summary>
            /// Receptor model, point and position of the path, used as indices into the AufpListe
            /// arrays.
            /// </summary>
            public int what_AModel;

            public int what_APkt;

            public int what_APos;

            /// <summary>
            /// Component number copied from the entry's NrBtl; first index into
            /// BtlModul.BauteilFeld.
            /// </summary>
            public int b_iz;

            /// <summary>
            /// Subcomponent number copied from the entry's NrUBtl; second index into BauteilFeld.
            /// </summary>
            public int b_is;

            /// <summary>
            /// Factor from find_RPSF for the component's effective thickness.
            /// add_btl_rpsf_to_ber_feld_hilfe sets it only for hit records; all others keep 0.
            /// </summary>
            public float rpsf;

            /// <summary>
            /// 1 when chk_ber_feld finds the path crossing the component's rectangle, otherwise 0.
            /// A record with 0 is written to ber.dat only as part of a hit group.
            /// </summary>
            public byte strue;

            /// <summary>
            /// Crossing point computed by chk_ber_feld; reset to 0 when there is no hit.
            /// </summary>
            public float sx;

            public float sy;

            public float sz;

            /// <summary>
            /// Column of this path's cell in rqa_feld: the flat receptor position counter, starting
            /// at 1.
            /// </summary>
            public int rqa_a;

            /// <summary>
            /// Row of this path's cell in rqa_feld: the flat source position counter, starting at
            /// 1.
            /// </summary>
            public int rqa_q;
        }

        /// <summary>
        /// One cell of rqa_feld for a source-receptor pair. A double plus a byte make 9 bytes, the
        /// record length of rqa.dat.
        /// </summary>
        public struct rpsf_que_auf_typ {
            /// <summary>
            /// Path weight built by init_rqa_feld: the product of component factors times 1/d². It
            /// is 0 when the relevance option drops the pair.
            /// </summary>
            public double r;

            /// <summary>
            /// Include flag: only cells whose flag is 1 add to the receptor sums. init_rqa_feld
            /// sets it to 1 for all cells, or keeps it from rqa.dat when keep_qa_data is nonzero.
            /// </summary>
            public byte a;
        }

        /// <summary>
        /// Turns the component angle b_wz from degrees into radians in chk_ber_feld.
        /// </summary>
        private const double pi = 3.141592654;

        /// <summary>
        /// Record length of ber.dat. It must equal the packed size of berrec, because FilePut and
        /// FileGet write and read the fields one after another in declaration order.
        /// </summary>
        private const short size_of_berrec = 57;

        /// <summary>
        /// Ratio of a component's density to the density of its reference material. Set per record
        /// in add_btl_rpsf_to_ber_feld_hilfe, it scales the thickness.
        /// </summary>
        private static float Korr_Dichte;

        /// <summary>
        /// Current settings. load_b_param overwrites all seven fields from berpara.dat.
        /// </summary>
        public static Liste_Berech.berechnungsparameter_typ Berech_param;

        /// <summary>
        /// Path records, 1-based up to Vert_size. For each source-receptor pair, a component's
        /// record (subcomponent loop index 0) is followed directly by one record per subcomponent.
        /// The group-stepping loops rely on this layout.
        /// </summary>
        public static Liste_Berech.berrec[] RechFeld;

        /// <summary>
        /// Pair table indexed [source position, receptor position]. Both indices are flat 1-based
        /// counters in the order of the nested model loops, and row and column 0 stay unused.
        /// </summary>
        public static Liste_Berech.rpsf_que_auf_typ[,] rqa_feld;

        /// <summary>
        /// Scratch coordinates of the current source position. Each inner loop of add_1_r2_to_rqa,
        /// init_rqa_feld and recalc_rqa_feld overwrites them.
        /// </summary>
        private static float Qx;

        private static float Qy;

        private static float Qz;

        /// <summary>
        /// Scratch coordinates of the current receptor position, overwritten in the same loops.
        /// </summary>
        private static float Ax;

        private static float Ay;

        private static float Az;

        /// <summary>
        /// Squared coordinate differences between receptor and source. Their sum is d², the squared
        /// distance.
        /// </summary>
        private static float rx2;

        private static float ry2;

        private static float rz2;

        /// <summary>
        /// When 0, init_rqa_feld sets every include flag to 1. Otherwise it loads the flags from
        /// rqa.dat and the settings from berpara.dat.
        /// </summary>
        public static byte keep_qa_data;

        /// <summary>
        /// Resets RechFeld to a single unused element 0. CopyArray keeps existing elements as ReDim
        /// Preserve does, or allocates a new array when RechFeld is null.
        /// </summary>
        public static void init_RechFeld() {
            Berech_param.Vert_size = 0;
            Liste_Berech.RechFeld = (Liste_Berech.berrec[])Utils.CopyArray(Liste_Berech.RechFeld, new Liste_Berech.berrec[Berech_param.Vert_size + 1]);
        }

        /// <summary>
        /// Enumerates every path in two passes over the same loops: the first only counts, so
        /// RechFeld can be sized once, and the second fills it. Loop order is source point, source
        /// position, receptor point, receptor position, component, then subcomponents 0..AnzUBtl.
        /// Example: 2 source positions and 3 receptor positions, with components having 1 and 0
        /// subcomponents, give 2 + 1 = 3 records per pair, so Vert_size = 2 × 3 × 3 = 18.
        /// </summary>
        public static void make_ber_feld() {
            int qPkt;
            int qPos;
            int aPkt;
            int aPos;
            int btl;
            int uBtl;
            BtlModul.BtlTyp btlTyp;
            int index = 0;
            int qPktModel = Berech_param.QPktModel;
            int aPktModel = Berech_param.APktModel;
            int aIndex;
            int qIndex;
            // In a checked block an overflowing count throws OverflowException instead of wrapping
            // around.
            checked {
                int anzQPkt = QuellListe.QModel_Array[qPktModel].m_AnzQPkt;
                qPkt = 1;
                while (qPkt <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qPktModel, qPkt].m_AnzQPos;
                    qPos = 1;
                    while (qPos <= anzQPos) {
                        int anzAPkt = AufpListe.AModel_Array[aPktModel].m_AnzAPkte;
                        aPkt = 1;
                        while (aPkt <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aPktModel, aPkt].a_AnzPos;
                            aPos = 1;
                            while (aPos <= anzAPos) {
                                int anzBtl = BtlModul.Dim1;
                                btl = 1;
                                while (btl <= anzBtl) {
                                    // Each component contributes its own record plus one per
                                    // subcomponent, matching the uBtl 0..AnzUBtl loop of the
                                    // second pass.
                                    index = index + BtlModul.BauteilFeld[btl, 0].AnzUBtl + 1;
                                    btl++;
                                }

                                aPos++;
                            }

                            aPkt++;
                        }

                        qPos++;
                    }

                    qPkt++;
                }

                // Both passes must walk identical loops, or index in the second pass would run
                // past the allocated length.
                Berech_param.Vert_size = index;
                // A fresh allocation, so rpsf, strue and the crossing point start at zero in every
                // record.
                RechFeld = new Liste_Berech.berrec[Berech_param.Vert_size + 1];
                aIndex = 0;
                qIndex = 0;
                index = 0;
                anzQPkt = QuellListe.QModel_Array[qPktModel].m_AnzQPkt;
                qPkt = 1;
                while (qPkt <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qPktModel, qPkt].m_AnzQPos;
                    qPos = 1;
                    while (qPos <= anzQPos) {
                        // One row of rqa_feld per source position, counted across all source
                        // points.
                        qIndex++;
                        // The column counter restarts for each source position, so (qIndex,
                        // aIndex) names exactly one pair.
                        aIndex = 0;
                        int anzAPkt = AufpListe.AModel_Array[aPktModel].m_AnzAPkte;
                        aPkt = 1;
                        while (aPkt <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aPktModel, aPkt].a_AnzPos;
                            aPos = 1;
                            while (aPos <= anzAPos) {
                                aIndex++;
                                int anzBtl = BtlModul.Dim1;
                                btl = 1;
                                while (btl <= anzBtl) {
                                    int anzUBtl = BtlModul.BauteilFeld[btl, 0].AnzUBtl;
                                    uBtl = 0;
                                    while (uBtl <= anzUBtl) {
                                        // index is incremented before use, so the first record
                                        // lands at 1 and element 0 stays empty.
                                        index++;
                                        btlTyp = BtlModul.BauteilFeld[btl, uBtl];
                                        // The by-ref arguments are only read. aIndex is stored as
                                        // rqa_a and qIndex as rqa_q.
                                        add_ber_feld(ref btlTyp, ref qPktModel, ref qPkt,
                                            ref qPos, ref aPktModel, ref aPkt, ref aPos, ref index,
                                            ref aIndex, ref qIndex);

                                        uBtl++;
                                    }

                                    btl++;
                                }

                                aPos++;
                            }

                            aPkt++;
                        }

                        qPos++;
                    }

                    qPkt++;
                }
            }
        }

        /// <summary>
        /// Gives every hit record its factor, then compacts RechFeld to the hit groups by writing
        /// them to ber.dat and reading them back. chk_ber_feld must have set strue first. With no
        /// hits nothing is written and Vert_size becomes 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void add_btl_rpsf_to_ber_feld() {
            int qPktModel = Berech_param.QPktModel;
            int aPktModel = Berech_param.APktModel;
            // Walks the same loops as make_ber_feld only to visit indices 1..Vert_size in the same
            // order; the loop variables are not used otherwise.
            int index = 0;
            checked {
                int anzQPkt = QuellListe.QModel_Array[qPktModel].m_AnzQPkt;
                int qPkt = 1;
                while (qPkt <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qPktModel, qPkt].m_AnzQPos;
                    int qPos = 1;
                    while (qPos <= anzQPos) {
                        int anzAPkt = AufpListe.AModel_Array[aPktModel].m_AnzAPkte;
                        int aPkt = 1;
                        while (aPkt <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aPktModel, aPkt].a_AnzPos;
                            int aPos = 1;
                            while (aPos <= anzAPos) {
                                int anzBtl = BtlModul.Dim1;
                                int btl = 1;
                                while (btl <= anzBtl) {
                                    int anzUBtl = BtlModul.BauteilFeld[btl, 0].AnzUBtl;
                                    int uBtl = 0;
                                    while (uBtl <= anzUBtl) {
                                        // Incrementing first keeps index in step with
                                        // make_ber_feld's numbering from 1.
                                        index++;
                                        add_btl_rpsf_to_ber_feld_hilfe(ref index);
                                        uBtl++;
                                    }

                                    btl++;
                                }

                                aPos++;
                            }

                            aPkt++;
                        }

                        qPos++;
                    }

                    qPkt++;
                }

                // An existing ber.dat is deleted first because opening in Random mode does not
                // truncate it. Stale records past the new end would otherwise remain.
                if (
                    Operators.CompareString(
                        FileSystem.Dir(Settings.projektverzeichnis + "ber.dat", FileAttribute.Normal), "",
                        false) != 0) {
                    FileSystem.Kill(Settings.projektverzeichnis + "ber.dat");
                }

                // Every file method here uses file number 1, so this file is closed before
                // save_b_param and load_RechFeld open number 1 again.
                FileSystem.FileOpen(1, Settings.projektverzeichnis + "ber.dat", OpenMode.Random,
                    OpenAccess.Default, OpenShare.Default, size_of_berrec);
                // Counts the records written; it becomes the new Vert_size.
                int recordNr = 0;
                int anzVert = Berech_param.Vert_size;
                int i = 1;
                while (i <= anzVert) {
                    // Only a hit record starts a written group. When a component misses, its
                    // subcomponent records are examined one by one.
                    if (RechFeld[i].strue == 1) {
                        // The group size is the AnzUBtl of the BauteilFeld entry that record i's
                        // b_iz and b_is address. When that is the component entry, the component
                        // and all its subcomponent records are written together, hit or not.
                        int anzUBtl = BtlModul.BauteilFeld[RechFeld[i].b_iz, RechFeld[i].b_is].AnzUBtl;
                        int j = 0;
                        while (j <= anzUBtl) {
                            recordNr++;
                            // Groups go to consecutive record numbers from 1, which closes the
                            // gaps left by misses.
                            FileSystem.FilePut(1, (ValueType)RechFeld[i + j], (long)recordNr);
                            j++;
                        }

                        // Skips the records just written; with the i++ below, i lands on the
                        // record after the group. Example: a hit component with 2 subcomponents at
                        // i = 4 writes records 4, 5 and 6, and the loop continues at 7.
                        i += BtlModul.BauteilFeld[RechFeld[i].b_iz, RechFeld[i].b_is].AnzUBtl;
                    }

                    i++;
                }

                FileSystem.FileClose(new[] {
                    1
                });
                // The reloaded array holds only the written records, renumbered from 1.
                Berech_param.Vert_size = recordNr;
                // Runs before the array is replaced, while RechFeld[1] still exists for the
                // position counts that save_b_param takes.
                save_b_param();
                // RechFeld is dropped, re-created and reloaded so it matches ber.dat.
                // load_RechFeld takes Vert_size back from berpara.dat.
                kill_RechFeld();
                init_RechFeld();
                load_RechFeld();
            }
        }

        /// <summary>
        /// Releases the path records. Every later call that indexes RechFeld throws until it is
        /// re-created.
        /// </summary>
        public static void kill_RechFeld() {
            RechFeld = null;
        }

        /// <summary>
        /// Zeroes both result fields of every position in the receptor model, so the accumulation
        /// loops start from zero. Without this, repeated runs would add onto old sums.
        /// </summary>
        private static void set_m_uSvh_null() {
            int aPkt;
            int aPos;
            // The model is taken from the last record. make_ber_feld writes one APktModel and
            // QPktModel into all records, so any record would give the same value.
            int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
            checked {
                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                aPkt = 1;
                while (aPkt <= anzAPkt) {
                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                    aPos = 1;
                    while (aPos <= anzAPos) {
                        AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh = 0f;
                        AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva = 0f;
                        aPos++;
                    }

                    aPkt++;
                }
            }
        }

        /// <summary>
        /// Sets QPkt_size to the number of positions over all points of the source model.
        /// </summary>
        private static void get_AnzQPos() {
            checked {
                // Reads element 1, so RechFeld must hold at least one record.
                int qModel = RechFeld[1].what_QModel;
                Berech_param.QPkt_size = 0;
                int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                int qPkt = 1;
                while (qPkt <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                    int qPos = 1;
                    while (qPos <= anzQPos) {
                        // Counted one step per position; the result equals the sum of m_AnzQPos
                        // over the model's points.
                        Berech_param.QPkt_size++;
                        qPos++;
                    }

                    qPkt++;
                }
            }
        }

        /// <summary>
        /// The same count for the receptor model, stored in APkt_size.
        /// </summary>
        private static void get_AnzAPos() {
            checked {
                int aModel = RechFeld[1].what_AModel;
                Berech_param.APkt_size = 0;
                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                int aPkt = 1;
                while (aPkt <= anzAPkt) {
                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                    int aPos = 1;
                    while (aPos <= anzAPos) {
                        Berech_param.APkt_size++;
                        aPos++;
                    }

                    aPkt++;
                }
            }
        }

        /// <summary>
        /// Sizes rqa_feld from QPkt_size and APkt_size, so get_AnzQPos and get_AnzAPos must run
        /// first. Index 0 in each dimension is left unused.
        /// </summary>
        private static void create_rqa_feld() {
            checked {
                rqa_feld =
                    (Liste_Berech.rpsf_que_auf_typ[,]) Utils.CopyArray(rqa_feld,
                        new Liste_Berech.rpsf_que_auf_typ[Berech_param.QPkt_size + 1,
                            Berech_param.APkt_size + 1]);
            }
        }

        /// <summary>
        /// Resets every weight to 1, the neutral start for the multiplications in
        /// check_hit_btl_and_sort_in_rqa and add_1_r2_to_rqa.
        /// </summary>
        private static void set_rqa_eins() {
            checked {
                int anzQ = Berech_param.QPkt_size;
                for (int i = 1; i <= anzQ; i++) {
                    int anzA = Berech_param.APkt_size;
                    for (int j = 1; j <= anzA; j++) {
                        rqa_feld[i, j].r = 1.0;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every pair as included.
        /// </summary>
        private static void set_rqa_a_eins() {
            checked {
                int anzQ = Berech_param.QPkt_size;
                for (int i = 1; i <= anzQ; i++) {
                    int anzA = Berech_param.APkt_size;
                    for (int j = 1; j <= anzA; j++) {
                        rqa_feld[i, j].a = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies each pair's weight by one factor per hit group. Within a group, the first hit
        /// subcomponent's factor replaces the component's own; if none hits, the component's factor
        /// is used. Example: a component with factor 0.5 whose second subcomponent hits with 0.2,
        /// plus another component with 0.1, gives r = 1 × 0.2 × 0.1 = 0.02.
        /// </summary>
        private static void check_hit_btl_and_sort_in_rqa() {
            checked {
                int anzVert = Berech_param.Vert_size;
                for (int i = 1; i <= anzVert; i++) {
                    float rpsf = 1f;
                    if (RechFeld[i].strue == 1) {
                        Liste_Berech.berrec berrec = RechFeld[i];
                        int startIndex = i;
                        rpsf = RechFeld[i].rpsf;
                        // Only components with subcomponents scan the following records.
                        if (BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is].AnzUBtl > 0) {
                            int anzUBtl = BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is].AnzUBtl;
                            int j = 1;
                            while (j <= anzUBtl) {
                                if (RechFeld[i + j].strue == 1) {
                                    rpsf = RechFeld[i + j].rpsf;
                                    break;
                                }

                                if (j == BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is].AnzUBtl) {
                                    break;
                                }

                                j++;
                            }

                            // Skips the subcomponent records so they are not applied again as hits
                            // of their own; the for loop's i++ then moves past the group.
                            i += BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is].AnzUBtl;
                        }

                        // The group's first record supplies the cell indices; every record of one
                        // pair carries the same rqa_q and rqa_a.
                        rqa_feld[RechFeld[startIndex].rqa_q, RechFeld[startIndex].rqa_a].r =
                            rqa_feld[RechFeld[startIndex].rqa_q, RechFeld[startIndex].rqa_a].r * (double) rpsf;
                    }
                }
            }
        }

        /// <summary>
        /// With the option at 0, a pair whose weight is still exactly 1.0 gets weight 0 and adds
        /// nothing. This must run after check_hit_btl_and_sort_in_rqa and before add_1_r2_to_rqa,
        /// which would change those 1.0 values. A pair whose hit factors multiply to exactly 1 is
        /// treated the same as a pair with no hit.
        /// </summary>
        private static void bearbeite_relevanz_option() {
            checked {
                int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
                int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
                int aIndex = 0;
                int qIndex = 0;
                int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                int i = 1;
                while (i <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qModel, i].m_AnzQPos;
                    int j = 1;
                    while (j <= anzQPos) {
                        qIndex++;
                        aIndex = 0;
                        int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                        int k = 1;
                        while (k <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aModel, k].a_AnzPos;
                            int l = 1;
                            while (l <= anzAPos) {
                                aIndex++;
                                if (Berech_param.relevanz_von_direktverbindungen == 0 &
                                    rqa_feld[qIndex, aIndex].r == 1.0) {
                                    rqa_feld[qIndex, aIndex].r = 0.0;
                                }

                                l++;
                            }

                            k++;
                        }

                        j++;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Multiplies each weight by 1/d², where d is the source-receptor distance. Pairs 0.1 or
        /// closer keep their weight unchanged. Example: positions 2 apart give d² = 4, so r = 0.02
        /// becomes 0.005.
        /// </summary>
        private static void add_1_r2_to_rqa() {
            checked {
                int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
                int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
                int aIndex = 0;
                int qIndex = 0;
                int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                int i = 1;
                while (i <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qModel, i].m_AnzQPos;
                    int j = 1;
                    while (j <= anzQPos) {
                        qIndex++;
                        aIndex = 0;
                        int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                        int k = 1;
                        while (k <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aModel, k].a_AnzPos;
                            int l = 1;
                            while (l <= anzAPos) {
                                aIndex++;
                                // i, j, k and l are source point, source position, receptor point
                                // and receptor position. qIndex and aIndex advance in the same
                                // order as in make_ber_feld, so each cell lines up with its
                                // records.
                                Qx = QuellListe.QPos_Array[qModel, i, j].m_x;
                                Qy = QuellListe.QPos_Array[qModel, i, j].m_y;
                                Qz = QuellListe.QPos_Array[qModel, i, j].m_z;
                                Ax = AufpListe.APktPos_Array[aModel, k, l].m_x;
                                Ay = AufpListe.APktPos_Array[aModel, k, l].m_y;
                                Az = AufpListe.APktPos_Array[aModel, k, l].m_z;
                                // Computed in float; rx2 + ry2 + rz2 is d².
                                rx2 = (Ax - Qx) * (Ax - Qx);
                                ry2 = (Ay - Qy) * (Ay - Qy);
                                rz2 = (Az - Qz) * (Az - Qz);
                                if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                    rqa_feld[qIndex, aIndex].r = rqa_feld[qIndex, aIndex].r * (double) (1f / (rx2 + ry2 + rz2));
                                }

                                l++;
                            }

                            k++;
                        }

                        j++;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Writes rqa_feld to rqa.dat as one 9-byte record per pair, then saves the settings and
        /// calls AufpListe's save methods. The record number is (qIndex − 1) × APkt_size + aIndex.
        /// Example: with 3 receptor positions, pair (2, 1) becomes record 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void save_calc() {
            // The counters are floats; they are rounded back to int for array and record indices.
            float recordNr;
            float qPkt;
            float aPkt;
            float qPos;
            float aPos;
            int aIndex;
            int qIndex;
            // The model pair comes from the last record, so RechFeld must be loaded.
            int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
            int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
            checked {
                // Deleted first because Random mode would keep any records beyond the new end.
                if (Operators.CompareString(
                        FileSystem.Dir(Settings.projektverzeichnis + "rqa.dat", FileAttribute.Normal), "",
                        false) != 0) {
                    FileSystem.Kill(Settings.projektverzeichnis + "rqa.dat");
                }

                // Record length 9 equals the packed size of rpsf_que_auf_typ.
                FileSystem.FileOpen(1, Settings.projektverzeichnis + "rqa.dat", OpenMode.Random,
                    OpenAccess.Default, OpenShare.Default, 9);
                recordNr = 0f;
                aIndex = 0;
                qIndex = 0;
                float anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                qPkt = 1f;
                while (qPkt <= anzQPkt) {
                    float anzQPos =
                        QuellListe.QPkt_Array[qModel, (int) Math.Round(qPkt)].m_AnzQPos;
                    qPos = 1f;
                    while (qPos <= anzQPos) {
                        qIndex++;
                        aIndex = 0;
                        float anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                        aPkt = 1f;
                        while (aPkt <= anzAPkt) {
                            float anzAPos = AufpListe.APkt_Array[aModel, (int) Math.Round(aPkt)].a_AnzPos;
                            aPos = 1f;
                            while (aPos <= anzAPos) {
                                aIndex++;
                                recordNr += 1f;
                                // Pair (qIndex, aIndex) goes to record recordNr; load_rqa_feld
                                // walks the same order to read it back.
                                FileSystem.FilePut(1, (ValueType)rqa_feld[qIndex, aIndex], (long)(int) Math.Round(recordNr));
                                aPos += 1f;
                            }

                            aPkt += 1f;
                        }

                        qPos += 1f;
                    }

                    qPkt += 1f;
                }

                FileSystem.FileClose(new[] {
                    1
                });
                // Runs after FileClose because save_b_param opens file number 1 again.
                save_b_param();

                // Called only after file 1 is closed.
                AufpListe.save_APktModel();
                AufpListe.APktDat_Speichern();
                AufpListe.save_APos();
            }
        }

        /// <summary>
        /// Repeats the accumulation with rqa_feld's weights and include flags as they stand; only
        /// source and receptor data are read again. rqa_feld must already exist, from init_rqa_feld
        /// or load_rqa_feld. Ends by saving through save_calc.
        /// </summary>
        public static void recalc_rqa_feld() {
            int qPkt;
            int qPos;
            int aPkt;
            int aPos;
            double zeitFaktor;
            double aufenthaltFaktor;
            int aIndex;
            int qIndex;
            int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
            int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
            // Clears the previous sums before anything is added.
            set_m_uSvh_null();
            checked {
                int korrModel = Berech_param.KorrModel;
                // Each branch walks all pairs in the fixed order and skips pairs 0.1 or closer.
                // The branches differ in the extra factors applied to the source point's
                // m_Kenn_Dl.
                switch (korrModel) {
                    case 0: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        // Branch 0 adds r × m_Kenn_Dl for included pairs. Here the
                                        // same condition also gates the m_mSva update, unlike
                                        // branch 0 of init_rqa_feld.
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1 &&
                                            rqa_feld[qIndex, aIndex].a == 1) {
                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                         rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);

                                            // m_mSva is recomputed from the running sum after each
                                            // contribution, so after the last one it holds m_uSvh
                                            // / 1000 times column 3 of the g_n row GrenzWert + 1.
                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 1: for receptors whose GrenzWert is not 8, the contribution also
                    // scales by the source position's m_Fak_eff. Receptors with GrenzWert 8 get r
                    // × m_Kenn_Dl only.
                    case 1: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert != 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPos_Array[qModel, qPkt, qPos].m_Fak_eff *
                                                                 QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else if (rqa_feld[qIndex, aIndex].a == 1) {
                                                AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                    (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                             rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                            }

                                            // Updated for every pair beyond 0.1, included or not,
                                            // and always computed from the current sum.
                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 2: for receptors whose GrenzWert is not 8, a time ratio scales the
                    // contribution and a stay ratio scales m_mSva, each capped at 1.
                    case 2: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            // Receptors with GrenzWert 8 take neither ratio; both
                                            // keep their reset value 1.
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert == 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else {
                                                // The source position's m_Zeit over the receptor
                                                // position's m_t, capped at 1. Example: 500 / 2000
                                                // gives 0.25, while 3000 / 2000 gives 1.5, which is
                                                // capped to 1.
                                                zeitFaktor = QuellListe.QPos_Array[qModel, qPkt, qPos].m_Zeit /
                                                             AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t;
                                                if (zeitFaktor > 1.0) {
                                                    zeitFaktor = 1.0;
                                                }

                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl * zeitFaktor);
                                                }

                                                // The receptor position's m_t over column 7 of the
                                                // g_n row for its GrenzWert, capped at 1. It depends
                                                // only on the receptor, so every source position
                                                // gives the same value.
                                                aufenthaltFaktor = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t /
                                                                   Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 7].value);
                                                if (aufenthaltFaktor > 1.0) {
                                                    aufenthaltFaktor = 1.0;
                                                }
                                            }

                                            // Example: m_uSvh 2000, stay ratio 0.5 and a column-3
                                            // value of 0.1 give 2000 / 1000 × 0.5 × 0.1 = 0.1.
                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f * aufenthaltFaktor *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 3: as branch 2, but for receptors not at GrenzWert 8 the contribution
                    // is also multiplied by the source position's m_Fak_eff.
                    case 3: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert == 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else {
                                                zeitFaktor = QuellListe.QPos_Array[qModel, qPkt, qPos].m_Zeit /
                                                             AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t;
                                                if (zeitFaktor > 1.0) {
                                                    zeitFaktor = 1.0;
                                                }

                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    // The same capped time ratio as in branch 2, here
                                                    // combined with m_Fak_eff.
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl *
                                                                 QuellListe.QPos_Array[qModel, qPkt, qPos].m_Fak_eff * zeitFaktor);
                                                }

                                                aufenthaltFaktor = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t /
                                                                   Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 7].value);
                                                if (aufenthaltFaktor > 1.0) {
                                                    aufenthaltFaktor = 1.0;
                                                }
                                            }

                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f * aufenthaltFaktor *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                }

                // Writes the unchanged weights and the settings back out.
                save_calc();
            }
        }

        /// <summary>
        /// Runs the full pipeline from RechFeld to receptor sums. It zeroes the sums, sizes and
        /// allocates rqa_feld, sets or loads the include flags and resets the weights to 1. Then it
        /// applies hit factors, the relevance option and 1/d², accumulates by KorrModel and saves.
        /// The order of the weight steps matters, because each one multiplies or tests what the
        /// previous step left.
        /// </summary>
        public static void init_rqa_feld() {
            int qPkt;
            int qPos;
            int aPkt;
            int aPos;
            double zeitFaktor;
            double aufenthaltFaktor;
            int aIndex;
            int qIndex;
            int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
            int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
            // Zeroes the sums, reading the receptor model from the last record.
            set_m_uSvh_null();
            // The counts set the rqa_feld bounds, so they must come before create_rqa_feld.
            get_AnzQPos();
            get_AnzAPos();
            create_rqa_feld();
            // With keep_qa_data nonzero, load_rqa_feld first replaces Berech_param from
            // berpara.dat, reallocates rqa_feld from the saved sizes, and then reads both fields
            // of every cell.
            if (Liste_Berech.keep_qa_data == 0) {
                set_rqa_a_eins();
            } else {
                load_rqa_feld();
            }

            // The weights are reset after loading, so only the include flags survive from rqa.dat.
            set_rqa_eins();
            // Multiplies in the hit factors, relying on the weights just reset to 1.
            check_hit_btl_and_sort_in_rqa();
            // Must follow the hit factors, so that pairs no factor touched still read exactly 1.0.
            bearbeite_relevanz_option();
            // Applied last among the weight steps, after the relevance test has looked for 1.0.
            add_1_r2_to_rqa();
            checked {
                int korrModel = Berech_param.KorrModel;
                // The same four branches as in recalc_rqa_feld.
                switch (korrModel) {
                    case 0: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            // Branch 0 adds only for included pairs but updates
                                            // m_mSva for every pair beyond 0.1. The final value is
                                            // the same, since an excluded pair leaves the sum
                                            // unchanged.
                                            if (rqa_feld[qIndex, aIndex].a == 1) {
                                                AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                    (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                             rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                            }

                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 1: m_Fak_eff applies only to receptors whose GrenzWert is not 8.
                    case 1: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert != 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPos_Array[qModel, qPkt, qPos].m_Fak_eff *
                                                                 QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else if (rqa_feld[qIndex, aIndex].a == 1) {
                                                AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                    (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                             rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                            }

                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 2: for receptors not at GrenzWert 8, a time ratio applies to the
                    // contribution and a stay ratio to m_mSva.
                    case 2: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert == 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else {
                                                zeitFaktor = QuellListe.QPos_Array[qModel, qPkt, qPos].m_Zeit /
                                                             AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t;
                                                if (zeitFaktor > 1.0) {
                                                    zeitFaktor = 1.0;
                                                }

                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl * zeitFaktor);
                                                }

                                                aufenthaltFaktor = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t /
                                                                   Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 7].value);
                                                if (aufenthaltFaktor > 1.0) {
                                                    aufenthaltFaktor = 1.0;
                                                }
                                            }

                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f * aufenthaltFaktor *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                    // Branch 3: branch 2 plus the source position's m_Fak_eff.
                    case 3: {
                        aIndex = 0;
                        qIndex = 0;
                        int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                        qPkt = 1;
                        while (qPkt <= anzQPkt) {
                            int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                            qPos = 1;
                            while (qPos <= anzQPos) {
                                qIndex++;
                                aIndex = 0;
                                int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                                aPkt = 1;
                                while (aPkt <= anzAPkt) {
                                    int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                                    aPos = 1;
                                    while (aPos <= anzAPos) {
                                        zeitFaktor = 1.0;
                                        aufenthaltFaktor = 1.0;
                                        aIndex++;
                                        Qx = QuellListe.QPos_Array[qModel, qPkt, qPos].m_x;
                                        Qy = QuellListe.QPos_Array[qModel, qPkt, qPos].m_y;
                                        Qz = QuellListe.QPos_Array[qModel, qPkt, qPos].m_z;
                                        Ax = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_x;
                                        Ay = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_y;
                                        Az = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_z;
                                        rx2 = (Ax - Qx) * (Ax - Qx);
                                        ry2 = (Ay - Qy) * (Ay - Qy);
                                        rz2 = (Az - Qz) * (Az - Qz);
                                        if (Math.Sqrt(rx2 + ry2 + rz2) > 0.1) {
                                            if (AufpListe.APkt_Array[aModel, aPkt].GrenzWert == 8) {
                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl);
                                                }
                                            } else {
                                                zeitFaktor = QuellListe.QPos_Array[qModel, qPkt, qPos].m_Zeit /
                                                             AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t;
                                                if (zeitFaktor > 1.0) {
                                                    zeitFaktor = 1.0;
                                                }

                                                if (rqa_feld[qIndex, aIndex].a == 1) {
                                                    AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh =
                                                        (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh +
                                                                 rqa_feld[qIndex, aIndex].r * QuellListe.QPkt_Array[qModel, qPkt].m_Kenn_Dl *
                                                                 QuellListe.QPos_Array[qModel, qPkt, qPos].m_Fak_eff * zeitFaktor);
                                                }

                                                aufenthaltFaktor = AufpListe.APktPos_Array[aModel, aPkt, aPos].m_t /
                                                                   Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 7].value);
                                                if (aufenthaltFaktor > 1.0) {
                                                    aufenthaltFaktor = 1.0;
                                                }
                                            }

                                            AufpListe.APktPos_Array[aModel, aPkt, aPos].m_mSva =
                                                (float) (AufpListe.APktPos_Array[aModel, aPkt, aPos].m_uSvh / 1000f * aufenthaltFaktor *
                                                         Conversions.ToDouble(GewListe.aktgrw.g_n[AufpListe.APkt_Array[aModel, aPkt].GrenzWert + 1, 3].value));
                                        }

                                        aPos++;
                                    }

                                    aPkt++;
                                }

                                qPos++;
                            }

                            qPkt++;
                        }
                        break;
                    }
                }

                // Saves the newly built weights and flags, plus the settings.
                save_calc();
            }
        }

        /// <summary>
        /// Reads rqa.dat back into rqa_feld in the order save_calc wrote it. Records are matched by
        /// number only, so the file must come from the same models and position counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void load_rqa_feld() {
            // Overwrites all settings first, since QPkt_size and APkt_size then size the array.
            // load_b_param also closes file 1 before it is opened again below.
            load_b_param();
            checked {
                int qPkt;
                int qPos;
                int aPkt;
                int aPos;
                int recordNr;
                int aIndex;
                int qIndex;
                // The model pair comes from the last record of RechFeld, which must be loaded.
                int aModel = RechFeld[Berech_param.Vert_size].what_AModel;
                int qModel = RechFeld[Berech_param.Vert_size].what_QModel;
                // Allocated from the sizes just loaded from berpara.dat.
                rqa_feld =
                    (Liste_Berech.rpsf_que_auf_typ[,]) Utils.CopyArray(rqa_feld,
                        new Liste_Berech.rpsf_que_auf_typ[Berech_param.QPkt_size + 1,
                            Berech_param.APkt_size + 1]);
                // Opened after load_b_param has closed file number 1.
                FileSystem.FileOpen(1, Settings.projektverzeichnis + "rqa.dat", OpenMode.Random,
                    OpenAccess.Default, OpenShare.Default, 9);
                recordNr = 0;
                aIndex = 0;
                qIndex = 0;
                int anzQPkt = QuellListe.QModel_Array[qModel].m_AnzQPkt;
                qPkt = 1;
                while (qPkt <= anzQPkt) {
                    int anzQPos = QuellListe.QPkt_Array[qModel, qPkt].m_AnzQPos;
                    qPos = 1;
                    while (qPos <= anzQPos) {
                        qIndex++;
                        aIndex = 0;
                        int anzAPkt = AufpListe.AModel_Array[aModel].m_AnzAPkte;
                        aPkt = 1;
                        while (aPkt <= anzAPkt) {
                            int anzAPos = AufpListe.APkt_Array[aModel, aPkt].a_AnzPos;
                            aPos = 1;
                            while (aPos <= anzAPos) {
                                aIndex++;
                                recordNr++;
                                // FileGet fills a boxed ValueType. The result is unboxed, or a
                                // default cell is used if it came back null.
                                ValueType record = rqa_feld[qIndex, aIndex];
                                FileSystem.FileGet(1, ref record, (long)recordNr);
                                rqa_feld[qIndex, aIndex] = record == null
                                    ? default(Liste_Berech.rpsf_que_auf_typ)
                                    : (Liste_Berech.rpsf_que_auf_typ)record;
                                aPos++;
                            }

                            aPkt++;
                        }

                        qPos++;
                    }

                    qPkt++;
                }

                FileSystem.FileClose(new[] {
                    1
                });
            }
        }

        /// <summary>
        /// Rebuilds RechFeld from ber.dat, sized by the Vert_size stored in berpara.dat; record i
        /// of the file becomes element i.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void load_RechFeld() {
            // Vert_size comes from the file, not from memory.
            load_b_param();
            checked {
                // CopyArray keeps element 0 and any existing records up to the new length.
                RechFeld = (Liste_Berech.berrec[])Utils.CopyArray(RechFeld, new Liste_Berech.berrec[Berech_param.Vert_size + 1]);
                FileSystem.FileOpen(1, Settings.projektverzeichnis + "ber.dat", OpenMode.Random,
                    OpenAccess.Default, OpenShare.Default, size_of_berrec);
                int anzVert = Berech_param.Vert_size;
                for (int i = 1; i <= anzVert; i++) {
                    ValueType record = RechFeld[i];
                    // The same boxing as in load_rqa_feld; record numbers are 1-based like the
                    // array.
                    FileSystem.FileGet(1, ref record, (long)i);
                    RechFeld[i] = record == null
                        ? default(Liste_Berech.berrec)
                        : (Liste_Berech.berrec)record;
                }

                FileSystem.FileClose(new[] {
                    1
                });
            }
        }

        /// <summary>
        /// Releases the pair table; recalc_rqa_feld and save_calc need it re-created.
        /// </summary>
        public static void kill_rqa_feld() {
            rqa_feld = null;
        }

        /// <summary>
        /// Stores the identity fields of one path record at index; the hit flag, factor and
        /// crossing point stay as allocated. qm, qq and qp are the source model, point and
        /// position; am, aa and ap are the same for the receptor.
        /// </summary>
        public static void add_ber_feld(ref BtlModul.BtlTyp bbtl, ref int qm, ref int qq, ref int qp, ref int am,
            ref int aa, ref int ap, ref int index, ref int rqaaz, ref int rqaqz) {
            checked {
                // b_is and b_iz come from the entry's own NrUBtl and NrBtl fields, not from the
                // loop counters.
                RechFeld[index].b_is = bbtl.NrUBtl;
                RechFeld[index].b_iz = bbtl.NrBtl;
                RechFeld[index].what_QModel = qm;
                RechFeld[index].what_QPkt = qq;
                RechFeld[index].what_QPos = qp;
                RechFeld[index].what_AModel = am;
                RechFeld[index].what_APkt = aa;
                RechFeld[index].what_APos = ap;
                // rqaaz receives the receptor counter and rqaqz the source counter.
                RechFeld[index].rqa_a = rqaaz;
                RechFeld[index].rqa_q = rqaqz;
            }
        }

        /// <summary>
        /// Computes the factor for a hit record. Effective thickness is the density ratio × b_strk
        /// × 10, looked up with the source point's m_energie as first table index and the
        /// component's b_mat as second. Example: b_rho 1.2 over a reference density of 2.4, with
        /// b_strk 5, gives 0.5 × 5 × 10 = 25. Records without a hit keep factor 0.
        /// </summary>
        public static void add_btl_rpsf_to_ber_feld_hilfe(ref int index) {
            checked {
                if (RechFeld[index].strue == 1) {
                    // A copy of the struct; only RechFeld[index].rpsf is written back.
                    Liste_Berech.berrec berrec = RechFeld[index];
                    BtlModul.BtlTyp btlTyp = BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is];
                    // The reference density belongs to the material that b_mat's m_revmat points
                    // to.
                    Liste_Berech.Korr_Dichte = btlTyp.b_rho / MatListe.matfeld[MatListe.matfeld[btlTyp.b_mat].m_revmat].m_rho;
                    float dicke = Liste_Berech.Korr_Dichte * btlTyp.b_strk * 10f;
                    RechFeld[index].rpsf = find_RPSF(
                        ref dicke,
                        ref QuellListe.QPkt_Array[berrec.what_QModel, berrec.what_QPkt].m_energie,
                        ref btlTyp.b_mat
                        );
                }
            }
        }

        /// <summary>
        /// Tests each path against its component's rectangle. The segment is Q − t(Q − A), running
        /// from source Q (t = 0) to receptor A (t = 1), and the rectangle is P1 + u·e1 + v·e2.
        /// Solving t(Q − A) + u·e1 + v·e2 = Q − P1 gives a hit when t, u and v all lie in [0, 1]
        /// and the crossing point lies between Q and A on every axis.
        /// </summary>
        public static void chk_ber_feld() {
            new FixedLengthString(34);
            checked {
                int anzVert = Berech_param.Vert_size;
                for (int i = 1; i <= anzVert; i++) {
                    // berrec is a copy of the struct and is written back at the end of the loop.
                    Liste_Berech.berrec berrec = RechFeld[i];
                    BtlModul.BtlTyp btlTyp = BtlModul.BauteilFeld[berrec.b_iz, berrec.b_is];
                    AufpListe.APos_Typ aPos_Typ = AufpListe.APktPos_Array[berrec.what_AModel, berrec.what_APkt, berrec.what_APos];
                    QuellListe.QPktPos_Class qPktPos_Class = QuellListe.QPos_Array[berrec.what_QModel, berrec.what_QPkt, berrec.what_QPos];
                    // Column 1 of the 3×4 augmented matrix: the coefficients of t.
                    GaussListe.rmatrix[1, 1] = (decimal)(qPktPos_Class.m_x - aPos_Typ.m_x);
                    GaussListe.rmatrix[2, 1] = (decimal)(qPktPos_Class.m_y - aPos_Typ.m_y);
                    GaussListe.rmatrix[3, 1] = (decimal)(qPktPos_Class.m_z - aPos_Typ.m_z);
                    // Columns 2 and 3 hold e1 and e2; b_wz is the rotation about z in degrees.
                    switch (btlTyp.b_xyz) {
                        // Case 1: e1 has length b_dy in the horizontal direction b_wz + 90°, and
                        // e2 is vertical with length b_dz.
                        case 1:
                            GaussListe.rmatrix[1, 2] = (decimal)(-btlTyp.b_dy * Math.Sin(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[2, 2] = (decimal)((double)btlTyp.b_dy * Math.Cos(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[3, 2] = default;
                            GaussListe.rmatrix[1, 3] = default;
                            GaussListe.rmatrix[2, 3] = default;
                            GaussListe.rmatrix[3, 3] = (decimal)btlTyp.b_dz;
                            break;
                        // Case 2: e1 has length b_dx in direction b_wz, and e2 is vertical with
                        // length b_dz. Example: b_wz 90 and b_dx 4 give e1 ≈ (0, 4, 0).
                        case 2:
                            GaussListe.rmatrix[1, 2] = (decimal)((double)btlTyp.b_dx * Math.Cos(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[2, 2] = (decimal)((double)btlTyp.b_dx * Math.Sin(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[3, 2] = default;
                            GaussListe.rmatrix[1, 3] = default;
                            GaussListe.rmatrix[2, 3] = default;
                            GaussListe.rmatrix[3, 3] = (decimal)btlTyp.b_dz;
                            break;
                        // Case 3: both edges are horizontal, e1 of length b_dx along b_wz and e2
                        // of length b_dy at b_wz + 90°, so the rectangle lies in the plane z =
                        // b_z1.
                        case 3:
                            GaussListe.rmatrix[1, 2] = (decimal)((double)btlTyp.b_dx * Math.Cos(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[2, 2] = (decimal)((double)btlTyp.b_dx * Math.Sin(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[3, 2] = default;
                            GaussListe.rmatrix[1, 3] = (decimal)(-btlTyp.b_dy * Math.Sin(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[2, 3] = (decimal)((double)btlTyp.b_dy * Math.Cos(btlTyp.b_wz * pi / 180.0));
                            GaussListe.rmatrix[3, 3] = default;
                            break;
                    }

                    // Right-hand side Q − P1, with P1 the corner (b_x1, b_y1, b_z1).
                    GaussListe.rmatrix[1, 4] = (decimal)(qPktPos_Class.m_x - btlTyp.b_x1);
                    GaussListe.rmatrix[2, 4] = (decimal)(qPktPos_Class.m_y - btlTyp.b_y1);
                    GaussListe.rmatrix[3, 4] = (decimal)(qPktPos_Class.m_z - btlTyp.b_z1);
                    // After a true return, rows 1 to 3 of column 4 are read as t, u and v.
                    // Example: Q = (0,0,0), A = (10,0,0), P1 = (5,−2,−1), e1 = (0,4,0) and e2 =
                    // (0,0,3) give t = 0.5, u = 0.5 and v = 1/3. The crossing point is (5,0,0),
                    // which counts as a hit.
                    if (GaussListe.gauss()) {
                        // The point at parameter t on the segment from Q towards A.
                        berrec.sx = qPktPos_Class.m_x - (qPktPos_Class.m_x - aPos_Typ.m_x) * Convert.ToSingle(GaussListe.rmatrix[1, 4]);
                        berrec.sy = qPktPos_Class.m_y - (qPktPos_Class.m_y - aPos_Typ.m_y) * Convert.ToSingle(GaussListe.rmatrix[1, 4]);
                        berrec.sz = qPktPos_Class.m_z - (qPktPos_Class.m_z - aPos_Typ.m_z) * Convert.ToSingle(GaussListe.rmatrix[1, 4]);
                        bool flag = false;
                        bool flag2 = false;
                        bool flag3 = false;
                        // Each axis test accepts a crossing coordinate inside the closed range
                        // between the source and receptor coordinates, whichever of them is
                        // larger.
                        if (qPktPos_Class.m_x > aPos_Typ.m_x) {
                            if (berrec.sx <= qPktPos_Class.m_x & berrec.sx >= aPos_Typ.m_x) {
                                flag = true;
                            }
                        } else if (berrec.sx >= qPktPos_Class.m_x & berrec.sx <= aPos_Typ.m_x) {
                            flag = true;
                        }

                        if (qPktPos_Class.m_y > aPos_Typ.m_y) {
                            if (berrec.sy <= qPktPos_Class.m_y & berrec.sy >= aPos_Typ.m_y) {
                                flag2 = true;
                            }
                        } else if (berrec.sy >= qPktPos_Class.m_y & berrec.sy <= aPos_Typ.m_y) {
                            flag2 = true;
                        }

                        if (qPktPos_Class.m_z > aPos_Typ.m_z) {
                            if (berrec.sz <= qPktPos_Class.m_z & berrec.sz >= aPos_Typ.m_z) {
                                flag3 = true;
                            }
                        } else if (berrec.sz >= qPktPos_Class.m_z & berrec.sz <= aPos_Typ.m_z) {
                            flag3 = true;
                        }

                        // The bounds are inclusive, so a path that touches an edge or ends on the
                        // rectangle counts as a hit.
                        if (flag & flag2 & flag3 & GaussListe.rmatrix[1, 4]
                            >= 0.0m & GaussListe.rmatrix[1, 4] <= 1.0m & GaussListe.rmatrix[2, 4] >= 0.0m & GaussListe.rmatrix[2, 4] <= 1.0m & GaussListe.rmatrix[3, 4] >= 0.0m & GaussListe.rmatrix[3, 4] <= 1.0m) {
                            berrec.strue = 1;
                        } else {
                            // A miss clears the crossing point, so values from the solve are not
                            // stored.
                            berrec.strue = 0;
                            berrec.sx = 0f;
                            berrec.sy = 0f;
                            berrec.sz = 0f;
                        }
                    } else {
                        // A false return from gauss is treated as a miss.
                        berrec.strue = 0;
                        berrec.sx = 0f;
                        berrec.sy = 0f;
                        berrec.sz = 0f;
                    }

                    RechFeld[i] = berrec;
                }
            }
        }

        /// <summary>
        /// Looks up the factor for a thickness in NUKListe.RPSF_array[NUK, mat, 1..91], ignoring
        /// rows whose RPSF is 0. An exact thickness match is returned directly. Otherwise log10 of
        /// the factor is interpolated linearly in thickness between neighbouring rows, or
        /// extrapolated past the last row. Example: rows (10, 0.1) and (20, 0.001) with thickness
        /// 15 give 10^(−1 + (−2 / 10) × 5) = 0.01.
        /// </summary>
        public static float find_RPSF(ref float Dicke, ref int NUK, ref int mat) {
            float result;
            checked {
                // The first exact match in row order wins; the test is float equality, so near
                // values go on to interpolation.
                int i = 1;
                do {
                    if (Dicke == NUKListe.RPSF_array[NUK, mat, i].Dicke & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                        return NUKListe.RPSF_array[NUK, mat, i].RPSF;
                    }

                    i++;
                } while (i <= 91);

                // The defaults (0, 1) act as the lower row when no row is thinner. Example:
                // thickness 5 with first row (10, 0.1) gives 10^(−0.5) ≈ 0.316.
                float untereDicke = 0f;
                float untererRpsf = 1f;
                i = 1;
                do {
                    // Keeps the last thinner row within rows 1..90. For a table ordered by rising
                    // thickness, this is the nearest row below.
                    if (Dicke > NUKListe.RPSF_array[NUK, mat, i].Dicke & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                        untereDicke = NUKListe.RPSF_array[NUK, mat, i].Dicke;
                        untererRpsf = NUKListe.RPSF_array[NUK, mat, i].RPSF;
                    }

                    i++;
                } while (i <= 90);

                // The pair (3000, 1e−12) marks that no thicker row was found.
                float obereDicke = 3000f;
                float obererRpsf = (float)Math.Pow(10.0, -12.0);
                // Scans downward and keeps the last assignment, which is the lowest-numbered
                // thicker row within 1..90.
                i = 90;
                do {
                    if (Dicke < NUKListe.RPSF_array[NUK, mat, i].Dicke & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                        obereDicke = NUKListe.RPSF_array[NUK, mat, i].Dicke;
                        obererRpsf = NUKListe.RPSF_array[NUK, mat, i].RPSF;
                    }

                    i--;
                } while (i >= 1);

                // With no thicker row, the code extrapolates from the highest non-empty row and
                // the next non-empty row below it.
                if (obereDicke == 3000f & obererRpsf == (float)Math.Pow(10.0, -12.0)) {
                    // Searches rows 91 down to 2. If none of them is non-empty, oben ends at 1 and
                    // the marker pair stays.
                    int oben = 91;
                    do {
                        if (NUKListe.RPSF_array[NUK, mat, oben].RPSF != 0f) {
                            obereDicke = NUKListe.RPSF_array[NUK, mat, oben].Dicke;
                            obererRpsf = NUKListe.RPSF_array[NUK, mat, oben].RPSF;
                            break;
                        }

                        oben--;
                    } while (oben >= 2);

                    // The lower row is searched only when an upper row was found; otherwise the
                    // bounds from the earlier scan remain.
                    if (oben != 1) {
                        for (int unten = oben - 1; unten >= 1; unten--) {
                            if (NUKListe.RPSF_array[NUK, mat, unten].RPSF != 0f) {
                                untereDicke = NUKListe.RPSF_array[NUK, mat, unten].Dicke;
                                untererRpsf = NUKListe.RPSF_array[NUK, mat, unten].RPSF;
                                break;
                            }
                        }
                    }

                    // The slope logDiff / dickeDiff per unit thickness is applied from the upper
                    // row. Example: rows (90, 1e−5) and (100, 1e−6) with thickness 110 give 10^(−6
                    // − 0.1 × 10) = 1e−7.
                    float logDiff = (float)(Math.Log(obererRpsf) / Math.Log(10.0) - Math.Log(untererRpsf) / Math.Log(10.0));
                    float dickeDiff = obereDicke - untereDicke;
                    float abstand = Dicke - obereDicke;
                    result = (float)Math.Pow(10.0, Math.Log(obererRpsf) / Math.Log(10.0) + logDiff / dickeDiff * abstand);
                } else {
                    // Interpolates from the lower row towards the upper row.
                    float abstand = Dicke - untereDicke;
                    float logDiff = (float)(Math.Log(obererRpsf) / Math.Log(10.0) - Math.Log(untererRpsf) / Math.Log(10.0));
                    float dickeDiff = obereDicke - untereDicke;
                    // log10 of the lower row's factor plus the slope times the distance above the
                    // lower row.
                    result = (float)Math.Pow(10.0, Math.Log(untererRpsf) / Math.Log(10.0) + logDiff / dickeDiff * abstand);
                }
            }

            return result;
        }

        /// <summary>
        /// The inverse of find_RPSF: returns the thickness for a factor by interpolating thickness
        /// linearly in log10 of the factor, between the rows whose factors enclose it. Example:
        /// rows (10, 0.1) and (20, 0.001) with factor 0.01 give 10 + 10 / (−2) × (−1) = 15.
        /// </summary>
        public static float find_Dicke(ref float RPSF, ref int NUK, ref int mat) {
            float result;
            checked {
                // Factors of 1 or more return 0.001 without a table lookup.
                if (RPSF >= 1f) {
                    result = 0.001f;
                } else if (RPSF <= Math.Pow(10.0, -8.0)) {
                    result = 3000f;
                } else {
                    // An exact factor match returns that row's thickness.
                    int i = 1;
                    do {
                        if (RPSF == NUKListe.RPSF_array[NUK, mat, i].RPSF & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                            return NUKListe.RPSF_array[NUK, mat, i].Dicke;
                        }

                        i++;
                    } while (i <= 91);

                    // Lower side: rows with a larger factor than the input, defaulting to (0, 1).
                    // The last such row within 1..90 is kept.
                    float untereDicke = 0f;
                    float untererRpsf = 1f;
                    i = 1;
                    do {
                        if (RPSF < NUKListe.RPSF_array[NUK, mat, i].RPSF & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                            untererRpsf = NUKListe.RPSF_array[NUK, mat, i].RPSF;
                            untereDicke = NUKListe.RPSF_array[NUK, mat, i].Dicke;
                        }

                        i++;
                    } while (i <= 90);

                    // Upper side: rows with a smaller factor. The downward scan keeps the
                    // lowest-numbered one, defaulting to (3000, 1e−8).
                    float obereDicke = 3000f;
                    float obererRpsf = (float)Math.Pow(10.0, -8.0);
                    i = 90;
                    do {
                        if (RPSF > NUKListe.RPSF_array[NUK, mat, i].RPSF & NUKListe.RPSF_array[NUK, mat, i].RPSF != 0f) {
                            obererRpsf = NUKListe.RPSF_array[NUK, mat, i].RPSF;
                            obereDicke = NUKListe.RPSF_array[NUK, mat, i].Dicke;
                        }

                        i--;
                    } while (i >= 1);

                    // The distance of the input factor from the lower row's factor, in decades.
                    float logAbstand = (float)(Math.Log(RPSF) / Math.Log(10.0) - Math.Log(untererRpsf) / Math.Log(10.0));
                    float dickeDiff = obereDicke - untereDicke;
                    float logDiff = (float)(Math.Log(obererRpsf) / Math.Log(10.0) - Math.Log(untererRpsf) / Math.Log(10.0));
                    // The thickness grows in proportion to how many decades the factor lies below
                    // the lower row's factor.
                    result = untereDicke + dickeDiff / logDiff * logAbstand;
                }
            }

            return result;
        }

        /// <summary>
        /// Refreshes the position counts from RechFeld[1], then writes the seven settings to
        /// berpara.dat as 4-byte records 1 to 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void save_b_param() {
            // Needs RechFeld element 1; both counts overwrite APkt_size and QPkt_size before they
            // are written.
            get_AnzAPos();
            get_AnzQPos();
            checked {
                // Deleted first, so the rewritten file holds only these records.
                if (
                    Operators.CompareString(
                        FileSystem.Dir(Settings.projektverzeichnis + "berpara.dat", FileAttribute.Normal), "",
                        false) != 0) {
                    FileSystem.Kill(Settings.projektverzeichnis + "berpara.dat");
                }

                FileSystem.FileOpen(1, Settings.projektverzeichnis + "berpara.dat", OpenMode.Random,
                    OpenAccess.Default, OpenShare.Default, 4);
                // The slot order differs from the field order (Vert_size is 2, QPktModel 4), so
                // save_b_param and load_b_param must change together.
                FileSystem.FilePut(1, Berech_param.APktModel, 1L);
                FileSystem.FilePut(1, Berech_param.Vert_size, 2L);
                FileSystem.FilePut(1, Berech_param.KorrModel, 3L);
                FileSystem.FilePut(1, Berech_param.QPktModel, 4L);
                FileSystem.FilePut(1, Berech_param.APkt_size, 5L);
                FileSystem.FilePut(1, Berech_param.QPkt_size, 6L);
                FileSystem.FilePut(1, Berech_param.relevanz_von_direktverbindungen, 7L);
                FileSystem.FileClose(new[] {
                    1
                });
            }
        }

        /// <summary>
        /// Overwrites every field of Berech_param from berpara.dat, so settings changed in memory
        /// but not saved are lost.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public static void load_b_param() {
            // Record length 4 matches the int slots written by save_b_param.
            FileSystem.FileOpen(1, Settings.projektverzeichnis + "berpara.dat", OpenMode.Random,
                OpenAccess.Default, OpenShare.Default, 4);
            FileSystem.FileGet(1, ref Berech_param.APktModel, 1L);
            FileSystem.FileGet(1, ref Berech_param.Vert_size, 2L);
            FileSystem.FileGet(1, ref Berech_param.KorrModel, 3L);
            FileSystem.FileGet(1, ref Berech_param.QPktModel, 4L);
            FileSystem.FileGet(1, ref Berech_param.APkt_size, 5L);
            FileSystem.FileGet(1, ref Berech_param.QPkt_size, 6L);
            FileSystem.FileGet(1, ref Berech_param.relevanz_von_direktverbindungen, 7L);
            FileSystem.FileClose(new[] {
                1
            });
        }
    }
}
