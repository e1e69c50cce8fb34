using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class CollisionReplayTests
{
    /// <summary>Runs the replay program in dir (output and input redirected, as it runs under Mono) and returns its output.</summary>
    private static string Replay(string dir)
    {
        ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CollisionDetection_by_Iterator.exe") + "\"");
        psi.WorkingDirectory = dir;
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardInput = true;
        using (Process p = Process.Start(psi))
        {
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    /// <summary>The shipped log: C marks exactly at the updates after which the last moved body overlaps another.</summary>
    [Fact]
    public void ShippedLogMarksTheOverlappingSteps()
    {
        string output = Replay(AppDomain.CurrentDomain.BaseDirectory);

        Assert.Contains("Added box:  boxA\nAdded box:  boxB\nAdded convexHull:  hull\n...uUc.uUcC.uUc.uUcC.uUc.uUcC.uUc..uUcC\n", output);
        Assert.Contains("Duration: 0:0", output);
        Assert.Contains("The test was SUCCESSFUL.", output);
    }

    /// <summary>A hull moved near a box but never onto it gives lower-case c marks only.</summary>
    [Fact]
    public void SeparateBodiesGiveNoContactMarks()
    {
        string dir = Path.Combine(Path.GetTempPath(), "replay002-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "positionOrientation.txt"),
            "Newton_NewObject_AABB\tbox\t2\t2\t2\n" +
            "Newton_NewObject_Vertices\thull\t0;0;0__1;0;0__0;1;0\n" +
            "Newton_SetPositionOrientation\t10\t10\t10\t1\t0\t0\t0\tbox\n" +
            "Newton_SetPositionOrientation\t11.5\t10\t10\t1\t0\t0\t0\thull\n" +
            "Newton_WorldCollisionUpdate\n");
        try
        {
            Assert.Contains("\n..uUc\n", Replay(dir));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
