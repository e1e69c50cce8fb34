/*
 * Drives the game end to end from xUnit: each call builds a new application domain rooted in the
 * test folder but configured with the game's config file, switches the process working folder to
 * the game's output folder, and runs a delegate there through a marshal-by-reference proxy. Play
 * wraps a script in a serializable Script, whose Run creates a Game that rewires the form's frame
 * handlers when the scene is being created, then lets the script render frames and inject keys and
 * mouse events through reflection. The graph tests instead load the scene transition graph in that
 * domain and call its private next-scene lookup directly. The working folder is restored and the
 * domain unloaded after every call, so no game state carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using LanvoRio.Media.RealTimeScene;
using LanvoRio.SmallTactics;
using Mogre;
using Xunit;
using AppContext = LanvoRio.SmallTactics.AppContext;

// The game runs in an application domain of its own, so that it reads its own config file
// (appSettings), in its output folder (resources.cfg, data). Frames are driven through AppForm's
// frame handlers with a fixed time step; keys go through the form's key events.
[Collection("Mogre")]
public partial class SmallTacticsTests
{
    /// <summary>
    /// Overlay and element names looked up through the overlay manager; Stage names the overlay the
    /// tests use as the sign that a stage scene is showing.
    /// </summary>
    const string Logo = "Application/Overlays/Logo";
    const string Title = "Application/Overlays/TitleScene";
    const string Selection = "Application/Overlays/StageSelectionScene";
    const string Stage = "Application/Overlays/ResourceQuantity";
    const string Credit = "Application/Elements/TitleScene/Button/Credit";
    const string DebugPanel = "Framework/Overlays/DebugPanel";

    [Fact]
    public void StartShowsLogoThatGoesToTitleAfterTwoSeconds()
    {
        // With Delta at 0.1 s, each rendered frame advances the game by a tenth of a second, so
        // the frame counts below read as tenths.
        Play(g =>
        {
            Assert.Equal(Constants.FormTitle, g.Form.Text);
            g.Frames(2);
            Assert.True(g.Visible(Logo));
            Assert.True(g.Visible("Application/Overlays/FadeScreen"));
            // 0.5 s fade-in, then 2 s on the logo.
            g.Frames(22);
            Assert.True(g.Visible(Logo));
            Assert.False(g.Visible(Title));
            // After 2 + 22 = 24 frames (2.4 s) the logo is still up; 24 more frames carry past its
            // end, so the title overlay has taken over.
            g.Frames(24);
            Assert.False(g.Visible(Logo));
            Assert.True(g.Visible(Title));
        });
    }

    [Fact]
    public void TitleGoesToSelectionShowsCreditOnlyWhenAllClearedAndEscEndsTheProgram()
    {
        Play(g =>
        {
            g.Frames(8);
            // The title is visible after 33 frames here, earlier than the 48 the logo needs on its
            // own, so Space cuts the logo short.
            g.Key(Keys.Space);
            g.Frames(25);
            Assert.True(g.Visible(Title));
            Assert.False(g.Element(Credit).IsVisible);

            g.Key(Keys.Return);
            g.Frames(25);
            Assert.True(g.Visible(Selection));
            // Marks every loaded stage cleared through the shared context inside the game's
            // domain, so the title sees all stages cleared when it is shown again.
            foreach (StageContext stage in AppContext.StageContextMap.Values)
                stage.Cleared = true;

            // Esc in the stage selection goes back to the title, which now shows the credit.
            g.Frames(10);
            g.Key(Keys.Escape);
            g.Frames(25);
            Assert.True(g.Visible(Title));
            Assert.True(g.Element(Credit).IsVisible);

            g.Frames(3);
            g.Key(Keys.Escape);
            // Esc on the title ends the game, so rendering reports false within these 25 frames.
            Assert.False(g.Frames(25));
        });
    }

    [Fact]
    public void SelectionSlidesBetweenStagesAndHandsTheStageNumberToTheStage()
    {
        Play(g =>
        {
            g.Frames(8);
            g.Key(Keys.Space);
            g.Frames(25);
            g.Key(Keys.Space);
            g.Frames(40);
            // Text0 reads the first text line of a selection window, so these check the profile
            // and the description of the selected stage.
            Assert.Equal("Aoi(ah-oh-ee)", Text0(g, "ProfileWindow"));
            Assert.Equal("Stage 1: a small open field.", Text0(g, "StageDescriptionWindow"));

            g.Key(Keys.Right);
            g.Frames(8);
            Assert.Equal("Beni(beh-nee)", Text0(g, "ProfileWindow"));
            Assert.Equal("Stage 2: a wall splits the field.", Text0(g, "StageDescriptionWindow"));
            // Moving right slides stage 2's preview into x = 298 and pushes stage 1 one screen
            // width left, to 298 - 1024 = -726.
            AssertSlidTo(298, Preview(g, 2));
            AssertSlidTo(298 - 1024, Preview(g, 1));

            g.Key(Keys.Left);
            g.Frames(8);
            Assert.Equal("Aoi(ah-oh-ee)", Text0(g, "ProfileWindow"));
            AssertSlidTo(298, Preview(g, 1));

            g.Key(Keys.Right);
            g.Frames(8);
            // Return enters stage 2; the fortress bar then shows stage 2's thumbnail and name,
            // which shows the selected number reached the stage scene.
            g.Key(Keys.Return);
            g.Frames(20);
            Assert.True(g.Visible(Stage));
            Assert.Equal("Application/Materials/Stage2/Thumbnail",
                g.Element("Application/Elements/FortressHitpointBar/Thumbnail/ComputerSide").MaterialName);
            Assert.Equal("Beni", g.Element("Application/Overlays/FortressHitpointBar/Name/ComputerSide").Caption);
        });
    }

    /// <summary>A stage whose settings fail to load is left out; Left and Right wrap over the stages loaded.</summary>
    [Fact]
    public void SelectionWithAStageThatFailedToLoadStaysOnTheLoadedStages()
    {
        string stage2 = Path.Combine(GameDir(), "data", "stages", "Stage2.xml");
        // Renaming the file takes stage 2 out of the data folder so it fails to load; the finally
        // puts it back even when the test fails, since later tests read the same folder.
        File.Move(stage2, stage2 + ".off");
        try
        {
            Play(g =>
            {
                ToSelection(g);
                // Neither Right nor Left may stop on the removed stage, so after each step the
                // profile still reads stage 1's.
                g.Key(Keys.Right);
                g.Frames(8);
                Assert.Equal("Aoi(ah-oh-ee)", Text0(g, "ProfileWindow"));
                g.Key(Keys.Left);
                g.Frames(8);
                Assert.Equal("Aoi(ah-oh-ee)", Text0(g, "ProfileWindow"));
            });
        }
        finally
        {
            File.Move(stage2 + ".off", stage2);
        }
    }

    [Fact]
    public void F12ShowsDebugPanelWhereCtrlDTogglesDebugModeAndCtrlWBoundingBoxes()
    {
        Play(g =>
        {
            g.Frames(2);
            g.Key(Keys.D | Keys.Control);
            // Ctrl+D before F12 leaves debug mode off; the toggle only takes effect while the
            // debug panel is open.
            Assert.False(AppContext.Debug);

            g.Key(Keys.F12);
            g.Frames(2);
            Assert.True(g.Visible(DebugPanel));
            Assert.StartsWith("FPS: ", g.Element("Framework/Elements/DebugPanel/FpsText").Caption);

            g.Key(Keys.D | Keys.Control);
            Assert.True(AppContext.Debug);
            Assert.Equal("DebugMode: On", g.Element("Framework/Elements/DebugPanel/DebugModeText").Caption);
            g.Key(Keys.D | Keys.Control);
            Assert.Equal("DebugMode: Off", g.Element("Framework/Elements/DebugPanel/DebugModeText").Caption);

            // A new child node checks that Ctrl+W sets bounding boxes on nodes below the root as
            // well, not only on the root.
            SceneNode child = g.Form.SceneManager.RootSceneNode.CreateChildSceneNode();
            g.Key(Keys.W | Keys.Control);
            Assert.True(g.Form.SceneManager.RootSceneNode.ShowBoundingBox);
            Assert.True(child.ShowBoundingBox);
            g.Key(Keys.W | Keys.Control);
            Assert.False(child.ShowBoundingBox);

            g.Key(Keys.F12);
            g.Frames(2);
            Assert.False(g.Visible(DebugPanel));
        });
    }

    // The shipped graph: the next scene for each scene's exit results and the scene variables
    // AllStagesCleared and EndRollProcessed.
    static readonly string[] GraphCases =
    {
        "LogoScene |  | 0 0 | TitleScene",
        "TitleScene | NextScene=StageSelectionScene | 0 0 | StageSelectionScene",
        "TitleScene | NextScene=EndRollScene | 1 1 | EndRollScene",
        "TitleScene | NextScene=Exit | 0 0 | Exit",
        "StageSelectionScene | NextScene=Exit | 0 0 | TitleScene",
        "StageSelectionScene | NextScene=StageScene,StageNumber=1 | 0 0 | StageScene",
        "StageSelectionScene | NextScene=ImageBrowseScene,StageNumber=0 | 0 0 | ImageBrowseScene",
        "StageScene | Reason=Retry,StageNumber=1 | 0 0 | StageScene",
        "StageScene | Reason=Exit | 1 0 | StageSelectionScene",
        "StageScene | Reason=Cleared | 0 0 | StageSelectionScene",
        "StageScene | Reason=Cleared | 1 0 | EndRollScene",
        "StageScene | Reason=Cleared | 1 1 | StageSelectionScene",
        "ImageBrowseScene | null | 0 0 | StageSelectionScene",
        "EndRollScene | Exit=True | 1 1 | TitleScene",
    };

    [Fact]
    public void GraphPicksTheNextScene()
    {
        // Each case reads "scene | results | flags | expected": results are comma-separated
        // key=value pairs or null for no table, and the two flag digits set AllStagesCleared and
        // EndRollProcessed. The answers come back from the game's domain as a string array.
        string[] answers = (string[])InGameDomain(GraphCase.NextScenes);
        Assert.Equal(GraphCases.Select(c => c.Split('|')[3].Trim()), answers);
    }

    [Fact]
    public void GraphThatDoesNotParseOrNamesNoNextSceneIsRefused()
    {
        // Expected: both malformed graphs fail to load, a section with no next scene does load,
        // and looking up its next scene then throws InvalidOperationException.
        string[] answer = (string[])InGameDomain(GraphCase.Faults);
        Assert.Equal(new[] { "False", "False", "True", "InvalidOperationException" }, answer);
    }

    static class GraphCase
    {
        public static object NextScenes()
        {
            // The relative path resolves against the working folder, which InGameDomain has set to
            // the game's output folder.
            Assert.True(RealTimeSceneManager.LoadSceneTransitionGraph(File.ReadAllBytes("data/SceneTransitionGraph.txt")));
            return GraphCases.Select(c =>
            {
                string[] f = c.Split('|').Select(x => x.Trim()).ToArray();
                // Both scene variables are set on every case, so one case's flags never carry into
                // the next through the static manager.
                RealTimeSceneManager.SceneVariables["AllStagesCleared"] = f[2][0] == '1';
                RealTimeSceneManager.SceneVariables["EndRollProcessed"] = f[2][2] == '1';
                Dictionary<string, object> table = new Dictionary<string, object>();
                // Replacing null with nothing leaves no pairs, so a null column builds an empty
                // table, which the call below then replaces with null itself.
                foreach (string pair in f[1].Replace("null", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=');
                    int number;
                    bool flag;
                    // Values parse as int first, then bool, else stay strings: StageNumber=1 gives
                    // 1, Exit=True gives true, NextScene=Exit stays the string.
                    table[kv[0]] = int.TryParse(kv[1], out number) ? number : bool.TryParse(kv[1], out flag) ? (object)flag : kv[1];
                }
                return NextScene(f[0], f[1] == "null" ? null : table);
            }).ToArray();
        }

        public static object Faults()
        {
            bool syntaxError = RealTimeSceneManager.LoadSceneTransitionGraph(Encoding.UTF8.GetBytes("[A]\nif x == 1 then nextScene = 'B'\nendif\n"));
            bool noSection = RealTimeSceneManager.LoadSceneTransitionGraph(Encoding.UTF8.GetBytes("nextScene = 'B'\n"));
            // The successful load comes last, so the lookup of A below follows a graph whose
            // section A only sets x.
            bool loaded = RealTimeSceneManager.LoadSceneTransitionGraph(Encoding.UTF8.GetBytes("[A]\nx = 1\n"));
            string fault = "";
            try { NextScene("A", null); }
            catch (TargetInvocationException e) { fault = e.InnerException.GetType().Name; }
            return new[] { syntaxError.ToString(), noSection.ToString(), loaded.ToString(), fault };
        }

        static string NextScene(string scene, Dictionary<string, object> results)
        {
            return (string)typeof(RealTimeSceneManager).GetMethod("FindNextScene", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { scene, results });
        }
    }

    static string Text0(Game g, string window)
    {
        return g.Element("Application/Elements/StageSelectionScene/" + window + "/Text0").Caption;
    }

    // A slide's last step is not drawn: the animation is disabled in the frame it ends, so the
    // preview stops one step (1024 units / 5 frames) short.
    static void AssertSlidTo(float x, Node preview)
    {
        // 205 is one step of 1024 / 5 = 204.8 rounded up, the tolerance for the undrawn last step.
        Assert.InRange(preview.Position.x, x - 205, x + 205);
        Assert.Equal(373, preview.Position.y);
    }

    static Node Preview(Game g, int stage)
    {
        string name = "StageSelectionScene.GalPreviewImage[Application/Materials/Stage" + stage + "/Preview]";
        // Single requires exactly one manual object with this name; the node it hangs from is the
        // one the slide moves.
        return g.Form.SceneManager.GetMovableObjectIterator("ManualObject").Single(m => m.Name == name).ParentNode;
    }

    static void Play(Action<Game> script)
    {
        // Script is serializable so it can be passed into the game's domain by value, delegate
        // included.
        InGameDomain(new Script { Body = script }.Run);
    }

    [Serializable]
    class Script
    {
        public Action<Game> Body;

        // Failures are handed back as plain exceptions, which cross the domain boundary.
        public object Run()
        {
            Exception failure = new Game().Go(Body);
            // ToString keeps the failure's type, message and stack trace in the text of the new
            // exception.
            if (failure != null) throw new Exception(failure.ToString());
            return null;
        }
    }

    static object InGameDomain(Func<object> action)
    {
        string testDir = Path.GetDirectoryName(typeof(SmallTacticsTests).Assembly.Location);
        string gameDir = GameDir();
        AppDomainSetup setup = new AppDomainSetup();
        // ApplicationBase is the test folder so the test assembly loads in the new domain, while
        // the configuration file is the game's own.
        setup.ApplicationBase = testDir;
        setup.ConfigurationFile = Path.Combine(gameDir, "LanvoRio.SmallTactics.exe.config");
        AppDomain domain = AppDomain.CreateDomain("SmallTactics", null, setup);
        // The working folder is process-wide, so it is saved here and restored in the finally
        // whatever the action does.
        string cwd = Environment.CurrentDirectory;
        try
        {
            Environment.CurrentDirectory = gameDir;
            // The caller holds a proxy to a Remote living in the new domain; the delegate is
            // serialized across and runs there, against that domain's static state.
            Remote remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
            return remote.Invoke(action);
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
            // Unloading drops the game's static state, so each test starts fresh.
            AppDomain.Unload(domain);
        }
    }

    /// <summary>The game's output folder, its working folder in the tests.</summary>
    static string GameDir()
    {
        string testDir = Path.GetDirectoryName(typeof(SmallTacticsTests).Assembly.Location);
        // Goes from the test's output folder up four levels to the tests root, then into the
        // game's bin folder for the same configuration name, e.g. tests/X/bin/Debug/net48 becomes
        // tests/016_LanvoRioSmallTactics/bin/Debug/net48.
        return Path.GetFullPath(Path.Combine(testDir, "..", "..", "..", "..", "016_LanvoRioSmallTactics", "bin",
            new DirectoryInfo(testDir).Parent.Name, "net48"));
    }

    class Remote : MarshalByRefObject
    {
        public object Invoke(Func<object> action) { return action(); }
    }

    /// <summary>The running game, as the test script sees it (inside the game's domain).</summary>
    public class Game
    {
        /// <summary>The time step handed to the frame handlers (the stage runs 0.1 s or more as 0.01 s).</summary>
        public float Delta = 0.1f;
        /// <summary>
        /// Reaches the form's and Control's non-public instance handlers.
        /// </summary>
        static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public AppForm Form { get; private set; }

        /// <summary>
        /// Runs the script once the game has set up its scene, then closes the window. The form's
        /// frame handlers are given a fixed time step.
        /// </summary>
        public Exception Go(Action<Game> script)
        {
            Form = AppContext.OgreWindow;
            Exception failure = null;
            // All script work happens inside SceneCreating, which runs while Form.Go is running;
            // closing the form at the end is what lets Go return the failure.
            Form.SceneCreating += form =>
            {
                var started = (FrameListener.FrameStartedHandler)Delegate.CreateDelegate(typeof(FrameListener.FrameStartedHandler),
                    Form, typeof(AppForm).GetMethod("AppForm_FrameStarted", Private));
                var ended = (FrameListener.FrameEndedHandler)Delegate.CreateDelegate(typeof(FrameListener.FrameEndedHandler),
                    Form, typeof(AppForm).GetMethod("AppForm_FrameEnded", Private));
                // The form's own handlers are found by name and detached (delegates with the same
                // target and method compare equal), then reattached behind wrappers that overwrite
                // timeSinceLastFrame with Delta, so each frame advances game time by the same step
                // whatever the real time.
                Form.Root.FrameStarted -= started;
                Form.Root.FrameEnded -= ended;
                Form.Root.FrameStarted += evt => { evt.timeSinceLastFrame = Delta; return started(evt); };
                Form.Root.FrameEnded += evt => { evt.timeSinceLastFrame = Delta; return ended(evt); };
                // The game shows its errors in message boxes; they are closed and reported.
                int messageBoxes = 0;
                Timer watch = new Timer();
                watch.Interval = 500;
                // Every 500 ms this closes each open form other than the game window and counts
                // it.
                watch.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToArray())
                    {
                        messageBoxes++;
                        open.Close();
                    }
                };
                watch.Start();
                try { script(this); }
                catch (Exception e) { failure = e; }
                watch.Stop();
                // A script that passes still fails if any extra window was closed along the way.
                if (failure == null && messageBoxes > 0)
                    failure = new Exception(messageBoxes + " message box(es) shown");
                Form.Close();
            };
            Form.Go();
            return failure;
        }

        /// <summary>Renders frames; false once the game has ended.</summary>
        public bool Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Ogre's RenderOneFrame returns false once a frame listener asks to stop, which is
                // how the end of the game is seen.
                if (!Form.Root.RenderOneFrame())
                    return false;
            }
            return true;
        }

        /// <summary>Renders frames until the condition holds (at most the count); whether it holds.</summary>
        public bool Until(Func<bool> condition, int count = 600)
        {
            // The condition is checked before each frame, so one already true renders nothing; the
            // default 600 frames at Delta 0.1 is at most 60 s of game time.
            for (int i = 0; i < count && !condition(); i++)
            {
                if (!Form.Root.RenderOneFrame())
                    return false;
            }
            return condition();
        }

        public void Key(Keys keyData)
        {
            // OnKeyDown and OnKeyUp are protected on Control, so reflection raises the form's key
            // events as one press and release.
            typeof(Control).GetMethod("OnKeyDown", Private).Invoke(Form, new object[] { new KeyEventArgs(keyData) });
            typeof(Control).GetMethod("OnKeyUp", Private).Invoke(Form, new object[] { new KeyEventArgs(keyData) });
        }

        /// <summary>Mouse events on the form's client area: "Down", "Up" or "Move".</summary>
        public void Mouse(string kind, int x, int y, MouseButtons button = MouseButtons.Left, int delta = 0)
        {
            // kind picks OnMouseDown, OnMouseUp or OnMouseMove; every event is reported as a
            // single click.
            typeof(Control).GetMethod("OnMouse" + kind, Private).Invoke(Form, new object[] { new MouseEventArgs(button, 1, x, y, delta) });
        }

        public void Click(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            // The pointer first moves over the point with no button held, then presses and
            // releases; the one frame lets the game handle the click.
            Mouse("Move", x, y, MouseButtons.None);
            Mouse("Down", x, y, button);
            Mouse("Up", x, y, button);
            Frames(1);
        }

        /// <summary>The client pixel that shows the world point.</summary>
        public System.Drawing.Point Pixel(Vector3 world)
        {
            Camera camera = Form.Camera;
            Vector3 offset = world - camera.Position;
            // Works as an orthographic projection: the offset is projected on the camera's right
            // and up axes and scaled from ortho units to pixels. With an 800-pixel client and a
            // 400-unit ortho width, a point 100 units right maps to x = 400 + 200 = 600.
            float x = offset.DotProduct(camera.Orientation * Vector3.UNIT_X) * Form.ClientSize.Width / camera.OrthoWindowWidth;
            float y = offset.DotProduct(camera.Orientation * Vector3.UNIT_Y) * Form.ClientSize.Height / camera.OrthoWindowHeight;
            // Pixel y grows downward, hence the subtraction from the centre.
            return new System.Drawing.Point((int)System.Math.Round(Form.ClientSize.Width / 2 + x), (int)System.Math.Round(Form.ClientSize.Height / 2 - y));
        }

        public bool Visible(string overlay) { return OverlayManager.Singleton.GetByName(overlay).IsVisible; }

        public OverlayElement Element(string name) { return OverlayManager.Singleton.GetOverlayElement(name); }
    }
}
