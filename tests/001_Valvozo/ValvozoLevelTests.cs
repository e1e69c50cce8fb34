using System.Collections.Generic;
using System.Linq;
using Mogre;
using Valvozo;
using Valvozo.Levels.Hive;
using Valvozo.Levels.Music;
using Valvozo.Levels.Rails;
using Valvozo.Levels.Volcano;
using Valvozo.Levels.WackaMole;
using Xunit;

/// <summary>Levels 2 to 7, each started as its menu tile starts it.</summary>
[Collection("Mogre")]
public class ValvozoLevelTests
{
    /// <summary>A laser at the boss, left with the given health, wins the level: the tile is marked and the menu comes back.</summary>
    static void Finish(ValvozoGame game, Boss boss, int number, float health)
    {
        boss.Health = health;
        game.Frame();
        Assert.False(game.App.LevelsComplete[number - 1]);
        ValvozoGame.Shoot(game.Game, true, 4, boss.Position);
        Assert.True(game.RunUntil(() => game.App.LevelsComplete[number - 1], 0.5));
        Assert.True(game.RunUntil(() => game.Current is MenuState, 5));
    }

    [Fact]
    public void MusicNotesChangeTheSpeedOfTheSongWhoseEndWins()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(2);
            GameStateValvozo state = game.Game;
            LevelMusic level = (LevelMusic)state.CurrentLevel;
            BossMusic boss = (BossMusic)level.Bosses.Single();
            FMOD.Channel channel = state.Sound.GetMusicChannel("musicboss.mp3");
            float frequency = 0, baseFrequency = 0;
            channel.getFrequency(ref baseFrequency);

            // Notes drop from the boss in turn; the boss bar is the share of the song left.
            Assert.True(game.RunUntil(() => ValvozoGame.Field<Queue<Note>>(boss, "notes").Count(n => n.Active) == 2, 1.5));
            uint position = ValvozoGame.Field<uint>(level, "position"), length = ValvozoGame.Field<uint>(level, "length");
            Assert.Equal(30024u, length);
            float share = 80 * (1 - (float)position / length);
            Assert.InRange(level.Health, share, share + 0.2f);

            // Three shot notes speed the song up; a note reaching the player costs 1 HP and slows it.
            Note[] notes = ValvozoGame.Field<Queue<Note>>(boss, "notes").Where(n => !n.Active).Take(4).ToArray();
            for (int i = 0; i < 3; i++)
            {
                notes[i].Drop(new Vector3(i * 50, 100, 0), Quaternion.IDENTITY);
                ValvozoGame.Shoot(state, true, 4, notes[i].Position);
            }
            game.Frame();
            Assert.Equal(1.3f, level.CurrentSpeed, 3);
            channel.getFrequency(ref frequency);
            Assert.Equal(baseFrequency * 1.3f, frequency, 0);
            int health = state.Player.Health;
            notes[3].Drop(state.Player.Position, Quaternion.IDENTITY);
            game.Frame();
            Assert.Equal(health - 1, state.Player.Health);
            Assert.Equal(1.05f, level.CurrentSpeed, 3);
            Assert.False(notes[3].Active);

            // The end of the song wins.
            typeof(LevelMusic).GetField("length", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(level, 1u);
            Assert.True(game.RunUntil(() => game.App.LevelsComplete[1], 0.2));
        }
    }

    [Fact]
    public void RailsBlocksComeDownTheCorridorSplitWhenShotHurtWhenHeavyAndTheWallCanBeBeaten()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(3);
            GameStateValvozo state = game.Game;
            PlayerValvozo player = state.Player;
            List<RailsEnemy> blocks = ValvozoGame.Field<List<RailsEnemy>>(state.CurrentLevel, "enemies");
            RailsEnemy block = blocks[0], whole = blocks[1], spent = blocks[2];
            float z = block.Position.z;
            game.Run(0.5);
            Assert.InRange(block.Position.z, z - 20, z - 5);

            // A shot splits a block around the hit into four that go on; a spent block lets lasers by.
            int count = blocks.Count;
            Laser laser = ValvozoGame.Shoot(state, true, 4, block.Position + new Vector3(block.Size.x / 2 - 10, block.Size.y / 2 - 10, 0));
            spent.Active = false;
            Laser through = ValvozoGame.Shoot(state, true, 4, spent.Position);
            game.Frame();
            game.Frame();
            Assert.False(block.Active || laser.Active);
            Assert.True(through.Active);
            Assert.Equal(count + 2, blocks.Count);

            // A whole block costs the player 2 HP and bursts; a small piece does no harm.
            RailsEnemy piece = blocks.Single(b => b.Scale.x < 11 && b.Scale.y < 11);
            whole.Position = player.Position;
            game.Frame();
            Assert.Equal(38, player.Health);
            Assert.False(whole.Active);
            piece.Position = player.Position;
            game.Frame();
            Assert.Equal(38, player.Health);
            Assert.True(piece.Active);

            Finish(game, (Boss)state.CurrentLevel.Bosses.Single(), 3, 4);
        }
    }

    [Fact]
    public void VolcanoRocksHurtThePlayerAndOnceShotTheBoss()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(4);
            GameStateValvozo state = game.Game;
            BossVolcano boss = (BossVolcano)state.CurrentLevel.Bosses.Single();
            Queue<Rock> rocks = ValvozoGame.Field<Queue<Rock>>(boss, "rocks");

            // The first volley comes after 3 s and lands on the player.
            Assert.True(game.RunUntil(() => state.Player.Health < 40, 7));
            Assert.Equal(0, (40 - state.Player.Health) % 8);

            // A rock coming down, once shot, flies back to the boss and hurts it.
            Rock rock = null;
            System.Func<bool> comingDown = () => (rock = rocks.FirstOrDefault(r => r.Active && r.Position.y < 60)) != null;
            Assert.True(game.RunUntil(comingDown, 1));
            ValvozoGame.Shoot(state, true, 4, rock.Position);
            game.Frame();
            Assert.True(rock.Shot);
            Assert.True(game.RunUntil(() => boss.Health < 100, 2));
            Assert.Equal(96, boss.Health);
            Assert.Equal(80 - 3.2f, state.CurrentLevel.Health, 3);

            // The last rock back wins (lasers do it no harm).
            ValvozoGame.Shoot(state, true, 4, boss.Position);
            game.Frame();
            Assert.Equal(96, boss.Health);
            state.Player.resetHealth(40);
            boss.Health = 4;
            Assert.True(game.RunUntil(comingDown, 4));
            Assert.False(game.App.LevelsComplete[3]);
            ValvozoGame.Shoot(state, true, 4, rock.Position);
            Assert.True(game.RunUntil(() => boss.Dead, 3));
            Assert.True(game.App.LevelsComplete[3]);
        }
    }

    /// <summary>Rocks against lasers, the player, the boss and the floor, thrown, shot or parked.</summary>
    [Fact]
    public void RockContactsCountOnlyForRocksInFlight()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(4);
            GameStateValvozo state = game.Game;
            PlayerValvozo player = state.Player;
            BossVolcano boss = (BossVolcano)state.CurrentLevel.Bosses.Single();
            Rock[] rocks = ValvozoGame.Field<Queue<Rock>>(boss, "rocks").Take(4).ToArray();
            Vector3 air = new Vector3(0, 150, -200);

            // Parked rocks: the player and a laser pass them by.
            rocks[0].Position = player.Position;
            Laser laser = ValvozoGame.Shoot(state, true, 4, rocks[1].Position);
            game.Frame();
            Assert.Equal(40, player.Health);
            Assert.True(laser.Active);

            // Thrown rocks: one hits the player, one lands on the floor, one touches the boss unharmed.
            rocks[0].Fire(player.Position, air);
            rocks[1].Fire(new Vector3(200, 0, 200), air);
            rocks[2].Fire(boss.Position, air);
            game.Frame();
            game.Frame();
            Assert.Equal(32, player.Health);
            Assert.True(rocks[0].IsReset && rocks[1].IsReset && !rocks[2].IsReset);
            Assert.Equal(100, boss.Health);

            // A shot rock hurts the boss, but no longer the player.
            rocks[3].Fire(air, player.Position);
            laser = ValvozoGame.Shoot(state, true, 4, air);
            game.Frame();
            Assert.True(rocks[3].Shot && !laser.Active);
            rocks[3].Position = player.Position;
            game.Frame();
            rocks[3].Position = boss.Position;
            game.Frame();
            game.Frame();
            Assert.Equal(32, player.Health);
            Assert.Equal(96, boss.Health);
            Assert.True(rocks[3].IsReset);
        }
    }

    [Fact]
    public void MoleComesOutOfTheWallAndFiresThenBelowHalfHealthFromTheFloor()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(5);
            GameStateValvozo state = game.Game;
            BossMole mole = (BossMole)state.CurrentLevel.Bosses.Single();

            // The player stands on the scene's floor; the mole comes out of the wall and fires.
            Assert.True(game.RunUntil(() => mole.Position.z < 380, 6));
            Assert.True(game.RunUntil(() => state.Player.Health < 40, 4));
            Assert.Equal(34, state.Player.Health);
            Assert.InRange(state.Player.Position.y, 10, 20);

            mole.Health = 50;
            Assert.True(game.RunUntil(() => mole.Position.y < -20, 8));
            Assert.True(game.RunUntil(() => mole.Position.y > -10, 2));
            Finish(game, mole, 5, 4);
        }
    }

    [Fact]
    public void HiveSendsMoreBeesAsItLosesHealthAndBeesHurt()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(6);
            GameStateValvozo state = game.Game;
            LevelHive level = (LevelHive)state.CurrentLevel;
            BossHive hive = (BossHive)level.Bosses.Single();

            // A laser costs the hive 1; for every 10 it has lost, one more bee flies.
            ValvozoGame.Shoot(state, true, 4, hive.Position);
            Assert.True(game.RunUntil(() => hive.Health == 99, 0.2));
            hive.Health = 70;
            Assert.True(game.RunUntil(() => level.bees.Count(b => !b.Dead) == 3, 2));

            // A bee that reaches the player costs 5 and dies; another takes its place.
            BossBee bee = level.bees[0];
            int health = state.Player.Health;
            bee.Position = state.Player.Position;
            game.Frame();
            Assert.Equal(health - 5, state.Player.Health);
            Assert.True(bee.Dead);
            Assert.True(game.RunUntil(() => !level.bees.Contains(bee) && level.bees.Count(b => !b.Dead) == 3, 2));
            Assert.InRange(state.Player.Position.y, 10, 20);
            Finish(game, hive, 6, 2);
        }
    }

    [Fact]
    public void ThreeEyeShootsThreeLasersAndCanBeBeaten()
    {
        using (ValvozoGame game = new ValvozoGame())
        {
            game.StartLevel(7);
            GameStateValvozo state = game.Game;
            Boss boss = (Boss)state.CurrentLevel.Bosses.Single();
            Assert.True(game.RunUntil(() => state.Player.Health < 40, 5));
            Assert.Equal(0, state.Player.Health % 4);

            ValvozoGame.Shoot(state, true, 4, boss.Position);
            Assert.True(game.RunUntil(() => boss.Health == 96, 0.2));
            Finish(game, boss, 7, 4);
        }
    }
}
