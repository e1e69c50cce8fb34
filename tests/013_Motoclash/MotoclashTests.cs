/*
 * Runs the Motoclash editor and game in process and drives them frame by frame. ScriptedEditor and
 * ScriptedGame add, after the normal frame listener, a frame-start listener that hands the script
 * a frame number counted from 1. The script sends keys and mouse events and reads non-public
 * fields, and it returns false to set ShutDown, which ends Go. Escape also ends a run, so Frames
 * shows where a run stopped. Run sets the game folder as the working folder around Go and writes
 * back the LevelFile it found there. The last two tests build TileIndex and WeaponManager
 * directly, without a window.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mogre;
using MogreNewt;
using Motoclash;
using Xunit;

// The editor and the game run as Main starts them (Go), in the game's output folder (its data),
// with a script called at each frame after HandleInput. Input goes through the window's reader.
[Collection("Mogre")]
public class MotoclashTests
{
    class ScriptedEditor : Editor
    {
        /// <summary>
        /// Called once per frame with the frame number; returning false ends the run.
        /// </summary>
        public Func<int, bool> Script;
        /// <summary>
        /// The last frame number handed to Script.
        /// </summary>
        public int Frames;
        public override void CreateFrameListener()
        {
            base.CreateFrameListener();
            // The assignment inside the call records the frame before the script runs, so Frames
            // holds the frame on which the app stopped.
            Scripted(this, f => Script(Frames = f));
        }
    }

    class ScriptedGame : MotoWindow
    {
        public Func<int, bool> Script;
        public int Frames;
        /// <summary>
        /// split true gives the two-player split screen.
        /// </summary>
        public ScriptedGame(bool split) : base(split) { }
        public override void CreateFrameListener()
        {
            base.CreateFrameListener();
            Scripted(this, f => Script(Frames = f));
        }
    }

    static void Scripted(Framework app, Func<int, bool> script)
    {
        // One counter per app, captured by the listener; the first frame is 1.
        int frame = 0;
        app.AddFrameStartListener(evt =>
        {
            // The listener itself keeps returning true, and stopping goes through ShutDown.
            if (!script(++frame)) app.ShutDown = true;
            return true;
        });
    }

    /// <summary>
    /// Goes up four folders from the test output, then into the game's bin folder. That folder is
    /// named like the one holding this test's output folder, followed by net48.
    /// </summary>
    static readonly string GameDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..",
        "013_Motoclash", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48"));

    /// <summary>Runs the app in the game folder; the LevelFile there, if any, is put back afterwards.</summary>
    static void Run(Framework app)
    {
        string cwd = Environment.CurrentDirectory;
        // Kept because the editor's save writes over LevelFile. When there is no file, level is
        // null and nothing is written back.
        string level = File.Exists(Path.Combine(GameDir, "LevelFile")) ? File.ReadAllText(Path.Combine(GameDir, "LevelFile")) : null;
        try
        {
            Environment.CurrentDirectory = GameDir;
            // Go returns after ShutDown or Escape.
            app.Go();
        }
        finally
        {
            // The game leaves its LevelFile reader open; Mono refuses writes to the file until it is collected.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (level != null) File.WriteAllText(Path.Combine(GameDir, "LevelFile"), level);
            Environment.CurrentDirectory = cwd;
        }
    }

    static T Field<T>(object o, string name)
    {
        // Walks from the runtime type up through its bases, public or not, so fields declared on a
        // base class are found from a subclass. A name found nowhere throws MissingFieldException.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(name);
    }

    static Control Window(Framework app)
    {
        IntPtr handle;
        // The render window's native handle, turned back into the WinForms control that wraps it.
        app.RenderWindow.GetCustomAttribute("WINDOW", out handle);
        return Control.FromHandle(handle);
    }

    static void Key(Framework app, Keys key, bool down, int scanCode = 0)
    {
        // 0x100 and 0x101 are WM_KEYDOWN and WM_KEYUP. wParam is the key code, and the scan code
        // goes to bit 16 of lParam, where Windows key messages carry it. The split-screen test
        // sends ControlKey with scan code 105.
        Message m = Message.Create(Window(app).Handle, down ? 0x100 : 0x101, (IntPtr)(int)key, (IntPtr)(scanCode << 16));
        ((IMessageFilter)app.Input).PreFilterMessage(ref m);
    }

    static void Mouse(Framework app, string what, MouseButtons button, int x, int y, int wheel = 0)
    {
        // Calls Control's protected OnMouseMove, OnMouseDown, OnMouseUp or OnMouseWheel by name on
        // the render window, with one click and the given wheel delta.
        typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Window(app), new object[] { new MouseEventArgs(button, 1, x, y, wheel) });
    }

    /// <summary>
    /// Index 0 is player one, 1 is player two in split screen, and 2 and 3 are the computer cars
    /// the tests move aside.
    /// </summary>
    static Car[] Cars(MotoWindow game) { return Field<Car[]>(game, "mMainCar"); }

    static Vector3 Position(Car car) { return car.ChassisNode.Position; }

    /// <summary>Takes the computer cars of a split screen game out of the players' way.</summary>
    static void ComputerCarsAside(Car[] cars)
    {
        // Puts the two cars far from the start in opposite directions, at y 305 with no turn.
        // Needs at least four cars.
        cars[2].getChassisBody().setPositionOrientation(new Vector3(-2500, 305, 2500), Quaternion.IDENTITY);
        cars[3].getChassisBody().setPositionOrientation(new Vector3(2500, 305, 2500), Quaternion.IDENTITY);
    }

    static bool Started(MotoWindow game) { return Field<bool>(game, "GameStarted"); }

    /// <summary>Drops a crate of the given type at a position and returns it.</summary>
    static Weapon NewCrate(MotoWindow game, int type, Vector3 position)
    {
        // CreateItem appends to mWeaponList, so the last entry is the new crate.
        game.WeaponManager.CreateItem("box.mesh", game.weaponMaterial, type, position);
        ArrayList weapons = Field<ArrayList>(game.WeaponManager, "mWeaponList");
        return (Weapon)weapons[weapons.Count - 1];
    }

    [Fact]
    public void EditorPlacesDragsRotatesRetypesDeletesDropsAndSavesTiles()
    {
        ScriptedEditor editor = new ScriptedEditor();
        Vector3 placed = Vector3.ZERO;
        float gridBefore = 0, gridAfter = 0;
        string[] level = null;
        editor.Script = f =>
        {
            // Each key or button goes down on one frame and up on the next, so the app sees both
            // edges. The piece placed on frame 4 is the one dragged on frames 6 to 8, 120 pixels
            // to the right.
            switch (f)
            {
                case 2: Mouse(editor, "Move", MouseButtons.None, 400, 300); break;
                case 3: Mouse(editor, "Down", MouseButtons.Left, 400, 300); break;
                case 4: Mouse(editor, "Up", MouseButtons.Left, 400, 300); placed = Field<SceneNode>(editor, "mSelected").Position; break;
                case 6: Mouse(editor, "Down", MouseButtons.Left, 400, 300); break;
                case 7: Mouse(editor, "Move", MouseButtons.Left, 520, 300); break;
                case 8: Mouse(editor, "Up", MouseButtons.Left, 520, 300); break;
                case 10: Mouse(editor, "Down", MouseButtons.Right, 520, 300); break;
                case 11: Mouse(editor, "Up", MouseButtons.Right, 520, 300); Key(editor, Keys.OemCloseBrackets, true); break;
                case 12: Key(editor, Keys.OemCloseBrackets, false); Key(editor, Keys.Escape, true); break;
                case 13: Key(editor, Keys.Escape, false); Mouse(editor, "Move", MouseButtons.None, 300, 300); break;
                case 14: Mouse(editor, "Down", MouseButtons.Left, 300, 300); break;
                case 15: Mouse(editor, "Up", MouseButtons.Left, 300, 300); Key(editor, Keys.Delete, true); break;
                case 16: Key(editor, Keys.Delete, false); Mouse(editor, "Move", MouseButtons.None, 300, 400); gridBefore = Field<SceneNode>(editor, "mGrid").Position.y; break;
                case 17: Mouse(editor, "Wheel", MouseButtons.None, 300, 400, 120); Key(editor, Keys.Space, true); break;
                case 18: Key(editor, Keys.Space, false); Key(editor, Keys.F1, true); break;
                // LevelFile is read one frame after F1 goes down, once the save has been written.
                case 19: gridAfter = Field<SceneNode>(editor, "mGrid").Position.y; level = File.ReadAllLines("LevelFile"); Key(editor, Keys.F1, false); Key(editor, Keys.Escape, true); break;
            }
            // Escape at frame 19 ends the run long before 40, which the Frames assertion checks.
            return f < 40;
        };
        Run(editor);

        Assert.Equal(19, editor.Frames);
        // Three pieces of four lines each: mesh, position, w x y z turn, scale.
        Assert.Equal(12, level.Length);
        Assert.Equal(new[] { "box.mesh", "track_corner.mesh", "track_corner.mesh" }, new[] { level[0], level[4], level[8] });
        Vector3 dragged = ParseVector(level[5]);
        // The drag moved the piece at least 100 units, and it stays at y 350.
        Assert.True((dragged - placed).Length >= 100 && dragged.y == 350, placed + " -> " + dragged);
        float[] turned = level[6].Split(' ').Select(float.Parse).ToArray();
        // w 0.70711 and y 0.70711 are cos 45 and sin 45 degrees, a quarter turn about the Y axis.
        Assert.Equal(new[] { 0.70711, 0, 0.70711, 0 }, turned.Select(v => System.Math.Round(v, 5)));
        Assert.Equal("100 10 100", level[7]);
        // With nothing selected the wheel moves the grid; Space drops the tile type's turn and scale.
        Assert.Equal(gridBefore + 10, gridAfter);
        Assert.Equal(turned.Select(v => System.Math.Round(v, 5)), level[10].Split(' ').Select(v => System.Math.Round(float.Parse(v), 5)));
        Assert.Equal("100 10 100", level[11]);
    }

    static Vector3 ParseVector(string line)
    {
        float[] v = line.Split(' ').Select(float.Parse).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    [Fact]
    public void SinglePlayerStartsOnSpaceDrivesOnWPicksUpACrateAndFiresOnE()
    {
        ScriptedGame game = new ScriptedGame(false);
        bool instructions = false, startedEarly = true;
        Vector3 before = Vector3.ZERO, after = Vector3.ZERO;
        Weapon.WeaponType picked = Weapon.WeaponType.NONE;
        int ammoAfterShot = 0, weaponsBefore = 0, weaponsAfter = 0;
        game.Script = f =>
        {
            Car car = Cars(game)[0];
            IList weapons = Field<ArrayList>(game.WeaponManager, "mWeaponList");
            switch (f)
            {
                // By frame 30 the instructions overlay is up and the game has not started before
                // Space.
                case 30: instructions = OverlayManager.Singleton.GetByName("GUI/InstructionsP1").IsVisible; startedEarly = Started(game); Key(game, Keys.Space, true); break;
                case 31: Key(game, Keys.Space, false); break;
                // W is held for 120 frames.
                case 120: before = Position(car); Key(game, Keys.W, true); break;
                case 240: Key(game, Keys.W, false); after = Position(car); break;
                // A type 1 crate 2 units above the car; by frame 270 the car has picked it up as
                // WEAPON_FIRE.
                case 250: game.WeaponManager.CreateItem("box.mesh", game.weaponMaterial, 1, Position(car) + new Vector3(0, 2, 0)); break;
                case 270: picked = car.WeaponType; weaponsBefore = weapons.Count; Key(game, Keys.E, true); break;
                // E fires once: ammo drops to 4 and the shot joins the weapon list.
                case 271: Key(game, Keys.E, false); ammoAfterShot = car.weaponCount; weaponsAfter = weapons.Count; Key(game, Keys.Escape, true); break;
            }
            return f < 400;
        };
        Run(game);

        Assert.True(instructions);
        Assert.False(startedEarly);
        Assert.Equal(271, game.Frames);
        // The car's forward axis is its local +X.
        Vector3 forward = Cars(game)[0].ChassisNode.Orientation * Vector3.UNIT_X;
        Assert.True((after - before).DotProduct(forward) > 30, "drove " + (after - before));
        // Still on the ground, between y 300 and 305.
        Assert.InRange(after.y, 300, 305);
        Assert.Equal(Weapon.WeaponType.WEAPON_FIRE, picked);
        Assert.Equal(4, ammoAfterShot);
        Assert.Equal(weaponsBefore + 1, weaponsAfter);
    }

    [Fact]
    public void SplitScreenGivesEachPlayerAViewportAndHudAndDrivesTheSecondCarOnTheArrowsAndRightControl()
    {
        ScriptedGame game = new ScriptedGame(true);
        Vector3 before0 = Vector3.ZERO, before1 = Vector3.ZERO, after0 = Vector3.ZERO, after1 = Vector3.ZERO;
        int ammo = 0, height = 0;
        game.Script = f =>
        {
            Car[] cars = Cars(game);
            switch (f)
            {
                // Enter, pressed and released over two frames, begins this game.
                case 2: Key(game, Keys.Enter, true); break;
                case 3: Key(game, Keys.Enter, false); ComputerCarsAside(cars); break;
                case 120: before0 = Position(cars[0]); before1 = Position(cars[1]); Key(game, Keys.Up, true); break;
                // The Up arrow moves only car 2. Car 2 gets ITEM_DROP before its fire key is
                // pressed.
                case 240: Key(game, Keys.Up, false); after0 = Position(cars[0]); after1 = Position(cars[1]); cars[1].setCurrentWeapon(Weapon.WeaponType.ITEM_DROP); break;
                // ControlKey with scan code 105 fires car 2's weapon, as the ammo check shows.
                case 242: Key(game, Keys.ControlKey, true, 105); break;
                case 243: Key(game, Keys.ControlKey, false, 105); ammo = cars[1].weaponCount; height = Field<Viewport>(game, "Viewport2").ActualHeight; Key(game, Keys.Escape, true); break;
            }
            return f < 300;
        };
        Run(game);

        Assert.NotSame(game.Viewport.Camera, Field<Viewport>(game, "Viewport2").Camera);
        // The second viewport is 300 pixels high.
        Assert.Equal(300, height);
        Assert.True(OverlayManager.Singleton.GetByName("GUI/HealthOverlay2").IsVisible);
        Assert.True((after1 - before1).Length > 30, "car 2 drove " + (after1 - before1));
        Assert.True((after0 - before0).Length < 5, "car 1 drove " + (after0 - before0));
        // One shot from ITEM_DROP leaves 2.
        Assert.Equal(2, ammo);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RTPrintScreenBAndFToggleRenderingFilteringScreenshotBoundsAndOverlays(bool inGame)
    {
        Framework app = inGame ? (Framework)new ScriptedGame(false) : new ScriptedEditor();
        // Removed first, so the one screenshot taken is numbered 1.
        foreach (string old in Directory.GetFiles(GameDir, "screenshot*.jpg")) File.Delete(old);
        // PrintScreen and B are held for four frames and act once, the others for one frame; T comes a
        // second after R, as the two share ToggleDelay.
        Keys[] keys = { Keys.Space, Keys.R, Keys.T, Keys.PrintScreen, Keys.B, Keys.F };
        // Each key goes down on frame at[i] and up on at[i] + held[i], so PrintScreen goes down at
        // 72 and up at 76.
        int[] at = { 2, 4, 70, 72, 78, 84 }, held = { 1, 1, 1, 4, 4, 1 };
        Func<int, bool> script = f =>
        {
            for (int i = 0; i < keys.Length; i++)
                if (f == at[i] || f == at[i] + held[i]) Key(app, keys[i], f == at[i]);
            // Ends at frame 90, after every key has been released.
            return f < 90;
        };
        if (inGame) ((ScriptedGame)app).Script = script; else ((ScriptedEditor)app).Script = script;
        Run(app);

        Assert.Equal(PolygonMode.PM_WIREFRAME, app.Camera.PolygonMode);
        Assert.Equal(TextureFilterOptions.TFO_TRILINEAR, app.Filtering);
        Assert.Equal(new[] { "screenshot1.jpg" }, Directory.GetFiles(GameDir, "screenshot*.jpg").Select(Path.GetFileName));
        Assert.True(app.SceneManager.ShowBoundingBoxes);
        Assert.False(app.Viewport.OverlaysEnabled);
    }

    /// <summary>
    /// A car whose health runs out is wrecked (tires off, on fire); the player's wreck shows the
    /// loser message, the last car standing the winner's. Then Space ends the game.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AWreckedPlayerLosesAndTheLastCarStandingWins(bool playerWrecked)
    {
        ScriptedGame game = new ScriptedGame(false);
        string message = null;
        bool shown = false, ended = false;
        int tiresLeft = -1;
        game.Script = f =>
        {
            Car[] cars = Cars(game);
            switch (f)
            {
                case 2: Key(game, Keys.Space, true); break;
                case 3: Key(game, Keys.Space, false); break;
                case 60:
                    // -200 wrecks either the player's car alone or every other car, leaving the
                    // player standing.
                    foreach (Car car in playerWrecked ? cars.Take(1) : cars.Skip(1)) car.AddHealth(-200);
                    break;
                case 62:
                    OverlayElement text = OverlayManager.Singleton.GetOverlayElement("GUI/WinLoseMessage");
                    // The message element's material names the result.
                    message = text.MaterialName;
                    shown = text.IsVisible;
                    ended = Field<bool>(game, "GameEnded");
                    // A wreck has lost all its tires.
                    tiresLeft = Field<System.Collections.Generic.List<Vehicle.Tire>>(cars[playerWrecked ? 0 : 1], "m_tires").Count;
                    // Space after the end stops the game on this frame, hence Frames == 62.
                    Key(game, Keys.Space, true);
                    break;
            }
            return f < 200;
        };
        Run(game);

        Assert.Equal(playerWrecked ? "GUI/Loser" : "GUI/Winner", message);
        Assert.True(shown && ended);
        Assert.Equal(0, tiresLeft);
        Assert.Equal(62, game.Frames);
    }

    /// <summary>
    /// The contact callback: a crate arms an unarmed car and goes, and passes an armed one by; a
    /// missile hurts the car it hits (by its speed, at most 20) and goes; two cars hitting each
    /// other both lose health.
    /// </summary>
    [Fact]
    public void CratesArmOnlyUnarmedCarsMissilesAndCarHitsCostHealth()
    {
        ScriptedGame game = new ScriptedGame(true);
        Weapon crate = null, second = null, missile = null;
        Weapon.WeaponType armed = Weapon.WeaponType.NONE, stillArmed = Weapon.WeaponType.NONE;
        int hit = 0;
        float bumped0 = 0, bumped1 = 0, health0 = 0, health1 = 0;
        game.Script = f =>
        {
            Car[] cars = Cars(game);
            // Read again each frame; ahead is 50 units along car 2's heading.
            Body body0 = cars[0].getChassisBody(), body1 = cars[1].getChassisBody();
            Vector3 ahead = cars[1].ChassisNode.Orientation * new Vector3(50, 0, 0);
            switch (f)
            {
                case 2: Key(game, Keys.Space, true); break;
                case 3: Key(game, Keys.Space, false); break;
                // A type 0 crate at car 1. By frame 100 it has armed the car with WEAPON_DROP and
                // its node is gone.
                case 90: crate = NewCrate(game, 0, Position(cars[0])); break;
                // A second crate at an armed car stays where it is.
                case 100: armed = cars[0].WeaponType; second = NewCrate(game, 2, Position(cars[0])); break;
                case 110:
                    stillArmed = cars[0].WeaponType;
                    // Car 1 is put 50 units ahead of car 2, facing the same way, and car 2 fires a
                    // missile at it.
                    body0.setPositionOrientation(Position(cars[1]) + ahead, body1.Orientation);
                    missile = game.WeaponManager.CreateWeapon("box.mesh", cars[1].ChassisNode, body1, game.weaponMaterial, Weapon.WeaponType.WEAPON_FIRE, 50, 10, true);
                    break;
                // The computer cars are moved out of the way before the ramming.
                case 150: ComputerCarsAside(cars); break;
                case 160:
                    hit = cars[0].Health;
                    health0 = Field<float>(cars[0], "mHealth");
                    health1 = Field<float>(cars[1], "mHealth");
                    // Car 2 is placed 0.38 * 50 = 19 units behind car 1 and sent into it at 3 * 50
                    // = 150 units along its heading.
                    body1.setPositionOrientation(Position(cars[0]) - ahead * 0.38f, body1.Orientation);
                    body1.setVelocity(ahead * 3);
                    break;
                // Health lost by each car in the ram.
                case 170: bumped0 = health0 - Field<float>(cars[0], "mHealth"); bumped1 = health1 - Field<float>(cars[1], "mHealth"); break;
            }
            return f < 170;
        };
        Run(game);

        Assert.Equal(Weapon.WeaponType.WEAPON_DROP, armed);
        Assert.Null(crate.Node);
        Assert.Equal(Weapon.WeaponType.WEAPON_DROP, stillArmed);
        Assert.NotNull(second.Node);
        Assert.Null(missile.Node);
        Assert.InRange(100 - hit, 1, 20);
        // Both cars lose the same health from one collision.
        Assert.True(bumped0 > 0 && System.Math.Abs(bumped0 - bumped1) < 1e-3, bumped0 + " / " + bumped1);
    }

    [Fact]
    public void FiringWaitsForTheCooldownUsesUpAmmoAndNeedsALivingCar()
    {
        ScriptedGame game = new ScriptedGame(true);
        int[] ammo = new int[3];
        Weapon.WeaponType spent = Weapon.WeaponType.NONE;
        int weaponsBeforeDead = 0, weaponsAfterDead = 0;
        game.Script = f =>
        {
            Car car = Cars(game)[0];
            ArrayList weapons = Field<ArrayList>(game.WeaponManager, "mWeaponList");
            switch (f)
            {
                case 2: Key(game, Keys.Space, true); break;
                case 3: Key(game, Keys.Space, false); break;
                // Two Fire calls in one frame shoot once, so the count goes from 5 to 4.
                case 60: car.setCurrentWeapon(Weapon.WeaponType.ITEM_FIRE); ammo[0] = car.weaponCount; car.Fire(); car.Fire(); ammo[1] = car.weaponCount; break;
                // Thirty frames later the cooldown has passed, so the count drops to 3.
                case 90: car.Fire(); ammo[2] = car.weaponCount; car.setCurrentWeapon(Weapon.WeaponType.ITEM_TRACKING); break;
                // Firing the tracking item leaves the car with no weapon. The car is then armed
                // again and wrecked.
                case 120: car.Fire(); spent = car.WeaponType; car.setCurrentWeapon(Weapon.WeaponType.ITEM_DROP); car.AddHealth(-200); break;
                // A wrecked car's Fire adds nothing to the weapon list.
                case 150: weaponsBeforeDead = weapons.Count; car.Fire(); weaponsAfterDead = weapons.Count; break;
            }
            return f < 150;
        };
        Run(game);

        Assert.Equal(new[] { 5, 4, 3 }, ammo);
        Assert.Equal(Weapon.WeaponType.NONE, spent);
        Assert.Equal(weaponsBeforeDead, weaponsAfterDead);
    }

    [Fact]
    public void ComputerCarsHeadForTheNearestCrateUnarmedAndTheNearestCarArmed()
    {
        ScriptedGame game = new ScriptedGame(false);
        SceneNode crateGoal = null, carGoal = null;
        Weapon crate = null;
        game.Script = f =>
        {
            Car[] cars = Cars(game);
            switch (f)
            {
                case 2: Key(game, Keys.Space, true); break;
                case 3: Key(game, Keys.Space, false); break;
                case 60:
                    // A type 1 crate 60 units ahead of computer car 2, which is then left unarmed.
                    crate = NewCrate(game, 1, Position(cars[2]) + cars[2].ChassisNode.Orientation * new Vector3(60, 0, 0));
                    cars[2].setCurrentWeapon(Weapon.WeaponType.NONE);
                    break;
                // While unarmed its goal is the crate's node. Arming it makes it choose a car
                // instead.
                case 62: crateGoal = Field<SceneNode>(cars[2], "mGoal"); cars[2].setCurrentWeapon(Weapon.WeaponType.ITEM_DROP); break;
                case 64: carGoal = Field<SceneNode>(cars[2], "mGoal"); break;
            }
            return f < 64;
        };
        Run(game);

        Assert.Same(crate.Node, crateGoal);
        Car[] all = Cars(game);
        // The nearest other car to car 2 when the run stops at frame 64, two frames after the goal
        // was read.
        Car nearest = all.Where(c => c != all[2]).OrderBy(c => (Position(c) - Position(all[2])).Length).First();
        Assert.Same(nearest.ChassisNode, carGoal);
    }

    [Fact]
    public void AComputerCarTurnsTowardTheCrateAtItsSide()
    {
        ScriptedGame game = new ScriptedGame(false);
        Weapon crate = null;
        double bearing = 180;
        game.Script = f =>
        {
            Car[] cars = Cars(game);
            switch (f)
            {
                case 2: Key(game, Keys.Space, true); break;
                case 3: Key(game, Keys.Space, false); break;
                case 60:
                    cars[2].setCurrentWeapon(Weapon.WeaponType.NONE);
                    // The crate sits to the car's side at local (30, 0, 80), a bearing of
                    // atan2(80, 30), about 69 degrees.
                    crate = NewCrate(game, 1, Position(cars[2]) + cars[2].ChassisNode.Orientation * new Vector3(30, 0, 80));
                    break;
            }
            if (crate != null)
            {
                // The crate's offset turned into the car's frame, where the heading is +X.
                Vector3 local = cars[2].ChassisNode.Orientation.Inverse() * (crate.Node.Position - Position(cars[2]));
                // The smallest angle between the car's heading and the crate so far.
                bearing = System.Math.Min(bearing, System.Math.Abs(System.Math.Atan2(local.z, local.x) * 180 / System.Math.PI));
            }
            return f < 300;
        };
        Run(game);
        // Under 45 degrees means the car turned toward the crate within 300 frames.
        Assert.InRange(bearing, 0, 45);
    }

    /// <summary>LevelFile: mesh, "x y z", "w x y z", "sx sy sz" per piece; the editor and the game place the pieces so.</summary>
    [Fact]
    public void EditorAndGameReadTheLevelFilePieces()
    {
        string level = Path.Combine(GameDir, "LevelFile");
        string shipped = File.ReadAllText(level);
        // Position of the piece appended below.
        Vector3 second = new Vector3(900, 295, -1000);
        try
        {
            // Appends one piece in the four-line layout: a quarter turn about Y and a scale of 100
            // 10 100.
            File.WriteAllText(level, shipped + "track_corner.mesh\n900 295 -1000\n0.7071068 0 0.7071068 0\n100 10 100\n");
            ScriptedEditor editor = new ScriptedEditor();
            Entity[] pieces = null;
            Vector3 position = Vector3.ZERO, scale = Vector3.ZERO;
            editor.Script = f =>
            {
                // Read on frame 1, where the run stops. Entry 1 is the appended piece.
                pieces = Field<System.Collections.Generic.Dictionary<string, Entity>>(editor, "mTileList").Values.ToArray();
                position = pieces[1].ParentSceneNode.Position;
                scale = pieces[1].ParentSceneNode.GetScale();
                return false;
            };
            Run(editor);
            Assert.Equal(new[] { "box.mesh", "track_corner.mesh" }, pieces.Select(e => e.GetMesh().Name));
            Assert.Equal(second, position);
            Assert.Equal(new Vector3(100, 10, 100), scale);

            File.WriteAllText(level, shipped + "track_corner.mesh\n900 295 -1000\n0.7071068 0 0.7071068 0\n100 10 100\n");
            ScriptedGame game = new ScriptedGame(false);
            Vector3 placed = Vector3.ZERO;
            Quaternion turned = Quaternion.IDENTITY;
            game.Script = f =>
            {
                // The game names the appended piece's entity track1.
                SceneNode node = game.SceneManager.GetEntity("track1").ParentSceneNode;
                placed = node.Position;
                turned = node.Orientation;
                return false;
            };
            Run(game);
            Assert.Equal(second, placed);
            // The quaternion line starts with w, so y is its third number.
            Assert.Equal(0.7071068f, turned.y, 5);

            // Before the first save there is no level file: the editor starts with no pieces.
            File.Delete(level);
            editor = new ScriptedEditor();
            editor.Script = f =>
            {
                pieces = Field<System.Collections.Generic.Dictionary<string, Entity>>(editor, "mTileList").Values.ToArray();
                return false;
            };
            Run(editor);
            Assert.Empty(pieces);
        }
        finally
        {
            File.WriteAllText(level, shipped);
        }
    }

    /// <summary>TileIndex.dat: mesh, position, "angleDeg ax ay az", scale per tile; the cursor wraps both ways; a missing file leaves it empty.</summary>
    [Fact]
    public void TileIndexReadsFourLineRecordsAndWraps()
    {
        // A Root exists while the index is read and is disposed afterwards.
        using (new Root())
        {
            TileIndex index = new TileIndex(Path.Combine(GameDir, "..", "..", "media", "MC_data", "tiles", "TileIndex.dat"));
            Assert.Equal("track_straight.mesh", index.GetTile(0).Name);
            // Tile 1's Orientation holds the angle in degrees in w and the axis in x, y, z, as the
            // file stores them.
            Assert.Equal(90f, index.GetTile(1).Orientation.w);
            Assert.Equal(new Vector3(0, 1, 0), new Vector3(index.GetTile(1).Orientation.x, index.GetTile(1).Orientation.y, index.GetTile(1).Orientation.z));
            Assert.Equal(new Vector3(100, 10, 100), index.GetTile(1).Scale);
            // From the start, the cursor wraps back to the last of the two tiles, then forward to
            // the first.
            Assert.Equal("track_corner.mesh", index.PreviousTile().Name);
            Assert.Equal("track_straight.mesh", index.NextTile().Name);
            // There are only two tiles, so index 2 gives null.
            Assert.Null(index.GetTile(2));
            Assert.Null(new TileIndex(Path.Combine(GameDir, "no such file")).GetTile(0));
        }
    }

    /// <summary>getClosest: only crates within 3000; one much higher or lower than it is far counts as 1001 away.</summary>
    [Fact]
    public void NearestCrateIgnoresFarOnesAndThoseMuchHigherOrLower()
    {
        string cwd = Environment.CurrentDirectory;
        // The media/meshes location below is relative to the game folder.
        Environment.CurrentDirectory = GameDir;
        try
        {
            using (Root root = new Root())
            {
                ResourceGroupManager.Singleton.AddResourceLocation("media/meshes", "FileSystem", "General");
                ResourceGroupManager.Singleton.InitialiseAllResourceGroups();
                World world = new World();
                WeaponManager weapons = new WeaponManager(root.CreateSceneManager(SceneType.ST_GENERIC), world);
                MaterialID material = new MaterialID(world);
                weapons.CreateItem("box.mesh", material, 0, new Vector3(3500, 0, 0));
                // 3500 is past the 3000 limit, so there is no crate to return.
                Assert.Null(weapons.getClosest(Vector3.ZERO));
                weapons.CreateItem("box.mesh", material, 1, new Vector3(100, 0, 0));
                weapons.CreateItem("box.mesh", material, 2, new Vector3(0, 40, 50));
                // The crate at (0, 40, 50) is only about 64 units away (40² + 50² = 4100), but its
                // height makes it count as 1001 away, so the crate 100 away wins.
                Assert.Equal(new Vector3(100, 0, 0), weapons.getClosest(Vector3.ZERO).Position);
            }
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
        }
    }
}
