using System.Linq;
using System.Windows.Forms;
using Mogre;
using Valvozo;
using Xunit;

[Collection("Mogre")]
public class ValvozoRuleTests
{
    static Laser Shoot(GameStateValvozo state, bool byPlayer, float damage, Vector3 at)
    {
        Laser laser = new Laser(state, byPlayer, 3, new ColourValue(1, 1, 1), damage, 0, 100, byPlayer ? "PlayerLaser" : "LaserParticleBarf");
        laser.Fire(at, Vector3.UNIT_Y);
        return laser;
    }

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

            Laser own = Shoot(state, true, 4, player.Position);
            Laser bossOwn = Shoot(state, false, 10, boss.Position);
            game.Frame();
            Assert.Equal(40, player.Health);
            Assert.Equal(100, boss.Health);
            Assert.True(own.Active && bossOwn.Active);

            Laser atBoss = Shoot(state, true, 4, boss.Position);
            Laser atPlayer = Shoot(state, false, 10, player.Position);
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
            player.Health -= 100;
            Assert.Equal(0, player.Health);
            game.Run(3);
            Assert.Same(game.Game, game.Current);
            Assert.True(game.RunUntil(() => game.Current is MenuState, 1.5));
            Assert.DoesNotContain(true, game.App.LevelsComplete);
        }
    }
}
