/*
 * Each test drives a fresh game through ValvozoGame: it waits on overlays and the state stack,
 * feeds mouse and key events frame by frame, and reads private fields by reflection to check
 * health bars and level progress. Mouse positions count from the origin set by PinCursor, so each
 * test pins the cursor before moving to a tile.
 */
using System.Linq;
using System.Windows.Forms;
using Mogre;
using Valvozo;
using Valvozo.Levels.LaserBarf;
using Xunit;

/// <summary>
/// xUnit runs tests of one collection one at a time; ValvozoLevelTests shares this name, as every
/// game uses the same engine singletons such as OverlayManager.
/// </summary>
[Collection("Mogre")]
public class ValvozoJobTests
{
    /// <summary>Moves the mouse to the centre of the menu tile in column col, row row (0 to 2).</summary>
    static void ToTile(ValvozoGame game, int col, int row)
    {
        // Tile centres are shares of the viewport: column 1 is (.387 + .111) of the width, so 398
        // pixels on an 800-wide view.
        Viewport vp = ValvozoGame.Field<Viewport>(game.Current, "viewport");
        game.MouseTo((int)((new[] { .073f, .387f, .701f }[col] + .111f) * vp.ActualWidth),
            (int)((new[] { .17f, .47f, .77f }[row] + .083f) * vp.ActualHeight));
    }

    /// <summary>Whether the physics debugger shows its lines (its own state, not public).</summary>
    static bool LinesShown()
    {
        // The property is non-public, so it is read through reflection on the debugger's single
        // instance.
        return (bool)typeof(MogreNewt.Debugger).GetProperty("LinesShown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(MogreNewt.Debugger.Instance);
    }

    static bool MenuShown(ValvozoGame game)
    {
        // Both checks are needed: the title overlay shows only once the splash is gone, and the
        // state must be the menu itself.
        return game.Current is MenuState && OverlayManager.Singleton.GetByName("title").IsVisible;
    }

    [Fact]
    public void StartShowsSplashThenGridWhoseTilesLightUpUnderTheMouseAndEscQuits()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            Overlay splash = OverlayManager.Singleton.GetByName("Splash/Overlay");
            // Halfway through the splash the title must still be hidden; the menu then has 1.5
            // more seconds to appear.
            game.Run(2.5);
            Assert.True(splash.IsVisible);
            Assert.False(OverlayManager.Singleton.GetByName("title").IsVisible);
            Assert.True(game.RunUntil(() => MenuShown(game), 1.5));
            Assert.False(splash.IsVisible);

            game.PinCursor();
            ToTile(game, 0, 0);
            Assert.True(game.MenuImage("1-color.png").isVisible());
            Assert.False(game.MenuImage("1-gray.png").isVisible());
            // (5, 5) lies outside every tile, so the first tile turns gray again.
            game.MouseTo(5, 5);
            Assert.False(game.MenuImage("1-color.png").isVisible());
            Assert.True(game.MenuImage("1-gray.png").isVisible());

            game.Key(Keys.Escape, true);
            // RunUntil returns false both on timeout and on shutdown, so the null mRoot shows that
            // Escape ended the game.
            Assert.False(game.RunUntil(() => false, 1));
            Assert.Null(game.App.mRoot);
        }
    }

    [Fact]
    public void CreditsTileShowsCreditsAndAClickReturnsToTheMenu()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            Assert.True(game.RunUntil(() => MenuShown(game), 4));
            game.PinCursor();
            ToTile(game, 2, 2);
            game.Click();
            Assert.IsType<CreditsState>(game.Current);
            Assert.True(OverlayManager.Singleton.GetByName("Credits/Overlay").IsVisible);

            game.Run(0.6);
            game.Click();
            Assert.True(MenuShown(game));
            // Leaving the credits destroys their overlay, so the lookup by name finds nothing.
            Assert.Null(OverlayManager.Singleton.GetByName("Credits/Overlay"));
        }
    }

    [Fact]
    public void LevelOnePlaysShootsIsWonAndMarksItsTile()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            Assert.True(game.RunUntil(() => MenuShown(game), 4));
            game.PinCursor();
            ToTile(game, 0, 0);
            game.Click();
            GameStateValvozo state = game.Game;
            Assert.IsType<LevelLaserBarf>(state.CurrentLevel);
            Boss boss = (Boss)state.CurrentLevel.Bosses.Single();
            PlayerValvozo player = state.Player;
            Assert.Equal(80, state.CurrentLevel.Health);
            Assert.Equal(40, player.Health);

            // D goes round the circle, keeping its radius.
            Vector3 start = player.Position;
            game.Press(Keys.D, 0.5);
            Vector3 moved = player.Position;
            Assert.True((moved - start).Length > 20);
            // The radius is measured in the x-z plane only and rounded to whole units.
            Assert.Equal(200, new Vector3(moved.x, 0, moved.z).Length, 0);

            // A click fires at the cursor (the middle of the view, the boss): its bar drains.
            game.Click();
            Assert.True(game.RunUntil(() => boss.Health < 100, 1));
            Assert.Equal(96, boss.Health);
            // The level bar shows the boss's 100 health on an 80 scale: 4 damage is 4% of 80,
            // which is 3.2.
            Assert.Equal(80 - 3.2f, state.CurrentLevel.Health, 3);

            // The boss shoots from the fourth second on; its lasers cost life blocks.
            Assert.True(game.RunUntil(() => player.Health < 40, 5));
            // One boss laser costs 10 of the player's 40.
            Assert.Equal(30, player.Health);

            // Leaving the boss 4 health lets a single 4-damage shot finish it.
            boss.Health = 4;
            game.Run(0.25);
            game.Click();
            Assert.True(game.RunUntil(() => boss.Dead, 1));
            Assert.True(game.App.LevelsComplete[0]);
            Assert.True(game.RunUntil(() => MenuShown(game), 5));
            Assert.Single(ValvozoGame.Field<System.Collections.IList>(game.Current, "backgroundImages"));
        }
    }

    [Fact]
    public void EngineKeysInALevelToggleRenderingBoxesFilteringOverlayAndLines()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            // StartLevel sets the level number and changes state directly rather than clicking a
            // tile.
            game.StartLevel(1);
            GameStateValvozo state = game.Game;
            game.Run(1);
            game.Press(Keys.R, 0.1);
            Assert.Equal(PolygonMode.PM_WIREFRAME, state.Camera.PolygonMode);
            game.Run(1);
            game.Press(Keys.B, 0.1);
            Assert.True(state.SceneMgr.ShowBoundingBoxes);
            game.Run(1);
            game.Press(Keys.T, 0.1);
            Assert.Equal(TextureFilterOptions.TFO_TRILINEAR, ValvozoGame.Field<TextureFilterOptions>(state, "filtering"));
            game.Run(1);
            game.Press(Keys.F, 0.1);
            Assert.True(game.App.ShowDebugOverlay);
            // F3 shows the physics lines only while it is held; releasing it hides them again.
            game.Key(Keys.F3, true);
            game.Frame();
            Assert.True(LinesShown());
            game.Key(Keys.F3, false);
            game.Frame();
            Assert.False(LinesShown());
        }
    }
}
