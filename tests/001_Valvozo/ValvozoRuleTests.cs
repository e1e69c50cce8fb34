/*
 * Starts level 1 of a ValvozoGame and checks the rules through its state: which laser hits change
 * health, and how Esc or death return to the menu. Each test calls StartLevel before reading
 * game.Game, because the player and the single boss are taken from that state.
 */
using System.Linq;
using System.Windows.Forms;
using Mogre;
using Valvozo;
using Xunit;

[Collection("Mogre")]
public class ValvozoRuleTests
{
    /// <summary>The material pairs of level 1: lasers hurt the other side and pass through their own.</summary>
    [Fact]
    public void LasersHurtTheOtherSideOnlyAndAreUsedUp()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(1);
            GameStateValvozo state = game.Game;
            Boss boss = (Boss)state.CurrentLevel.Bosses.Single();
            PlayerValvozo player = state.Player;

            // Each shot lands on its own shooter's position, with true going with the player's
            // position and false with the boss's. After one frame, health stays at 40 and 100 and
            // both lasers stay active, so a side's own laser passes through it.
            Laser own = ValvozoGame.Shoot(state, true, 4, player.Position);
            Laser bossOwn = ValvozoGame.Shoot(state, false, 10, boss.Position);
            game.Frame();
            Assert.Equal(40, player.Health);
            Assert.Equal(100, boss.Health);
            Assert.True(own.Active && bossOwn.Active);

            // The cross shots hit: the boss drops from 100 to 96 through the 4 and the player from
            // 40 to 30 through the 10. Neither laser is active afterwards, so a hit uses the laser
            // up.
            Laser atBoss = ValvozoGame.Shoot(state, true, 4, boss.Position);
            Laser atPlayer = ValvozoGame.Shoot(state, false, 10, player.Position);
            game.Frame();
            Assert.Equal(96, boss.Health);
            Assert.Equal(30, player.Health);
            Assert.False(atBoss.Active || atPlayer.Active);
        }
    }

    /// <summary>Esc leaves a level at once; a player at 0 health loses it after the fade; neither marks the tile.</summary>
    [Fact]
    public void EscAndDeathReturnToTheMenuWithoutMarkingTheLevel()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(1);
            game.Press(Keys.Escape, 0.05);
            Assert.True(game.RunUntil(() => game.Current is MenuState, 0.2));

            game.StartLevel(1);
            PlayerValvozo player = game.Game.Player;
            // The player starts level 1 at 40, as the first test reads. Subtracting 100 reads back
            // as 0, so health does not go below zero.
            player.Health -= 100;
            Assert.Equal(0, player.Health);
            // After 3 seconds the level state is still current while the fade runs, and the menu
            // arrives within another 1.5 seconds. No true in LevelsComplete means the loss marked
            // no level.
            game.Run(3);
            Assert.Same(game.Game, game.Current);
            Assert.True(game.RunUntil(() => game.Current is MenuState, 1.5));
            Assert.DoesNotContain(true, game.App.LevelsComplete);
        }
    }
}
