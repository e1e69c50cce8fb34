extern alias Demo003;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Demo003::CollisionDetection_Newt2;
using Xunit;

[Collection("Mogre")]
public class CollisionDemoTests
{
    /// <summary>
    /// The demo started as its Main does, then run frame by frame: as the tetrahedron bobs in and
    /// out of the floor, the text box shows the contact and "no contact" in turn. Each contact point
    /// shows its three whole-number coordinates, a 0 too (the floor is at y = 0).
    /// </summary>
    [Fact]
    public void FramesAlternateBetweenContactAndNoContact()
    {
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        using (OgreForm form = new OgreForm())
        {
            form.Init_Mogre();
            form.Init_Newton();
            form.Add_Floor();
            form.Add_Tetrahedron();
            TextBox outBox = (TextBox)typeof(OgreForm).GetField("outBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

            HashSet<string> seen = new HashSet<string>(), contacts = new HashSet<string>();
            DateTime end = DateTime.Now.AddSeconds(4);
            while (DateTime.Now < end && form.mRoot.RenderOneFrame())
            {
                bool contact = outBox.Text.StartsWith("Floor <--> Tetra   (");
                seen.Add(contact ? "contact" : outBox.Text);
                if (contact) contacts.Add(outBox.Text);
            }

            Assert.Equal(new[] { "contact", "no contact" }, new SortedSet<string>(seen));
            Assert.All(contacts, text => Assert.Matches(@"^Floor <--> Tetra   \((-?\d+/-?\d+/-?\d+ *)+\)$", text));
            Assert.Contains(contacts, text => text.Contains("/0/"));
        }
    }
}
