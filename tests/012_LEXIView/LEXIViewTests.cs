/*
 * Exercises the LEXIView viewer through its real main form. The constructor writes two meshes, a
 * skeleton, two materials and an empty texture file into a fresh temp folder, with every binary
 * built byte by byte through Pack and Chunk. Each test then opens the form with Start and drives
 * its menus, buttons and handlers. Private fields and handlers are reached by reflection through
 * Field, Call and Edit, and the message loop is pumped so the Ogre viewport can paint and update.
 * Start records the form's Ogre Root so Scene can reach the scene manager. Dispose disposes the
 * opened forms, removes the files the program writes, restores the working folder and deletes the
 * temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using LEXIView;
using MetaControls;
using Mogre;
using SyriTec;
using Xunit;

// The jobs of LEXIView, through its main form as the start command opens it, on a small mesh
// (two submeshes, shared and dedicated geometry, a skeleton, poses, a pose and a morph animation)
// written here in Ogre's binary format.
[Collection("Mogre")]
public class LEXIViewTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    readonly string m_Dir = Path.Combine(Path.GetTempPath(), "lexiview-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Saved because Start changes the working folder; Dispose puts it back.
    /// </summary>
    readonly string m_Cwd = Environment.CurrentDirectory;
    /// <summary>
    /// Forms opened by Start, disposed in Dispose.
    /// </summary>
    readonly List<MainForm> m_Forms = new List<MainForm>();
    /// <summary>
    /// Root of the form started last; Scene reads the scene manager from it.
    /// </summary>
    Root m_Root;

    public LEXIViewTests()
    {
        Directory.CreateDirectory(m_Dir);
        // Removed at the start too, so a layout saved by an earlier run does not change which
        // windows are docked.
        DeleteDockSettings();
        // test.mesh carries the skeleton link, the poses and the pose animation. morph.mesh
        // carries only the morph animation.
        WriteMesh(Path.Combine(m_Dir, "test.mesh"), true);
        WriteMesh(Path.Combine(m_Dir, "morph.mesh"), false);
        WriteSkeleton(Path.Combine(m_Dir, "test.skeleton"));
        // Test/Red names red.png in a texture unit and Test/Blue has an empty pass. These give the
        // MeshInfo lines Normal texture: red.png and No textures.
        File.WriteAllText(Path.Combine(m_Dir, "test.material"),
            "material Test/Red\n{\n technique\n {\n  pass\n  {\n   texture_unit\n   {\n    texture red.png\n   }\n  }\n }\n}\n" +
            "material Test/Blue\n{\n technique\n {\n  pass\n  {\n  }\n }\n}\n");
        // An empty file under the name that Test/Red refers to.
        File.WriteAllBytes(Path.Combine(m_Dir, "red.png"), new byte[0]);
    }

    public void Dispose()
    {
        foreach (MainForm f in m_Forms) f.Dispose();
        DeleteDockSettings();
        Environment.CurrentDirectory = m_Cwd;
        // Runs after the forms are disposed.
        Directory.Delete(m_Dir, true);
    }

    // The program writes its layout and, until the working folder is set back, its log beside itself.
    static void DeleteDockSettings()
    {
        // File.Delete does not throw for an absent file, so this also works before the program has
        // written anything.
        File.Delete(Path.Combine(Application.StartupPath, "Dock.Settings"));
        File.Delete(Path.Combine(Application.StartupPath, "Ogre.log"));
    }

    // ---- Ogre binary chunks: id, length with the 6 header bytes, fields; strings end with '\n' ----

    static byte[] Pack(params object[] values)
    {
        // Serializes each value by its runtime type, little-endian through BinaryWriter: a ushort
        // as 2 bytes, an int as 4 unsigned bytes, a float as 4, a bool as 1, and a string as UTF-8
        // plus a newline. Any other value is cast to byte[] and copied raw, which is how nested
        // chunks and prebuilt arrays are spliced in.
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        foreach (object v in values)
        {
            if (v is ushort) w.Write((ushort)v);
            else if (v is int) w.Write((uint)(int)v);
            else if (v is float) w.Write((float)v);
            else if (v is bool) w.Write((bool)v);
            else if (v is string) { w.Write(Encoding.UTF8.GetBytes((string)v)); w.Write((byte)'\n'); }
            else w.Write((byte[])v);
        }
        return ms.ToArray();
    }

    static byte[] Chunk(int id, params object[] values)
    {
        // The length counts the 6 header bytes (2 for the id, 4 for the length) plus the body.
        // Chunk(0xB000) with no fields is therefore exactly 6 bytes.
        byte[] body = Pack(values);
        return Pack((ushort)id, 6 + body.Length, body);
    }

    static byte[] Geometry(bool normals, params float[] xyz)
    {
        List<object> data = new List<object>();
        // xyz must hold whole triples. Each vertex gets three position floats and, when normals
        // are on, a fixed normal (0, 0, 1).
        for (int i = 0; i < xyz.Length; i += 3)
        {
            data.AddRange(new object[] { xyz[i], xyz[i + 1], xyz[i + 2] });
            if (normals) data.AddRange(new object[] { 0f, 0f, 1f });
        }
        // The position element sits at offset 0. With normals, a second element at offset 12
        // follows the three position floats, matching Offset: 12 in the MeshInfo test.
        byte[] decl = Chunk(0x5110, (ushort)0, (ushort)2, (ushort)1, (ushort)0, (ushort)0);
        if (normals) decl = Pack(decl, Chunk(0x5110, (ushort)0, (ushort)2, (ushort)4, (ushort)12, (ushort)0));
        // The vertex count is xyz.Length / 3, so 12 floats give 4 vertices. The buffer's vertex
        // size is 24 bytes with normals and 12 without.
        return Chunk(0x5000, xyz.Length / 3, Chunk(0x5100, decl),
            Chunk(0x5200, (ushort)0, (ushort)(normals ? 24 : 12), Chunk(0x5210, data.ToArray())));
    }

    static void WriteMesh(string file, bool withSkeletonAndPoses)
    {
        // Submesh 0 (Test/Red) uses the shared 4-vertex quad with six 16-bit indices, forming two
        // triangles. Submesh 1 (Test/Blue) has its own three vertices and three 32-bit indices.
        // Both match the Indices lines that MeshInfo shows.
        List<object> mesh = new List<object> { true,
            Geometry(true, -1, -1, 0, 1, -1, 0, 1, 1, 0, -1, 1, 0),
            Chunk(0x4000, "Test/Red", true, 6, false, Pack((ushort)0, (ushort)1, (ushort)2, (ushort)0, (ushort)2, (ushort)3),
                Chunk(0x4010, (ushort)4)),
            Chunk(0x4000, "Test/Blue", false, 3, true, Pack(0, 1, 2), Geometry(false, 0, 0, 1, 1, 0, 1, 0, 2, 1),
                Chunk(0x4010, (ushort)4)),
            Chunk(0x9000, -1f, -1f, 0f, 1f, 2f, 1f, 2.5f),
            Chunk(0xB000) };
        // Grow is 2 s long and has key frames at 0 and 2. Each key frame is 36 zero bytes: three
        // vertices of three 4-byte floats.
        byte[] morph = Chunk(0xD100, "Grow", 2f, Chunk(0xD110, (ushort)1, (ushort)2,
            Chunk(0xD111, 0f, new byte[36]), Chunk(0xD111, 2f, new byte[36])));
        if (withSkeletonAndPoses)
        {
            mesh.Add(Chunk(0x6000, "test.skeleton"));
            // Smile and Blink are written with the same target value and Wink with another. The
            // manual pose animation therefore gets two tracks, with Wink's second, as the weight
            // test expects.
            mesh.Add(Chunk(0xC000, Chunk(0xC100, "Smile", (ushort)0, Chunk(0xC111, 2, 0f, 0.5f, 0f)),
                Chunk(0xC100, "Wink", (ushort)2, Chunk(0xC111, 0, 0f, 0.1f, 0f)),
                Chunk(0xC100, "Blink", (ushort)0, Chunk(0xC111, 3, 0f, -0.5f, 0f))));
            // SmileAnim is 1 s long and raises pose 0's influence from 0 at time 0 to 1 at time 1.
            mesh.Add(Chunk(0xD000, morph, Chunk(0xD100, "SmileAnim", 1f, Chunk(0xD110, (ushort)2, (ushort)0,
                Chunk(0xD112, 0f, Chunk(0xD113, (ushort)0, 0f)), Chunk(0xD112, 1f, Chunk(0xD113, (ushort)0, 1f))))));
        }
        else
        {
            mesh.Add(Chunk(0xD000, morph));
        }
        // Header id, serializer version string, then the mesh chunk holding everything above.
        File.WriteAllBytes(file, Pack((ushort)0x1000, "[MeshSerializer_v1.41]", Chunk(0x3000, mesh.ToArray())));
    }

    static void WriteSkeleton(string file)
    {
        // Three bones: Arm under Root, Hand under Arm, and Arm placed at y = 1. Wave is 2 s long
        // and moves Arm's translation y through 0, 0.1 and 0.2 at times 0, 1 and 2. At 0.5 s the
        // bone therefore sits at 1 + 0.05.
        File.WriteAllBytes(file, Pack((ushort)0x1000, "[Serializer_v1.10]",
            Chunk(0x2000, "Root", (ushort)0, 0f, 0f, 0f, 0f, 0f, 0f, 1f),
            Chunk(0x2000, "Arm", (ushort)1, 0f, 1f, 0f, 0f, 0f, 0f, 1f),
            Chunk(0x2000, "Hand", (ushort)2, 0f, 0.5f, 0.5f, 0f, 0f, 0f, 1f),
            Chunk(0x3000, (ushort)1, (ushort)0), Chunk(0x3000, (ushort)2, (ushort)1),
            Chunk(0x4000, "Wave", 2f, Chunk(0x4100, (ushort)1,
                Chunk(0x4110, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f),
                Chunk(0x4110, 1f, 0f, 0f, 0f, 1f, 0f, 0.1f, 0f),
                Chunk(0x4110, 2f, 0f, 0f, 0f, 1f, 0f, 0.2f, 0f)))));
    }

    // ---- the program ----

    static T Field<T>(object o, string name)
    {
        // Looks only at non-public instance fields declared on the object's own type. A missing
        // name ends in a NullReferenceException from the GetValue call on null.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static void Call(object o, string method, params object[] args)
    {
        // Invoke runs the handler synchronously on the calling thread, so its effects are visible
        // on return.
        o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    /// <summary>Runs the message loop for a time, or until the condition holds (10 s at most).</summary>
    static void Pump(int ms, Func<bool> until = null)
    {
        // With a condition, ms is ignored and the limit is 10 s. Without one, the loop waits the
        // full ms.
        DateTime end = DateTime.Now.AddMilliseconds(until == null ? ms : 10000);
        // A timeout simply returns; the assertions after the call catch a condition that never
        // held.
        while (DateTime.Now < end && (until == null || !until()))
        {
            // DoEvents lets paint and timer messages run, and that is where the viewport renders.
            Application.DoEvents();
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>
    /// The main form as Program.Main makes it, shown until the viewport is up. The form makes the
    /// program folder (here the test host's) the working folder; the viewport, made up on the first
    /// paint, finds LEXIView.dat in the working folder, so that is set back to the tests' folder.
    /// </summary>
    MainForm Start(string mesh)
    {
        MainForm form = new MainForm(mesh);
        Environment.CurrentDirectory = Path.GetDirectoryName(typeof(LEXIViewTests).Assembly.Location);
        m_Forms.Add(form);
        // Read here so that Scene works in every test, including after a second Start.
        m_Root = Field<Root>(form, "m_OgreRoot");
        form.Show();
        // The camera label keeps its bare text Cam Pos: until the viewport first reports the
        // camera, so a change in the label shows the viewport is up.
        Pump(0, () => Field<ToolStripStatusLabel>(form, "m_CamPosToolStripStatusLabel").Text != "Cam Pos:");
        // A short extra pump for messages still queued after that.
        Pump(100);
        return form;
    }

    SceneManager Scene { get { return m_Root.GetSceneManager("SceneManager"); } }

    MainForm StartWithMesh(string name = "test.mesh")
    {
        return Start(Path.Combine(m_Dir, name));
    }

    static void Edit(MetaControl control, string key, Action<CDDObject> edit)
    {
        // The control's data is copied out, changed and set back, matching what the panel holds
        // after a user edit.
        CDDObject data = control.GetData();
        edit(data);
        control.SetData(data);
        // The control then receives a WM_USER message whose lParam points at the key's ANSI text,
        // passed straight into its WndProc. This is the step that carries the change on to the
        // viewer.
        Message m = Message.Create(control.Handle, 0x0400, IntPtr.Zero, Marshal.StringToHGlobalAnsi(key));
        typeof(MetaControl).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { m });
    }

    static List<string> Texts(TreeNodeCollection nodes)
    {
        // Pre-order walk: each node's text comes before its children's, so the list follows the
        // tree from top to bottom.
        List<string> texts = new List<string>();
        foreach (TreeNode n in nodes)
        {
            texts.Add(n.Text);
            texts.AddRange(Texts(n.Nodes));
        }
        return texts;
    }

    [Fact]
    public void StartDocksTheWindowsAndRestoresTheSavedLayout()
    {
        MainForm form = Start("");
        // With no mesh, the camera stays at its starting place (0, 150, 300).
        Assert.Equal("Cam Pos: 0, 150, 300", Field<ToolStripStatusLabel>(form, "m_CamPosToolStripStatusLabel").Text);
        Assert.IsType<TabPage>(form.RenderForm.Parent);
        Assert.IsType<TabPage>(Field<LogViewForm>(form, "m_LogViewForm").Parent);
        Assert.NotNull(Field<LightsForm>(form, "m_LightsForm").Parent);
        // Ogre's log output reaches the docked log view.
        Assert.Contains("Parsing scripts for resource group LEXIView", Field<TextBox>(Field<LogViewForm>(form, "m_LogViewForm"), "m_LogTextBox").Text);

        // Window > Lights twice: shown (it already is), then hidden; closing saves the layout.
        ToolStripMenuItem lights = Field<ToolStripMenuItem>(form, "m_ViewLightsMenuItem");
        lights.PerformClick();
        lights.PerformClick();
        form.Close();
        // Closing writes Dock.Settings beside the program, and the second Start reads it back.
        Assert.True(File.Exists(Path.Combine(Application.StartupPath, "Dock.Settings")));

        MainForm again = Start("");
        // Lights, hidden before closing, stays undocked, while the other windows keep their
        // places.
        Assert.Null(Field<LightsForm>(again, "m_LightsForm").Parent);
        Assert.NotNull(Field<SettingsForm>(again, "m_SettingsForm").Parent);
        Assert.IsType<TabPage>(again.RenderForm.Parent);
    }

    [Fact]
    public void MeshLoadsFromTheCommandLineByDropAndOnReload()
    {
        MainForm form = StartWithMesh();
        Assert.Equal("test.mesh", Scene.GetEntity("LoadedMesh").GetMesh().Name);
        // The centre node sits at the centre of the mesh bounds.
        Assert.Equal(new Mogre.Vector3(0, 0.5f, 0.5f), Scene.GetSceneNode("CenterNode").Position);
        Assert.True(Field<ToolStripMenuItem>(form, "m_ReloadMeshToolStripMenuItem").Enabled);
        // Bones is enabled because test.mesh has a skeleton. After the drop it is disabled, since
        // morph.mesh has none.
        Assert.True(Field<ToolStripButton>(form, "m_BonesButton").Enabled);

        DataObject drop = new DataObject(DataFormats.FileDrop, new string[] { Path.Combine(m_Dir, "morph.mesh") });
        // Calls the drop handler directly with a file list, as a dropped file would deliver it.
        // The load may finish later, hence the pump.
        Call(form, "MainForm_DragDrop", form, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        Pump(0, () => Scene.HasEntity("LoadedMesh") && Scene.GetEntity("LoadedMesh").GetMesh().Name == "morph.mesh");
        Assert.Equal("morph.mesh", Scene.GetEntity("LoadedMesh").GetMesh().Name);
        Assert.False(Field<ToolStripButton>(form, "m_BonesButton").Enabled);

        Mogre.Camera cam = Scene.GetCamera("Main Camera");
        cam.Position = new Mogre.Vector3(5, 5, 5);
        // Reload loads the same file again and leaves the camera where it was.
        Field<ToolStripMenuItem>(form, "m_ReloadMeshToolStripMenuItem").PerformClick();
        Assert.Equal("morph.mesh", Scene.GetEntity("LoadedMesh").GetMesh().Name);
        Assert.Equal(new Mogre.Vector3(5, 5, 5), cam.Position);
    }

    [Fact]
    public void ViewTogglesAndTheMouseMoveTheScene()
    {
        MainForm form = StartWithMesh();
        Mogre.Camera cam = Scene.GetCamera("Main Camera");
        Assert.Same(Scene.GetSceneNode("CenterNode"), cam.AutoTrackTarget);
        // The locked view tracks the centre node. The camera starts at z 4.62132, the same place
        // Reset Camera returns it to below.
        Assert.Equal(3.62132f + 1f, cam.Position.z, 3);

        Field<ToolStripMenuItem>(form, "m_WireframeMenu").PerformClick();
        Field<ToolStripMenuItem>(form, "m_AxesMenu").PerformClick();
        Field<ToolStripMenuItem>(form, "m_BoundingMenu").PerformClick();
        Field<ToolStripMenuItem>(form, "m_BonesMenu").PerformClick();
        Field<ToolStripMenuItem>(form, "m_BoneAxesMenu").PerformClick();
        Assert.Equal(PolygonMode.PM_WIREFRAME, cam.PolygonMode);
        // The menu item and the toolbar button share the same state.
        Assert.True(Field<ToolStripButton>(form, "m_AxesButton").Checked);
        Assert.True(Scene.GetSceneNode("LoadedMeshNode").ShowBoundingBox);
        // Bones shows one entity per parent-child pair, named parent_to_child.
        Assert.True(Scene.HasEntity("Root_to_Arm") && Scene.HasEntity("Arm_to_Hand"));
        Assert.True(Scene.GetEntity("LoadedMesh").DisplaySkeleton);

        // Free look: the wheel moves 12 units per notch towards the view, the status bar follows.
        Field<ToolStripMenuItem>(form, "m_LockedViewMenu").PerformClick();
        Assert.Null(cam.AutoTrackTarget);
        Mogre.Vector3 before = cam.Position;
        // One wheel notch (delta 120), sent straight to the viewport's handler.
        typeof(OGREViewport).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance, null,
            new[] { typeof(object), typeof(MouseEventArgs) }, null).Invoke(form.RenderForm.Viewport, new object[] { null, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
        // The camera moved 12 units scaled by WorldScaleFactor.
        Assert.Equal(12 * form.WorldScaleFactor, (before - cam.Position).Length, 3);
        Assert.Equal(string.Format("Cam Pos: {0}, {1}, {2}", cam.Position.x, cam.Position.y, cam.Position.z),
            Field<ToolStripStatusLabel>(form, "m_CamPosToolStripStatusLabel").Text);

        Field<ToolStripMenuItem>(form, "m_ResetCameraToolStripMenuItem").PerformClick();
        // Reset puts the camera at the centre's x and y, back at z 4.62132.
        Assert.Equal(new Mogre.Vector3(0, 0.5f, 4.62132f), cam.Position);
        Scene.GetSceneNode("LoadedMeshNode").Yaw(new Degree(30));
        Field<ToolStripMenuItem>(form, "m_ResetMeshOrientationToolStripMenuItem").PerformClick();
        // Reset Mesh Orientation undoes the 30 degree yaw.
        Assert.Equal(Quaternion.IDENTITY, Scene.GetSceneNode("LoadedMeshNode").Orientation);

        Field<ToolStripMenuItem>(form, "m_AutoUpdateViewportToolStripMenuItem").PerformClick();
        Assert.True(Field<ToolStripMenuItem>(form, "m_AutoUpdateViewportToolStripMenuItem").Checked);
    }

    [Fact]
    public void MeshInfoListsTheFile()
    {
        MainForm form = StartWithMesh();
        // Node texts in tree order; the first is the file name.
        List<string> texts = Texts(Field<TreeView>(Field<MeshInfoForm>(form, "m_MeshInfoForm"), "m_TreeView").Nodes);
        Assert.Equal("test.mesh", texts[0]);
        Assert.Equal(new[] { "Shared Vertex Declaration:", "VES_POSITION", "Index: 0", "Offset: 0", "Size: 12", "Source: 0",
            "VES_NORMAL", "Index: 0", "Offset: 12", "Size: 12", "Source: 0", "Materials", "Test/Red", "Technique 0",
            "Supported: Yes", "Pass 0", "Fixed functions.", "Texture unit 0", "Normal texture: red.png",
            "Test/Blue", "Technique 0", "Supported: Yes", "Pass 0", "Fixed functions.", "No textures.",
            "Geometry", "EdgeList: True", "SubMesh 0, material: Test/Red", "Using shared geometry data.", "Indices: 6 (16Bit)",
            "Render operation: OT_TRIANGLE_LIST", "Vertices: 4", "SubMesh 1, material: Test/Blue", "Using dedicated geometry data.",
            "Indices: 3 (32Bit)", "Render operation: OT_TRIANGLE_LIST", "Vertices: 3", "Vertex Declaration:", "VES_POSITION",
            "Index: 0", "Offset: 0", "Size: 12", "Source: 0", "Bounds" }, texts.Skip(1).Take(44));
        // Bounds has three children. The last starts with the volume, 2 * 3 * 1 = 6 for the bounds
        // written above.
        Assert.Equal(3, texts.Skip(45).Count());
        Assert.StartsWith("Volume: 6", texts.Last());
    }

    [Fact]
    public void AnimationsPlayScrubAndTakePoseWeights()
    {
        MainForm form = StartWithMesh();
        AnimationForm anim = Field<AnimationForm>(form, "m_AnimationForm");
        // Its tab clicked: the panel slides out, so its buttons can be clicked.
        anim.Activate();
        ComboBox skel = Field<ComboBox>(anim, "m_ComboBoxSkel");
        Assert.Equal(new[] { "<None>", "Wave" }, skel.Items.Cast<string>());
        Assert.Equal(new[] { "<None>", "Grow" }, Field<ComboBox>(anim, "m_ComboBoxMorph").Items.Cast<string>());
        Assert.Equal(new[] { "<None>", "SmileAnim" }, Field<ComboBox>(anim, "m_ComboBoxPose").Items.Cast<string>());

        skel.SelectedIndex = 1;
        // Selecting Wave lists its track, and Arm has 3 key frames.
        Assert.Contains("Bone: Arm(3)", Texts(Field<TreeView>(anim, "AnimationTreeView").Nodes));
        AnimationState state = Scene.GetEntity("LoadedMesh").GetAnimationState("Wave");
        Field<TextBox>(anim, "m_RateTextBoxSkel").Text = "2";
        // The handler is called directly, just as typing would raise it.
        Call(anim, "SkelRateTextBox_OnTextChanged", null, EventArgs.Empty);
        // Text that is no number keeps the rate and shows it again.
        Field<TextBox>(anim, "m_RateTextBoxSkel").Text = "fast";
        Call(anim, "SkelRateTextBox_OnTextChanged", null, EventArgs.Empty);
        Assert.Equal("2", Field<TextBox>(anim, "m_RateTextBoxSkel").Text);
        Field<Button>(anim, "m_PlayButtonSkel").PerformClick();
        // Play advances the animation state frame by frame; the pump waits for that.
        Pump(0, () => state.TimePosition > 0.1f);
        Assert.True(state.TimePosition > 0.1f);
        Field<Button>(anim, "m_PauseButtonSkel").PerformClick();
        float paused = state.TimePosition;
        Pump(100);
        // Pause freezes the time position through 100 ms of further frames.
        Assert.Equal(paused, state.TimePosition);
        // Setting the track bar scrubs at once: 250 lands on 0.5 s of the 2 s Wave.
        Field<TrackBar>(anim, "m_TrackBarSkel").Value = 250;
        Assert.Equal(0.5f, state.TimePosition);
        Pump(100);
        Bone arm = Scene.GetEntity("LoadedMesh").Skeleton.GetBoneIterator().First(b => b.Name == "Arm");
        // After a frame, the bone shows the interpolated key frames: Arm's base y of 1 plus half
        // of 0.1.
        Assert.Equal(1.05f, arm.Position.y, 3);
        Field<Button>(anim, "m_StopButtonSkel").PerformClick();
        Assert.Equal(0f, state.TimePosition);
        Field<CheckBox>(anim, "m_SkelLoopAnimation").Checked = false;
        Assert.False(state.Loop);
        Field<RadioButton>(anim, "m_SkelSplineInterpolation").Checked = true;
        // Spline interpolation is set as Ogre's global default, not on the one animation.
        Assert.Equal(Mogre.Animation.InterpolationMode.IM_SPLINE, Mogre.Animation.DefaultInterpolationMode);

        // A weight typed into the pose panel reaches the "manual" key frame of the pose's target.
        // Each target's track, Wink's last, holds the references of its own poses only.
        Edit(Field<MetaControl>(anim, "m_PoseMetaControl"), "Blink", d => d.SetFloat("Blink", 0.75f));
        // PoseReferences is non-public, so it is read by reflection from key frame 0 of each
        // vertex track.
        var refs = Scene.GetEntity("LoadedMesh").GetMesh().GetAnimation("manual").GetVertexTrackIterator()
            .Select(t => (IList<KeyValuePair<ushort, float>>)typeof(VertexPoseKeyFrame)
                .GetProperty("PoseReferences", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t.GetVertexPoseKeyFrame(0)))
            .ToList();
        Assert.Equal(new[] { new KeyValuePair<ushort, float>(0, 0f), new KeyValuePair<ushort, float>(2, 0.75f) }, refs[0]);
        Assert.Equal(new[] { new KeyValuePair<ushort, float>(1, 0f) }, refs[1]);
    }

    [Fact]
    public void MorphOnlyMeshListsItsMorphAnimation()
    {
        MainForm form = StartWithMesh("morph.mesh");
        AnimationForm anim = Field<AnimationForm>(form, "m_AnimationForm");
        Assert.Equal(new[] { "<None>", "Grow" }, Field<ComboBox>(anim, "m_ComboBoxMorph").Items.Cast<string>());
        // morph.mesh has no poses, so only the morph list has an entry.
        Assert.Equal(new[] { "<None>" }, Field<ComboBox>(anim, "m_ComboBoxPose").Items.Cast<string>());
    }

    [Fact]
    public void SettingsFollowTheSceneAndEditsReachIt()
    {
        MainForm form = StartWithMesh();
        MetaPropertyControl settings = Field<MetaPropertyControl>(Field<SettingsForm>(form, "m_SettingsForm"), "m_PropCtrl");
        Mogre.Camera cam = Scene.GetCamera("Main Camera");
        cam.Position = new Mogre.Vector3(1, 2, 3);
        // Render pushes the moved camera into the settings panel.
        form.Render();
        CDDObject data = settings.GetData();
        Vec3 pos = data.GetVec3("Position");
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { pos.X, pos.Y, pos.Z });
        // Defaults: a background red channel of 0.5, and a grid shown every 10 units on the XZ
        // plane.
        Assert.Equal(0.5f, data.GetVec4("OgreBackgroundColor").X, 2);
        Assert.True(data.GetBool("GridShow"));
        Assert.Equal(10, data.GetInt("GridUnit"));
        Assert.Equal((int)SettingsForm.Plane.XZ, data.GetInt("GridPlane"));

        // Each edit goes through Edit, so the panel's message reaches the viewer.
        Edit(settings, "Position", d => d.SetVec3("Position", new Vec3(4, 5, 6)));
        Assert.Equal(new Mogre.Vector3(4, 5, 6), cam.Position);
        Edit(settings, "OgreAmbientLightColor", d => d.SetVec4("OgreAmbientLightColor", new Vec4(1, 0, 0, 1)));
        Assert.Equal(new ColourValue(1, 0, 0, 1), Scene.AmbientLight);
        Edit(settings, "OgreTextureFiltering", d => d.SetInt("OgreTextureFiltering", (int)SettingsForm.OgreFilteringOptions.Trilinear));
        // Trilinear sets mipmap filtering to linear.
        Assert.Equal(FilterOptions.FO_LINEAR, MaterialManager.Singleton.GetDefaultTextureFiltering(FilterType.FT_MIP));
        Edit(settings, "GridPlane", d => d.SetInt("GridPlane", (int)SettingsForm.Plane.XY));
        Assert.Equal(Mogre.Vector3.UNIT_Y, form.RenderForm.Viewport.GridPlane.second);
        Edit(settings, "GridShow", d => d.SetBool("GridShow", false));
        Assert.False(form.RenderForm.Viewport.IsGridVisible());
    }

    [Fact]
    public void HelpAboutOpensTheAboutBox()
    {
        MainForm form = Start("");
        bool shown = false;
        // A Forms timer ticks inside the about box's modal loop. PerformClick does not return
        // until the box is closed, so the timer records whether the box was visible and then
        // closes it.
        Timer closer = new Timer { Interval = 50 };
        closer.Tick += delegate
        {
            AboutBox box = Application.OpenForms.OfType<AboutBox>().FirstOrDefault();
            if (box == null) return;
            shown = box.Visible;
            box.Close();
        };
        closer.Start();
        Field<ToolStripMenuItem>(form, "aboutToolStripMenuItem").PerformClick();
        closer.Stop();
        Assert.True(shown);
    }
}
