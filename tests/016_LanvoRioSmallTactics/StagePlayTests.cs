/*
 * Xunit tests that drive the game through the shared Game object g, using key presses, mouse
 * events, clicks at screen pixels and a fixed number of frames, then check the static game state.
 * The areas covered are stage play, pausing, clearing and losing a stage, the gallery, the end
 * roll, path search, production queues, bullets and the computer's choice of units. Most tests go
 * title → stage selection → stage through ToSelection and EnterStage, which must run before any
 * stage state is read. PlayerSideContext, MovableUnitManager, ProductionManager and the stage
 * status file are shared between tests, so any test that saves a clear deletes that file in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.GameObject;
using LanvoRio.SmallTactics.GameObject.Bullets;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.GameObject.Production;
using Mogre;
using Xunit;

// Stage play, the gallery and the end roll, driven by keys and mouse on the form; the
// stage runs 0.09 s a frame.
public partial class SmallTacticsTests
{
    /// <summary>
    /// Overlay names passed to g.Visible to tell which screen is showing.
    /// </summary>
    const string PauseScreen = "Application/Overlays/PauseScreen";
    const string Cleared = "Application/Overlays/CleardMessage";
    const string GameOver = "Application/Overlays/GameoverMessage";
    const string ClearedStamp = "Application/Overlays/StageSelectionScene/ClearedStamp";
    const string Gallery = "Application/Overlays/ImageBrowse";
    const string Ending = "Application/Overlays/EndingScene";
    /// <summary>
    /// The file is read relative to the working directory at the clear checks, but WithStatus and
    /// the finally blocks write and delete it under GameDir().
    /// </summary>
    const string StatusFile = "data/StageStatusCollection.xml";

    [Fact]
    public void StagePlayOrdersUpgradesSelectsMovesAndFights()
    {
        Play(g =>
        {
            EnterStage(g, 0);
            // Twelve frames at 0.09 s cover 1.08 s, and by then the quantity has risen by exactly
            // 100.
            Assert.Equal(10000, PlayerSideContext.ResourceQuantity);
            g.Frames(12);
            Assert.Equal(10100, PlayerSideContext.ResourceQuantity);
            Assert.False(g.Element("Application/Elements/ProductAssignment/Button2").IsVisible);

            // Debug mode's Ctrl+R pays for everything; income is held while the costs are counted.
            g.Key(Keys.F12);
            g.Frames(2);
            g.Key(Keys.D | Keys.Control);
            g.Key(Keys.R | Keys.Control);
            g.Key(Keys.R | Keys.Control);
            // With income set to zero, every later change to the quantity comes from the clicks
            // alone, so the sums below are exact.
            PlayerSideContext.ResourceRecoveryAmount = 0;
            for (int i = 0; i < 4; i++)
                g.Click(Upgrade(2).X, Upgrade(2).Y);
            g.Click(Upgrade(1).X, Upgrade(1).Y);
            g.Click(Upgrade(3).X, Upgrade(3).Y);
            Assert.Equal(30100 - 6600 - 500 - 800, PlayerSideContext.ResourceQuantity);

            // Recoverability 2 heals the player fortress by 0.04 a frame.
            AbstractMovableUnit fortress = Units(typeof(Fortress), MovableUnitSide.Player)[0];
            fortress.HitPoint = 4000;
            g.Frames(1);
            // 4000 plus one frame's 0.04 gives 4000.04, compared to three decimal places.
            Assert.Equal(4000.04f, fortress.HitPoint, 3);

            for (int n = 1; n <= 5; n++)
                g.Click(Production(n).X, Production(n).Y);
            // The five production buttons cost 12250 together, so 22200 falls to 9950.
            Assert.Equal(22200 - 12250, PlayerSideContext.ResourceQuantity);

            // Productivity 2 makes the 3.5 s rail gunner in 2.7 s; all roll out at the assignment point.
            Type[] kinds = { typeof(Gunner), typeof(MissileLauncher), typeof(Bomber), typeof(LaserGunner), typeof(RailGunner) };
            Assert.True(g.Until(() => kinds.All(k => Units(k, MovableUnitSide.Player).Count == 1), 30));
            foreach (AbstractMovableUnit unit in kinds.SelectMany(k => Units(k, MovableUnitSide.Player)))
                Assert.InRange((unit.SceneNode.Position - new Vector3(4.5f, 0, 2.5f)).Length, 0, 0.36f);

            // The computer rolls out a gunner after 3 s and sends it to the player fortress; the
            // units shoot it down on its way.
            Assert.True(g.Until(() => Units(typeof(Gunner), MovableUnitSide.Computer).Count > 0, 20));
            AbstractMovableUnit enemy = Units(typeof(Gunner), MovableUnitSide.Computer)[0];
            // It has been on its way for under two seconds.
            Assert.InRange((enemy.SceneNode.Position - new Vector3(7.5f, 0, 4.5f)).Length, 0, 2 * enemy.Speed);
            Assert.True(g.Until(() => enemy.State == MovableUnitState.Terminated, 100));
            Assert.True(enemy.HitPoint <= 0);

            // A click selects the gunner; a click on the ground sends it there along its path, at
            // its speed from the first leg on (the pixel column falls on the line between two chips).
            AbstractMovableUnit gunner = Units(typeof(Gunner), MovableUnitSide.Player)[0];
            // The click is aimed half a unit above the unit's node origin.
            ClickOn(g, gunner.SceneNode.Position + new Vector3(0, 0.5f, 0));
            Assert.True(gunner.Highlighted);
            ClickOn(g, new Vector3(9, 0, 1.5f));
            Assert.False(gunner.Highlighted);
            // The velocity's length already equals Speed to three places, right after the order.
            Assert.Equal(gunner.Speed, gunner.Velocity.Length, 3);
            Assert.True(g.Until(() => (gunner.SceneNode.Position - new Vector3(9, 0, 1.5f)).Length < 0.9f, 60));

            // A box selects all five (never the fortress); a click on the computer fortress sends
            // them to shoot it.
            Drag(g, new Vector3(0, 0, 0), new Vector3(12, 0, 7), MouseButtons.Left);
            Assert.True(kinds.SelectMany(k => Units(k, MovableUnitSide.Player)).All(u => u.Highlighted));
            Assert.False(fortress.Highlighted);
            AbstractMovableUnit target = Units(typeof(Fortress), MovableUnitSide.Computer)[0];
            ClickOn(g, target.SceneNode.Position + new Vector3(0, 0.5f, 0));
            // 5000 is the fortress's full hit points (see the Retry check), so any hit drops it
            // below this.
            Assert.True(g.Until(() => target.HitPoint < 5000, 100));
        });
    }

    [Fact]
    public void PauseByEscOrButtonHoldsThePlayAndQuitGoesToStageSelection()
    {
        Play(g =>
        {
            EnterStage(g, 0);
            g.Key(Keys.Escape);
            g.Frames(2);
            Assert.True(g.Visible(PauseScreen));
            // 40 paused frames cover 3.6 s, past the 3 s at which the computer would roll out a
            // gunner, so the zero gunner count and the unchanged 10000 both show the pause held.
            g.Frames(40);
            Assert.Equal(10000, PlayerSideContext.ResourceQuantity);
            Assert.Empty(Units(typeof(Gunner), MovableUnitSide.Computer));

            g.Key(Keys.Escape);
            g.Frames(2);
            Assert.False(g.Visible(PauseScreen));
            // Once unpaused, the same 12 frames give the same +100 as in the first test.
            g.Frames(12);
            Assert.Equal(10100, PlayerSideContext.ResourceQuantity);

            // The on-screen pause button; (520, 416) then resumes.
            g.Click(950, 26);
            Assert.True(g.Visible(PauseScreen));
            g.Click(520, 416);
            Assert.False(g.Visible(PauseScreen));

            g.Key(Keys.Escape);
            g.Frames(2);
            // Q works only while the pause screen is up, which is why Esc comes first.
            g.Key(Keys.Q);
            Assert.True(g.Until(() => g.Visible(Selection)));
            Assert.False(g.Visible(Stage));
        });
    }

    [Fact]
    public void DestroyingTheEnemyFortressClearsSavesAndOpensTheGallery()
    {
        try
        {
            Play(g =>
            {
                EnterStage(g, 0);
                AbstractMovableUnit fortress = Units(typeof(Fortress), MovableUnitSide.Computer)[0];
                // Damage equal to the current hit points brings the computer fortress to exactly
                // zero.
                fortress.Damage(fortress.HitPoint);
                g.Frames(1);
                // One frame is enough for the clear to be written to the status file.
                Assert.Contains("<StageStatus id=\"Stage1\" cleared=\"true\" />", File.ReadAllText(StatusFile));
                Assert.True(g.Until(() => g.Visible(Cleared), 20));

                // A click skips the message; the stage now shows its stamp and opens its gallery.
                g.Click(300, 300);
                Assert.True(g.Until(() => g.Visible(Selection)));
                g.Frames(40);
                Assert.True(g.Visible(ClearedStamp));
                g.Key(Keys.B);
                Assert.True(g.Until(() => g.Visible(Gallery)));
            });
        }
        finally
        {
            // Removing the saved clear keeps it from leaking into other tests.
            File.Delete(Path.Combine(GameDir(), StatusFile));
        }
    }

    [Fact]
    public void BothFortressesFallingInOneFrameFailsButKeepsTheClearAndRetryRestarts()
    {
        try
        {
            Play(g =>
            {
                EnterStage(g, 0);
                foreach (AbstractMovableUnit fortress in Units(typeof(Fortress), MovableUnitSide.Player).Concat(Units(typeof(Fortress), MovableUnitSide.Computer)))
                    fortress.Damage(fortress.HitPoint);
                g.Frames(1);
                Assert.True(g.Until(() => g.Visible(GameOver), 20));
                Assert.False(g.Visible(Cleared));
                // The game-over screen shows, yet the clear is still saved.
                Assert.Contains("<StageStatus id=\"Stage1\" cleared=\"true\" />", File.ReadAllText(StatusFile));

                // Retry enters the stage afresh; lost again, Stage selection leaves it.
                g.Click(520, 416);
                Assert.True(g.Until(() => !g.Visible(GameOver) && Units(typeof(Fortress), MovableUnitSide.Player).Count == 1));
                AbstractMovableUnit player = Units(typeof(Fortress), MovableUnitSide.Player)[0];
                // Full hit points of 5000 show that Retry rebuilt the stage rather than resuming
                // it.
                Assert.Equal(5000, player.HitPoint);
                player.Damage(player.HitPoint);
                Assert.True(g.Until(() => g.Visible(GameOver), 20));
                // The game-over button 60 pixels below Retry, which goes to stage selection.
                g.Click(520, 476);
                Assert.True(g.Until(() => g.Visible(Selection)));
                g.Frames(40);
                // The clear saved before the defeat still stamps the stage.
                Assert.True(g.Visible(ClearedStamp));
            });
        }
        finally
        {
            File.Delete(Path.Combine(GameDir(), StatusFile));
        }
    }

    [Fact]
    public void GalleryOfAClearedStageDragsLayersThroughPhasesZoomsPansAndResets()
    {
        // Only stage 1 is marked cleared, so stage 2 has no stamp and no gallery.
        WithStatus(true, false, () => Play(g =>
        {
            ToSelection(g);
            Assert.True(g.Visible(ClearedStamp));
            g.Key(Keys.Right);
            g.Frames(8);
            Assert.False(g.Visible(ClearedStamp));
            g.Key(Keys.B);
            g.Frames(20);
            // B on the uncleared stage 2 leaves the gallery shut even after 20 frames.
            Assert.False(g.Visible(Gallery));
            g.Key(Keys.Left);
            g.Frames(8);
            g.Key(Keys.B);
            Assert.True(g.Until(() => g.Visible(Gallery)));
            // Smaller frames for the gallery's springs and zoom animations below.
            g.Delta = 0.02f;
            g.Frames(40);

            // Layer 1 drags layer 2 (its group) along; a drag stops at each phase, and a layer let
            // go before its last phase springs back.
            Node base0 = Layer(g, 0).Parent, layer1 = Layer(g, 1), layer2 = Layer(g, 2);
            Vector3 home1 = layer1.Position, home2 = layer2.Position;
            g.Mouse("Down", 512, 400);
            g.Mouse("Move", 515, 400);
            // The base is scaled by 0.35, so a 3-pixel drag moves the layer 3 / 0.35 ≈ 8.571 in
            // its own units.
            Assert.Equal(3 / 0.35f, layer1.Position.x - home1.x, 3);
            g.Mouse("Move", 518, 400);
            // Six pixels would give ≈ 17.14, but the movement stops at the first phase, 10.
            Assert.Equal(10, layer1.Position.x - home1.x, 3);
            Assert.Equal(10, layer2.Position.x - home2.x, 3);
            g.Mouse("Up", 518, 400);
            g.Frames(30);
            // After release, 30 frames let layer 1 spring all the way home.
            Assert.Equal(home1, layer1.Position);

            g.Mouse("Down", 512, 400);
            // Seven moves of 10 pixels, from 522 to 582.
            for (int x = 522; x <= 582; x += 10)
                g.Mouse("Move", x, 400);
            g.Mouse("Up", 582, 400);
            g.Frames(30);
            // 40 + 3 × 10 / 0.35 ≈ 125.71: 40 plus the full scaled length of three of the seven
            // moves. The layer stays there after release.
            Assert.Equal(40 + 3 * 10 / 0.35f, layer1.Position.x - home1.x, 2);

            // PageUp/PageDown and the wheel zoom by 1.25 about the cursor; right-drag pans.
            g.Key(Keys.PageUp);
            g.Frames(2);
            // 0.35 × 1.25 = 0.4375, shown on the caption rounded to 0.44.
            Assert.Equal(0.4375f, base0.GetScale().x, 4);
            Assert.Equal("拡大率:0.44", g.Element("Application/Elements/ImageBrowse/ImageScaleText").Caption);
            g.Key(Keys.PageDown);
            g.Frames(2);
            Assert.Equal(0.35f, base0.GetScale().x, 4);
            Assert.Equal("拡大率:0.35", g.Element("Application/Elements/ImageBrowse/ImageScaleText").Caption);
            // One wheel notch of 120 zooms in by the same single 1.25 step.
            g.Mouse("Wheel", 512, 384, MouseButtons.None, 120);
            Assert.Equal("拡大率:0.44", g.Element("Application/Elements/ImageBrowse/ImageScaleText").Caption);
            Vector3 before = base0.Position;
            g.Mouse("Down", 100, 100, MouseButtons.Right);
            g.Mouse("Move", 150, 120, MouseButtons.Right);
            g.Mouse("Up", 150, 120, MouseButtons.Right);
            // A right-drag of 50 pixels right and 20 down moves the base by (50, −20, 0): screen y
            // grows downward while the node's y grows upward.
            Assert.Equal(before + new Vector3(50, -20, 0), base0.Position);

            g.Key(Keys.Home);
            g.Frames(2);
            // Home restores position, scale and each layer's home position all at once.
            Assert.Equal(new Vector3(512, 384, 100), base0.Position);
            Assert.Equal(0.35f, base0.GetScale().x, 4);
            Assert.Equal(home1, layer1.Position);

            g.Key(Keys.Escape);
            Assert.True(g.Until(() => g.Visible(Selection)));
            Assert.False(g.Visible(Gallery));
        }));
    }

    [Fact]
    public void EndRollOfAllClearedStagesScrollsPausesAndReturnsToTheTitle()
    {
        // Both stages are cleared, which is needed for the end roll to open with E.
        WithStatus(true, true, () => Play(g =>
        {
            g.Frames(8);
            g.Key(Keys.Space);
            g.Frames(25);
            Assert.True(g.Element(Credit).IsVisible);
            g.Key(Keys.E);
            Assert.True(g.Until(() => g.Visible(Ending)));
            g.Frames(10);

            // P holds the roll and lets it go again.
            Node image = g.Form.SceneManager.GetMovableObjectIterator("ManualObject").Single(m => m.Name.StartsWith("EndRollScene.EndRollImage")).ParentNode;
            g.Key(Keys.P);
            g.Frames(2);
            float held = image.Position.y;
            g.Frames(5);
            Assert.Equal(held, image.Position.y);
            g.Key(Keys.P);
            g.Frames(3);
            Assert.True(image.Position.y > held);

            // The marker holds it for its 2 s; at its end the roll goes back to the title.
            int still = 0, longest = 0;
            float last = image.Position.y;
            // The loop stops when the ending overlay hides or when Frames(1) reports false.
            while (g.Visible(Ending) && g.Frames(1))
            {
                still = image.Position.y == last ? still + 1 : 0;
                longest = System.Math.Max(longest, still);
                last = image.Position.y;
            }
            // The hold must last between 19 and 22 unchanged frames.
            Assert.InRange(longest, 19, 22);
            Assert.True(g.Until(() => g.Visible(Title)));

            // Esc ends it early.
            g.Frames(10);
            g.Key(Keys.E);
            Assert.True(g.Until(() => g.Visible(Ending)));
            g.Frames(10);
            g.Key(Keys.Escape);
            Assert.True(g.Until(() => g.Visible(Title), 25));
        }));
    }

    [Fact]
    public void SearchPathGoesRoundTheWallWithoutCuttingCorners()
    {
        Play(g =>
        {
            g.Frames(2);
            Map map = new Map();
            // Stage 2's map, loaded directly and without any scene from play.
            map.Load(File.OpenRead("data/stages/Stage2.map"), File.OpenRead("data/stages/MapChipDefs.xml"));
            Dictionary<string, MapChip> chips = Enum.GetValues(typeof(MapChipType)).Cast<MapChipType>()
                .SelectMany(t => map.SelectMapChip(t)).ToDictionary(c => (int)c.Position.x + "," + (int)c.Position.z);
            MapChip start = map.SelectMapChip(MapChipType.PlayerSideAssignmentPoint)[0];
            MapChip goal = map.SelectMapChip(MapChipType.ComputerSideFortress)[0];

            List<MapChip> path = map.SearchPath(start, goal);
            Assert.Same(goal, path.Last());
            MapChip from = start;
            foreach (MapChip step in path)
            {
                int dx = (int)(step.Position.x - from.Position.x), dz = (int)(step.Position.z - from.Position.z);
                // Each step moves to one of the eight neighbouring cells (Chebyshev distance 1).
                Assert.Equal(1, System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dz)));
                Assert.True(Map.IsValidForPath(step));
                // Both side cells of the step must also be passable, so a diagonal step cannot cut
                // a wall corner. For a straight step, one of these two is the current cell itself.
                Assert.True(Map.IsValidForPath(chips[(int)from.Position.x + dx + "," + (int)from.Position.z]));
                Assert.True(Map.IsValidForPath(chips[(int)from.Position.x + "," + ((int)from.Position.z + dz)]));
                from = step;
            }
            Assert.InRange(path.Count, 7, 9);

            // A search from a chip to itself returns null, not an empty list; so does a search to
            // the unreachable cell 7,3.
            Assert.Null(map.SearchPath(start, start));
            Assert.Null(map.SearchPath(start, chips["7,3"]));
            map.Terminate();
            // An empty map stream makes Load throw the game's own exception.
            Assert.Throws<SmallTacticsExeption>(() => new Map().Load(new MemoryStream(), File.OpenRead("data/stages/MapChipDefs.xml")));
        });
    }

    [Fact]
    public void ProductionQueuesTenPaidOrdersAndUpgradesChargeEachGradeUpToFive()
    {
        Play(g =>
        {
            // A queue is paid at order time, takes at most 10 and carries a frame's overtime on.
            g.Frames(2);
            // Starts with an empty list of technology and button pairs, so this part runs without
            // the stage's upgrade buttons.
            PlayerSideContext.Initialize(new List<LanvoRio.SmallTactics.GameObject.Upgrade.TechnologyAndButtonPair>());
            PlayerSideContext.ResourceQuantity = 2500;
            Production production = new Production { TargetType = typeof(Gunner), LeadTime = 1, RequiredResources = 1000 };
            int rollouts = 0;
            production.Rollout += p => rollouts++;
            ProductionManager.AddProduction(production);
            for (int i = 0; i < 3; i++)
                production.Order();
            // At 1000 each, 2500 pays for two orders; the third is refused and 500 is left.
            Assert.Equal(2, production.OrderCount);
            Assert.Equal(500, PlayerSideContext.ResourceQuantity);
            ProductionManager.Update(0.6f);
            Assert.Equal(0, rollouts);
            ProductionManager.Update(0.6f);
            Assert.Equal(1, rollouts);
            // 1.2 s against a 1 s lead time rolls one unit out, and the 0.2 s overtime leaves 0.8
            // on the next.
            Assert.Equal(0.8f, production.TimeLeft, 4);
            ProductionManager.SetProductionSpeed(2);
            ProductionManager.Update(0.4f);
            // At speed 2, 0.4 s counts as 0.8, which exactly uses up the 0.8 left.
            Assert.Equal(2, rollouts);
            ProductionManager.Update(5);
            // With the queue empty, even 5 s rolls nothing out.
            Assert.Equal(2, rollouts);
            PlayerSideContext.ResourceQuantity = 100000;
            for (int i = 0; i < 12; i++)
                production.Order();
            Assert.Equal(10, production.OrderCount);
            // Twelve orders stop at the cap of 10: 10 × 1000 taken from 100000.
            Assert.Equal(90000, PlayerSideContext.ResourceQuantity);
            // A frame longer than a whole lead time rolls one unit out and leaves the next due.
            ProductionManager.Update(5);
            ProductionManager.Update(0.1f);
            // 0.1 s at speed 2 covers only 0.2 of a 1 s lead time, so the fourth rollout shows
            // that Update(5) left the next unit already due.
            Assert.Equal(4, rollouts);
            ProductionManager.Terminate();

            // Productivity costs 500, 600, 700, 800 up to grade 5; a grade that can't be paid stays.
            EnterStage(g, 0);
            PlayerSideContext.ResourceRecoveryAmount = 0;
            string grade = "Application/Elements/Upgrade/Grade1";
            Assert.Equal("■", g.Element(grade).Caption);
            // The fifth click, at grade 5, charges nothing and adds no grade.
            foreach (int cost in new[] { 500, 600, 700, 800, 0 })
            {
                float before = PlayerSideContext.ResourceQuantity;
                g.Click(Upgrade(1).X, Upgrade(1).Y);
                Assert.Equal(before - cost, PlayerSideContext.ResourceQuantity);
            }
            // One ■ per grade, from 1 up to 5.
            Assert.Equal("■■■■■", g.Element(grade).Caption);
            PlayerSideContext.ResourceQuantity = 999;
            g.Click(Upgrade(2).X, Upgrade(2).Y);
            Assert.Equal("■", g.Element("Application/Elements/Upgrade/Grade2").Caption);
            // With only 999, the grade and the quantity both stay unchanged.
            Assert.Equal(999, PlayerSideContext.ResourceQuantity);
        });
    }

    [Fact]
    public void BulletsDamageTheirTargetWhichIsDestroyedAtZeroPayingSixtyPercent()
    {
        Play(g =>
        {
            EnterStage(g, 0);
            // Bullets are flown here by hand, between frames, so nothing else moves.
            AbstractMovableUnit owner = MovableUnitManager.CreateMovableUnit(typeof(Gunner), MovableUnitSide.Player);
            AbstractMovableUnit target = MovableUnitManager.CreateMovableUnit(typeof(RailGunner), MovableUnitSide.Computer);
            owner.SceneNode.Position = new Vector3(5.5f, 0, 1.5f);
            // The target stands 0.8 to the owner's right on the same row.
            target.SceneNode.Position = new Vector3(6.3f, 0, 1.5f);
            var powers = new Dictionary<Type, float> {
                { typeof(LinearBullet), 10 }, { typeof(HomingMissile), 20 }, { typeof(Bomb), 10 },
                { typeof(LaserBeam), 40 }, { typeof(Bomb).Assembly.GetType("LanvoRio.SmallTactics.GameObject.Bullets.FastLinearBullet"), 60 } };
            foreach (KeyValuePair<Type, float> power in powers)
            {
                float before = target.HitPoint;
                AbstractBullet bullet = BulletManager.CreateBullet(power.Key, owner, target);
                // Up to 100 steps of 0.02 s, so at most 2 s of flight for each bullet.
                for (int i = 0; i < 100 && bullet.State == BulletState.Active; i++)
                    BulletManager.Update(0.02f);
                BulletManager.DestroyTerminatedBullets();
                Assert.Equal(power.Value, before - target.HitPoint);
            }

            float resources = PlayerSideContext.ResourceQuantity;
            // One hit point left keeps the unit alive and still listed.
            target.Damage(target.HitPoint - 1);
            Assert.Contains(target, MovableUnitManager.MovableUnitList);
            target.Damage(1);
            Assert.Equal(MovableUnitState.Terminated, target.State);
            Assert.DoesNotContain(target, MovableUnitManager.MovableUnitList);
            Assert.Null(target.SceneNode);
            Assert.Contains(g.Form.SceneManager.GetMovableObjectIterator("Entity"), m => m.Name.EndsWith("_Explosion"));
            // 5000 × 0.6 = 3000 is paid to the player when the target is destroyed.
            Assert.Equal(resources + 5000 * 0.6f, PlayerSideContext.ResourceQuantity);
        });
    }

    [Fact]
    public void ComputerPicksItsUnitsByTheLevelItsFortressHitPointsReach()
    {
        Play(g =>
        {
            EnterStage(g, 0);
            // Levels from 100 %, 50 % and 20 % left, each making one kind; timing is driven here.
            ComputerSideContext.SetupProductionSettings(Xml(
                "<ComputerSideProductionSettings>" +
                "<ProductProportion hpLeft_Percent='100' meanProductionInterval='1' gunner_Percent='100' duration='60'/>" +
                "<ProductProportion hpLeft_Percent='50' meanProductionInterval='1' missileLauncher_Percent='100' duration='60'/>" +
                "<ProductProportion hpLeft_Percent='20' meanProductionInterval='1' railGunner_Percent='100' duration='60'/>" +
                "</ComputerSideProductionSettings>"));
            AbstractMovableUnit fortress = Units(typeof(Fortress), MovableUnitSide.Computer)[0];
            Assert.Equal(typeof(Gunner), NextComputerUnit());
            // 2500 is 50 % of 5000; 1000 below is 20 %, and 5000 returns to the 100 % level.
            fortress.HitPoint = 2500;
            Assert.Equal(typeof(MissileLauncher), NextComputerUnit());
            fortress.HitPoint = 1000;
            Assert.Equal(typeof(RailGunner), NextComputerUnit());
            fortress.HitPoint = 5000;
            Assert.Equal(typeof(Gunner), NextComputerUnit());

            // A level with no unit percentages is rejected.
            Assert.Throws<SmallTacticsExeption>(() => ComputerSideContext.SetupProductionSettings(Xml(
                "<ComputerSideProductionSettings><ProductProportion hpLeft_Percent='100' meanProductionInterval='1' duration='60'/></ComputerSideProductionSettings>")));
        });
    }

    /// <summary>
    /// Runs computer updates in 0.5 s steps, at most 50 of them (25 s), until the unit list grows.
    /// It then returns the type of the first new unit and checks that it belongs to the computer
    /// side. If nothing is made in that time, First throws.
    /// </summary>
    static Type NextComputerUnit()
    {
        List<AbstractMovableUnit> before = MovableUnitManager.MovableUnitList.ToList();
        for (int i = 0; i < 50 && MovableUnitManager.MovableUnitList.Count() == before.Count; i++)
            ComputerSideContext.Update(0.5f);
        AbstractMovableUnit made = MovableUnitManager.MovableUnitList.Except(before).First();
        Assert.Equal(MovableUnitSide.Computer, made.Side);
        return made.GetType();
    }

    static Stream Xml(string text)
    {
        // Wraps the text as a UTF-8 stream for setup methods that take a Stream.
        return new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    static void ToSelection(Game g)
    {
        // The frame counts give the title and the selection screen time to finish their
        // transitions before and after each key.
        g.Frames(8);
        g.Key(Keys.Space);
        g.Frames(25);
        g.Key(Keys.Return);
        Assert.True(g.Until(() => g.Visible(Selection)));
        g.Frames(40);
    }

    /// <summary>Enters the stage (counted from 0) from the stage selection; the stage then runs 0.09 s a frame.</summary>
    static void EnterStage(Game g, int stage)
    {
        // Each Right press, with 8 frames to settle, moves the choice one stage on. Delta is set
        // only after the stage shows, so the screens before it run at the earlier frame length.
        ToSelection(g);
        for (int i = 0; i < stage; i++)
        {
            g.Key(Keys.Right);
            g.Frames(8);
        }
        g.Key(Keys.Return);
        Assert.True(g.Until(() => g.Visible(Stage)));
        g.Delta = 0.09f;
    }

    static List<AbstractMovableUnit> Units(Type type, MovableUnitSide side)
    {
        return MovableUnitManager.SelectMovableUnit(type, side);
    }

    /// <summary>
    /// Screen point of production button n (from 1): 80 pixels apart, so n = 5 is at (366, 716).
    /// </summary>
    static System.Drawing.Point Production(int n) { return new System.Drawing.Point(46 + 80 * (n - 1), 716); }

    /// <summary>
    /// Upgrade button n (from 1) in the same row; n = 3 is at (816, 716).
    /// </summary>
    static System.Drawing.Point Upgrade(int n) { return new System.Drawing.Point(656 + 80 * (n - 1), 716); }

    static void ClickOn(Game g, Vector3 world)
    {
        // Projects the world point to the pixel it is drawn at, then clicks there.
        System.Drawing.Point p = g.Pixel(world);
        g.Click(p.X, p.Y);
    }

    static void Drag(Game g, Vector3 from, Vector3 to, MouseButtons button)
    {
        // The drag first hovers at the start point, passes through the midpoint, releases at the
        // end, then runs one frame so the selection takes effect.
        System.Drawing.Point a = g.Pixel(from), b = g.Pixel(to);
        g.Mouse("Move", a.X, a.Y, MouseButtons.None);
        g.Mouse("Down", a.X, a.Y, button);
        g.Mouse("Move", (a.X + b.X) / 2, (a.Y + b.Y) / 2, button);
        g.Mouse("Move", b.X, b.Y, button);
        g.Mouse("Up", b.X, b.Y, button);
        g.Frames(1);
    }

    /// <summary>The scene node of a gallery layer of stage 1.</summary>
    static Node Layer(Game g, int n)
    {
        // Single throws unless exactly one manual object carries the layer's material name.
        return g.Form.SceneManager.GetMovableObjectIterator("ManualObject").Single(m => m.Name == "Application/Materials/Stage1/Image" + n).ParentNode;
    }

    /// <summary>Runs with a stage status file saying which of the two stages are cleared.</summary>
    static void WithStatus(bool stage1, bool stage2, Action run)
    {
        // Each stage's cleared flag is written as 'true' or 'false', and the file is deleted after
        // run even if run throws.
        string file = Path.Combine(GameDir(), StatusFile);
        File.WriteAllText(file, string.Format(
            "<StageStatusCollection><StageStatus id='Stage1' cleared='{0}'/><StageStatus id='Stage2' cleared='{1}'/></StageStatusCollection>",
            stage1 ? "true" : "false", stage2 ? "true" : "false"));
        try { run(); }
        finally { File.Delete(file); }
    }
}
