/*
 * Binds properties of a plain Target object to a MetaPropertyControl and checks conversion both
 * ways. Values are read into the control's CDDObject data. An edit stored with SetData and
 * followed by a change message reaches the object and raises OnPropertyChange once.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MetaControls;
using SyriTec;
using Xunit;

public class MetaPropertyControlTests
{
    public enum Mode { Low = 10, High = 20 }

    public class Target
    {
        public int Count { get; set; }
        public Color Tint { get; set; }
        public Mode Pick { get; set; }
        public string Name { get; set; }
        public DateTime When { get; set; }
    }

    // Raises the change notification the native panel posts after an edit.
    class Control : MetaPropertyControl
    {
        /// <summary>
        /// Edits the data from GetData and stores it with SetData. It then sends WndProc message
        /// 0x0400, whose LParam carries the key as an ANSI string.
        /// </summary>
        public void Edited(string key, Action<CDDObject> edit)
        {
            CDDObject data = GetData();
            edit(data);
            SetData(data);
            Message m = Message.Create(Handle, 0x0400, IntPtr.Zero, Marshal.StringToHGlobalAnsi(key));
            WndProc(ref m);
        }
    }

    /// <summary>
    /// Clear, one Add per property, Build and then ReloadData is the order used before any data is
    /// read.
    /// </summary>
    static Control Bound(Target t, params string[] props)
    {
        Control c = new Control();
        c.Clear();
        foreach (string p in props) Assert.NotNull(c.Add(t, p, "Group"));
        c.Build();
        c.ReloadData();
        return c;
    }

    [Fact]
    public void DataFollowsObjectAndEditsReachIt()
    {
        Target t = new Target { Count = 5 };
        Control c = Bound(t, "Count");
        Assert.Equal(5, c.GetData().GetInt("Count"));
        // Add returns null for a DateTime or a string property, so neither is bound.
        Assert.Null(c.Add(t, "When"));
        Assert.Null(c.Add(t, "Name"));

        int changes = 0;
        c.OnPropertyChange += (s, e) => changes++;
        c.Edited("Count", d => d.SetInt("Count", 9));
        Assert.Equal(9, t.Count);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void ColourAndEnumConvert()
    {
        // Colour channels become floats by dividing by 255, so 51 gives 0.2. The enum is stored by
        // its position, so High, whose value is 20, reads as 1.
        Target t = new Target { Tint = Color.FromArgb(255, 255, 51, 0), Pick = Mode.High };
        Control c = Bound(t, "Tint", "Pick");
        Vec4 v = c.GetData().GetVec4("Tint");
        Assert.Equal(new[] { 1f, 0.2f, 0f, 1f }, new[] { v.X, v.Y, v.Z, v.W });
        Assert.Equal(1, c.GetData().GetInt("Pick"));

        // Writing back multiplies by 255 and drops the fraction, so alpha 0.5 gives 127. Index 0
        // sets Low, and index -1 leaves Pick at Low.
        c.Edited("Tint", d => d.SetVec4("Tint", new Vec4(0, 0.2f, 1, 0.5f)));
        Assert.Equal(Color.FromArgb(127, 0, 51, 255), t.Tint);
        c.Edited("Pick", d => d.SetInt("Pick", 0));
        Assert.Equal(Mode.Low, t.Pick);
        c.Edited("Pick", d => d.SetInt("Pick", -1));
        Assert.Equal(Mode.Low, t.Pick);
    }
}
