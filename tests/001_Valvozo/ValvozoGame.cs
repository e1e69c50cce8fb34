using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxmeRen.States;
using Valvozo;
using Xunit;

/// <summary>
/// The game started as Program.Main starts it, in its built folder (resources.cfg and media),
/// driven frame by frame with key and mouse events raised on its window.
/// </summary>
sealed class ValvozoGame : IDisposable
{
    public readonly GameAppValvozo App;
    private readonly Form window;
    // Mouse events are sent this far off the window, so the first one pins the menu's cursor at
    // (0, 0); later positions then count from there.
    private const int Off = 10000;

    public ValvozoGame()
    {
        string bin = Path.Combine(RepoDir(), "001_Valvozo", "bin");
        Directory.SetCurrentDirectory(Path.GetDirectoryName(Directory.GetFiles(bin, "resources.cfg", SearchOption.AllDirectories)[0]));
        App = new GameAppValvozo(null);
        App.ConfigDialog = true;
        Assert.True(App.Initialize());
        IntPtr handle;
        App.window.GetCustomAttribute("WINDOW", out handle);
        window = (Form)Control.FromHandle(handle);
        PinCursor();
    }

    private static string RepoDir()
    {
        DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "001_Valvozo", "Valvozo.csproj")))
            dir = dir.Parent;
        return dir.FullName;
    }

    public GameStateValvozo Game { get { return (GameStateValvozo)App.GameState; } }

    public State Current { get { return Field<Stack<State>>(App.StateMgr, "stateStack").Peek(); } }

    /// <summary>One frame; false once the game has ended.</summary>
    public bool Frame()
    {
        return App.mRoot != null && App.mRoot.RenderOneFrame();
    }

    public void Run(double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
            Assert.True(Frame());
    }

    public bool RunUntil(Func<bool> done, double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
            if (!Frame()) return done();
        return done();
    }

    /// <summary>Moves the menu's cursor to (0, 0) (the menu clamps it there).</summary>
    public void PinCursor()
    {
        Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, -Off, -Off, 0));
        Frame();
    }

    /// <summary>Moves the mouse by (x, y) from where PinCursor left it.</summary>
    public void MouseTo(int x, int y)
    {
        Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x - Off, y - Off, 0));
        Frame();
    }

    public void Click()
    {
        Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        Frame();
        Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        Frame();
    }

    public void Key(Keys key, bool down)
    {
        Raise(down ? "OnKeyDown" : "OnKeyUp", new KeyEventArgs(key));
    }

    /// <summary>Holds the key for the given seconds of frames.</summary>
    public void Press(Keys key, double seconds)
    {
        Key(key, true);
        Run(seconds);
        Key(key, false);
        Frame();
    }

    private void Raise(string method, EventArgs e)
    {
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { e });
    }

    /// <summary>The menu's image of that name (e.g. "1-gray.png").</summary>
    public MQuickGUI.Image MenuImage(string name)
    {
        return Field<Dictionary<string, MQuickGUI.Image>>(Current, "images")[name];
    }

    public static T Field<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>A new laser of the player's or a boss's, fired slowly upwards from the given point.</summary>
    public static Laser Shoot(GameStateValvozo state, bool byPlayer, float damage, Mogre.Vector3 at)
    {
        Laser laser = new Laser(state, byPlayer, 3, new Mogre.ColourValue(1, 1, 1), damage, 0, 100, byPlayer ? "PlayerLaser" : "LaserParticleBarf");
        laser.Fire(at, Mogre.Vector3.UNIT_Y);
        return laser;
    }

    /// <summary>Starts level 1 to 7 as a click on its menu tile does, once the menu shows its tiles.</summary>
    public void StartLevel(int number)
    {
        Assert.True(RunUntil(() => Mogre.OverlayManager.Singleton.GetByName("title").IsVisible, 4));
        Game.LevelNumber = number - 1;
        App.StateMgr.ChangeState(Game);
        Frame();
    }

    public void Dispose()
    {
        if (App.mRoot != null)
            App.SetClosing();
    }
}
