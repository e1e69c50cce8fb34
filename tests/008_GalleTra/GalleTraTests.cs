/*
 * Each test copies the sample project into a new temporary folder, then drives the calculation
 * through Program.Load, Program.Calculate or Program.Main. It reads the results from the static
 * lists. Because those lists are static, each test loads again before changing parameters, and the
 * per-test copy lets a test overwrite or delete files without affecting the others. Checks cover
 * dose rates and annual doses, byte-identical saves, the limit-table index file, receptor point
 * insertion, table interpolation and a missing transmission table.
 */
using System;
using System.IO;
using GalleTra;
using GalleTra.Example;
using Xunit;

// The part keeps its lists in static fields, so these tests run one after another in one class.
public class GalleTraTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "galletra-" + Guid.NewGuid().ToString("N"));

    public GalleTraTests()
    {
        string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample");
        foreach (string f in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            // Substring removes the sample path and the separator after it, so the same relative
            // tree is rebuilt under dir.
            string to = Path.Combine(dir, f.Substring(sample.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// The array is indexed [1, point, position], so Pos(2, 1) is the first position of receptor
    /// point 2.
    /// </summary>
    static AufpListe.APos_Typ Pos(int p, int k) => AufpListe.APktPos_Array[1, p, k];

    [Fact]
    public void SampleCalculationWritesDosesToApoDat()
    {
        Program.Main(new[] { dir });   // Print re-reads apo.dat into APktPos_Array
        // Behind 20 cm concrete (factor 0.1) at 4 m from 100 uSv/h; Flur: 500 h/a.
        Assert.Equal(0.625, Pos(1, 1).m_uSvh, 4);
        // 0.625 uSv/h over 500 h is 312.5 uSv, which reads back as 0.3125 mSv/a.
        Assert.Equal(0.3125, Pos(1, 1).m_mSva, 4);
        // Through the lead door, which replaces the wall: 10^(-5/40) over 4^2 + 1.5^2.
        Assert.Equal(100 * Math.Pow(10, -0.125) / 18.25, Pos(1, 2).m_uSvh, 3);
        // Unshielded office 6 m away counts with its direct path; Buero: 2000 h/a.
        Assert.Equal(100 / 36.0, Pos(2, 1).m_uSvh, 3);
        // 2.778 uSv/h over 2000 h is 5556 uSv, or 5.556 mSv/a, which is twice the hourly figure.
        Assert.Equal(100 / 36.0 * 2, Pos(2, 1).m_mSva, 3);
    }

    [Fact]
    public void ListsSavedAfterLoadMatchTheFilesRead()
    {
        // Load only reads. The save calls then write every list into copy, which is set as both
        // the project and the base data folder, and each of the twelve .dat files must match its
        // source byte for byte.
        Program.Load(dir);
        string copy = Path.Combine(dir, "copy") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(copy);
        Settings.projektverzeichnis = Settings.basisdatenpfad = copy;
        MatListe.save_mat(); NUKListe.save_NUK(); GewListe.save_grw(); BtlModul.save_btl();
        QuellListe.save_QModel(); QuellListe.save_QPkt(); QuellListe.save_QPos();
        AufpListe.save_APktModel(); AufpListe.APktDat_Speichern(); AufpListe.save_APos();
        foreach (string f in new[] { "mat", "iso", "grw", "btl", "qmodat", "qmo", "que", "qpo", "amodat", "amo", "auf", "apo" })
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, f + ".dat")), File.ReadAllBytes(copy + f + ".dat"));
    }

    [Fact]
    public void LimitTableIndexIsStoredInAgrwDat()
    {
        byte[] grw = File.ReadAllBytes(Path.Combine(dir, "grw.dat"));
        // Writing the bytes twice makes grw.dat hold two tables, so jump_grw_n can step from index
        // 1 to 2. It stores 2 in agrw.dat and makes grwfeld[2] the current table.
        using (var s = File.OpenWrite(Path.Combine(dir, "grw.dat"))) { s.Write(grw, 0, grw.Length); s.Write(grw, 0, grw.Length); }
        Program.Load(dir);   // 4-byte agrw.dat: init_grwfeld writes index 1 back
        GewListe.jump_grw_n();
        Assert.Equal(2, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(dir, "agrw.dat")), 0));
        Assert.Same(GewListe.grwfeld[2], GewListe.aktgrw);
    }

    [Fact]
    public void EmptyLimitTableFileGivesOneBlankTableThatSaves()
    {
        string grw = Path.Combine(dir, "grw.dat");
        long record = new FileInfo(grw).Length;
        // An empty grw.dat still loads as one table. Saving that blank table gives a file as long
        // as the original sample file.
        File.WriteAllBytes(grw, new byte[0]);
        Program.Load(dir);
        Assert.Equal(1, GewListe.sizeofgrwfeld);
        GewListe.save_grw();
        Assert.Equal(record, new FileInfo(grw).Length);
    }

    [Fact]
    public void InsertedReceptorPointGetsOneNewPositionAndTheShiftedPointKeepsItsOwn()
    {
        Program.Load(dir);
        // Both the index and the object are set for model 1 and point 1, because einf_auf_item
        // works from the current point.
        AufpListe.akt_AModel_ind = 1;
        AufpListe.akt_AModel = AufpListe.AModel_Array[1];
        AufpListe.akt_APkt_ind = 1;
        AufpListe.akt_APkt = AufpListe.APkt_Array[1, 1];
        AufpListe.APkt_typ first = AufpListe.akt_APkt;
        AufpListe.APos_Typ firstPos = Pos(1, 1);
        // Inserting at point 1 moves the old point and its position to slot 2, so firstPos is now
        // Pos(2, 1). The new current point in slot 1 gets one fresh position named "Neue
        // Position".
        AufpListe.einf_auf_item();
        Assert.Same(first, AufpListe.APkt_Array[1, 2]);
        Assert.Equal(2, first.a_AnzPos);
        Assert.Same(firstPos, Pos(2, 1));
        Assert.Equal(1, AufpListe.akt_APkt.a_AnzPos);
        Assert.NotSame(firstPos, Pos(1, 1));
        Assert.Equal("Neue Position", Pos(1, 1).m_pos.Trim());
    }

    [Fact]
    public void WithoutDirectPathsUnshieldedPairsGetNoDose()
    {
        Program.Load(dir);
        // With direct paths switched off, the unshielded office falls to 0 while Flur behind
        // concrete keeps 0.625.
        Liste_Berech.Berech_param.relevanz_von_direktverbindungen = 0;
        Program.Calculate();
        Assert.Equal(0, Pos(2, 1).m_uSvh);
        Assert.Equal(0.625, Pos(1, 1).m_uSvh, 4);
    }

    [Fact]
    public void TimeAndStayFactorsScaleTheDose()
    {
        Program.Load(dir);
        // Under KorrModel 2, the source on 250 of Flur's 500 h halves its rate to 0.3125. The
        // office's rate falls to a quarter, 0.694 uSv/h. Its annual dose is 0.694 / 1000 × 0.5 ×
        // 2000, about 0.694 mSv.
        Liste_Berech.Berech_param.KorrModel = 2;
        QuellListe.QPos_Array[1, 1, 1].m_Zeit = 250;   // source on 250 of the 500 h at Flur
        Pos(2, 1).m_t = 1000;                          // office used 1000 of 2000 h
        Program.Calculate();
        Assert.Equal(0.3125, Pos(1, 1).m_uSvh, 4);
        Assert.Equal(100 / 36.0 * 0.25, Pos(2, 1).m_uSvh, 3);
        Assert.Equal(100 / 36.0 * 0.25 / 1000 * 0.5 * 2000, Pos(2, 1).m_mSva, 3);
    }

    [Fact]
    public void TableLookupInterpolatesAndExtrapolatesLogLinear()
    {
        Program.Load(dir);
        int nuk = 1, mat = 1;
        // The expected 10^(-d/200) means a reduction of ten per 200 thickness for nuclide 1 in
        // material 1. For example, 205 gives 10^-1.025 ≈ 0.0944, and values below the first row or
        // past the last follow the same line. find_RPSF takes its arguments by ref, so d is copied
        // into dicke first.
        foreach (float d in new[] { 200f, 205f, 5f, 600f })   // exact row, between rows, below first, past the last
        {
            float dicke = d;
            Assert.Equal(Math.Pow(10, -d / 200), Liste_Berech.find_RPSF(ref dicke, ref nuk, ref mat), 4);
        }
    }

    [Fact]
    public void MissingTransmissionTableStopsTheLoad()
    {
        // Without this one .rsf table Load throws, and any exception type passes.
        File.Delete(Path.Combine(dir, "rpsf_dat", "co60_2.rsf"));
        Assert.ThrowsAny<Exception>(() => Program.Load(dir));
    }
}
