using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CocosSharp;
using Xunit;

namespace CaveExplorer.Tests
{
    // The jobs of shared/JOBS.md, played through standard input; they share the console, so they
    // run one at a time. The visible bounds are 1366 x 1024, MaxY 874.
    public class GameTests
    {
        /// <summary>
        /// Drives the ship from its start at the centre of the 1366 x 1024 view (683, 512) straight
        /// up to y 949, above MaxY 874, where several tests park it.
        /// </summary>
        static readonly string[] Park = Play.Steer(683, 512, 683, 949).ToArray();

        /// <summary>
        /// Flush writes UserDefault.xml, so the seeded value is on disk as well as in the shared
        /// instance before the game starts.
        /// </summary>
        static void HighScore(int value)
        {
            CCUserDefault.SharedUserDefault.SetIntegerForKey("highscore", value);
            CCUserDefault.SharedUserDefault.Flush();
        }

        // The life icons shown, by tag.
        static IEnumerable<Node> Lives(List<Node> screen) => screen.Where(node => node.Type == "CCSprite" && node.Tag > 0);

        /// <summary>
        /// Reads the XML file directly rather than going through CCUserDefault, so Job9 and the
        /// high-score test check what was actually written; a missing highscore element makes Value
        /// throw on null.
        /// </summary>
        static string StoredHighScore() =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "UserDefault.xml")).Element("highscore").Value;

        // Wall rows by height: the blocks of the left wall (x = 32 + 64 i) and of the right one (x = 1334 - 64 i).
        static List<(int Y, int Left, int Right)> Rows(List<Node> screen) => screen.Where(node => node.Type == "Block")
            .GroupBy(node => node.Y).OrderByDescending(row => row.Key)
            .Select(row => (row.Key, row.Count(node => node.X % 64 == 32), row.Count(node => node.X % 64 == 54))).ToList();

        /// <summary>
        /// The high score is seeded as 42 so its label can be matched exactly. One show is enough
        /// because everything asserted here exists at launch.
        /// </summary>
        [Fact]
        public void Job1_StartShowsLabelsShipLivesAndPanel()
        {
            HighScore(42);
            var play = Play.Run(p => new[] { "show" });

            Assert.True(play.Shows("Get to the bottom") && play.Shows("High score = 42"));
            Assert.True(play.Shows("Shoot them all, hit gold. Avoid wall or bomb!"));
            Assert.Equal((683, 512), (play.Ship.X, play.Ship.Y));
            // Life icons carry tags 1 to 3 and sit 64 apart at x 32, 96 and 160, all at y 966.
            Assert.Equal(new[] { (1, 32, 966), (2, 96, 966), (3, 160, 966) },
                Lives(play.Screen).Select(node => (node.Tag, node.X, node.Y)));
            Assert.Contains(play.Screen, node => node.Type == "CCDrawNode");
            // A window 1366 pixels wide is expected to select the "hd" art with two texels per
            // content unit; LowResolutionArtForANarrowWindow checks the opposite case.
            Assert.Equal(new[] { "hd" }, play.Application.ContentSearchPaths);
            Assert.Equal(2, CCSprite.DefaultTexelToContentSizeRatio);
        }

        /// <summary>
        /// Waiting 5.2 s is Math.Round(5.2 * 60) = 312 frames of 1/60 s each.
        /// </summary>
        [Fact]
        public void Job2_RowsComeUpWithASteppingHoleAndScore()
        {
            var play = Play.Run(p => new[] { "wait 5.2", "show" });

            var rows = Rows(play.Screen);
            Assert.Equal(6, rows.Count);
            // Each row has 21 columns, and the hole takes 8 of them, leaving 13 blocks. Rows
            // counts left-wall blocks by X % 64 == 32 and right-wall blocks by X % 64 == 54, since
            // 1334 % 64 = 54.
            Assert.All(rows, row => Assert.Equal(21 - 8, row.Left + row.Right));
            Assert.All(rows.Zip(rows.Skip(1)), pair =>
            {
                // Rows are about 64 apart; show rounds positions, so a difference of one either
                // way is allowed.
                Assert.InRange(pair.First.Y - pair.Second.Y, 63, 65);
                // The hole moves by exactly one column from each row to the next.
                Assert.Equal(1, Math.Abs(pair.First.Left - pair.Second.Left));
            });
            Assert.False(play.Shows("Shoot them all, hit gold. Avoid wall or bomb!"));
            Assert.True(play.Shows("score = 160"));
        }

        /// <summary>
        /// Each touch is 100 to 200 units from the ship, and 0.11 s (7 frames) is allowed for the
        /// ship to arrive.
        /// </summary>
        [Fact]
        public void Job3_TouchesNearTheShipMoveIt()
        {
            var seen = new List<(int, int)>();
            IEnumerable<string> Script(Play p)
            {
                yield return "touch moved 683 412";
                yield return "wait 0.11";
                yield return "show";
                // Code after a yield runs only when the next command is requested, so the position
                // is read after the preceding show.
                seen.Add((p.Ship.X, p.Ship.Y));
                yield return "touch ended 700 312";
                yield return "wait 0.11";
                yield return "show";
                seen.Add((p.Ship.X, p.Ship.Y));
                foreach (var command in Play.Steer(700, 312, 700, 12))
                    yield return command;
                yield return "show";
                seen.Add((p.Ship.X, p.Ship.Y));
            }
            Play.Run(Script);

            // The last steer asks for y 12, but the ship is expected to stop at y 32.
            Assert.Equal(new[] { (683, 412), (700, 312), (700, 32) }, seen);
        }

        [Fact]
        public void Job4_CrashCostsALifeAndTheThirdEndsTheGame()
        {
            // With the stored high score at 0, any final score counts as new, so "New High
            // Score!!" must appear.
            HighScore(0);
            List<Node> afterFirst = null, over = null;
            IEnumerable<string> Script(Play p)
            {
                foreach (var command in p.Crash())
                    yield return command;
                afterFirst = p.Screen;
                foreach (var command in p.Crash().Concat(p.Crash()))
                    yield return command;
                over = p.Screen;
                yield return "wait 2";
                yield return "show";
            }
            var play = Play.Run(Script);

            // After the first crash the ship is back at (683, 949), and the icon tagged 3 is gone.
            Assert.Contains(afterFirst, node => node.Type == "Ship" && node.X == 683 && node.Y == 949);
            Assert.Equal(new[] { 1, 2 }, Lives(afterFirst).Select(node => node.Tag));
            Assert.Contains(over, node => node.Text != null && node.Text.StartsWith("Game over!! score: "));
            Assert.Contains(over, node => node.Text == "New High Score!!");
            Assert.True(play.Shows("---START AGAIN---"));
            // Two seconds after game over, no blocks, bombs or gold remain on screen.
            Assert.DoesNotContain(play.Screen, node => node.Type == "Block" || node.Type == "Bomb" || node.Type == "Gold");
        }

        [Fact]
        public void Job5_ShipCollectsGold()
        {
            Node gold = null;
            IEnumerable<string> Script(Play p)
            {
                // Over the gold's column, with nothing above it, at a height that walls no longer reach.
                foreach (var command in Park.Concat(p.Until(screen => (gold = screen.FirstOrDefault(node => node.Type == "Gold" && node.Y < 600
                    && !screen.Any(other => (other.Type == "Bomb" || other.Type == "Gold") && other.Y > node.Y && Math.Abs(other.X - node.X) <= 64))) != null)))
                    yield return command;
                // The ship moves across at y 949 to the gold's column, then down to 920, and waits
                // there for the "+100" label.
                foreach (var command in Play.Steer(683, 949, gold.X, 949).Concat(Play.Steer(gold.X, 949, gold.X, 920))
                    .Concat(p.Until(screen => screen.Any(node => node.Text == "+100"))))
                    yield return command;
            }
            var play = Play.Run(Script);

            Assert.True(play.Shows("score: 200"));
            // No gold remains in that column near the top, where the ship collected it.
            Assert.DoesNotContain(play.Screen, node => node.Type == "Gold" && node.X == gold.X && node.Y > 840);
        }

        [Fact]
        public void Job6_ShotHitsItsTargetAndTheWallOnItsWay()
        {
            var shots = new List<(Node Target, List<Node> Screen)>();
            IEnumerable<string> Script(Play p)
            {
                // Left of the cave, where nothing reaches the ship; each target is shot when it is level with it.
                foreach (var command in Play.Steer(683, 512, -40, 512))
                    yield return command;
                for (int shot = 0; shot < 2; shot++)
                {
                    Node target = null;
                    foreach (var command in p.Until(screen => (target = p.Target(node => node.Y > 380 && node.Y < 500)) != null))
                        yield return command;
                    // Waits until the target rises to the ship's y of 512 at 75 units per second;
                    // for a target at y 437, this is (512 - 437) / 75 = 1 s.
                    yield return FormattableString.Invariant($"wait {(512f - target.Y) / 75}");
                    yield return $"touch began {target.X} 512";
                    yield return "wait 0.55";
                    yield return "show";
                    shots.Add((target, p.Screen));
                    yield return "wait 2";
                }
            }
            Play.Run(Script);

            Assert.All(shots, shot =>
            {
                // Exactly one "+ 50" for the target, plus "+10" for a wall block the shot passed
                // through on its way.
                Assert.Single(shot.Screen, node => node.Text == "+ 50");
                Assert.Contains(shot.Screen, node => node.Text == "+10");
                Assert.Contains(shot.Screen, node => node.Type == "CCParticleExplosion");
                Assert.DoesNotContain(shot.Screen, node => node.Type == shot.Target.Type && node.X == shot.Target.X && Math.Abs(node.Y - 550) < 64);
            });
        }

        // The ship waits at the top, where nothing hurts it, for the floor after 500 rows.
        static IEnumerable<string> GoldBottom(Play p) =>
            Park.Append("wait 438").Concat(p.Until(screen => screen.Any(node => node.Text == "You have reached gold bottom!")));

        /// <summary>
        /// The ship waits parked at the top for the floor, which is reached after 500 rows.
        /// </summary>
        [Fact]
        public void Job7_GoldBottomPaysForEachTileTouched()
        {
            HighScore(0);
            var play = Play.Run(GoldBottom);

            // Two "+1000" labels, one for each floor tile the ship touched; with the high score
            // seeded at 0, the final 2100 also becomes the new high score.
            Assert.Equal(2, play.Screen.Count(node => node.Text == "+1000"));
            Assert.True(play.Shows("score: 2100") && play.Shows("High score = 2100"));
            Assert.True(play.Shows("---START AGAIN---"));
        }

        /// <summary>
        /// The tap at (683, 642) comes after the gold-bottom screen has appeared.
        /// </summary>
        [Fact]
        public void Job8_StartAgainClearsTheFloorAndResumes()
        {
            var restarted = new List<Node>();
            IEnumerable<string> Script(Play p)
            {
                foreach (var command in GoldBottom(p).Concat(new[] { "touch ended 683 642", "wait 0.1", "show" }))
                    yield return command;
                restarted = p.Screen;
                yield return "wait 0.85";
                yield return "show";
            }
            var play = Play.Run(Script);

            // After 0.1 s the floor and the restart label are gone, and all three life icons are
            // back.
            Assert.DoesNotContain(restarted, node => node.Type == "EndGold" || node.Text == "---START AGAIN---");
            Assert.Equal(new[] { 1, 2, 3 }, Lives(restarted).Select(node => node.Tag));
            Assert.Equal((683, 512), (play.Ship.X, play.Ship.Y));
            // After a further 0.85 s the ship is back at the centre, rows are scoring again, and
            // new rows are coming up from below y 0.
            Assert.True(play.Shows("score = 110"));
            Assert.Contains(play.Screen, node => node.Type == "Block" && node.Y < 0);
        }

        [Fact]
        public void Job9_HighScoreIsStoredAndShownAtTheNextStart()
        {
            HighScore(0);
            // The score is read from the game-over text and must match the value stored on disk
            // and the one shown by the next run.
            var over = Play.Run(p => p.GameOver()).Screen.Single(node => node.Text != null && node.Text.StartsWith("Game over!! score: "));
            var score = over.Text.Substring("Game over!! score: ".Length);

            Assert.Equal(score, StoredHighScore());
            Assert.True(Play.Run(p => new[] { "show" }).Shows("High score = " + score));
        }

        [Fact]
        public void Job10_BackgroundPausesTheGame()
        {
            var shown = new List<List<Node>>();
            IEnumerable<string> Script(Play p)
            {
                foreach (var command in new[] { "wait 2", "show", "background", "wait 2", "touch moved 683 600", "show", "foreground", "wait 1", "show" })
                {
                    yield return command;
                    if (command == "show")
                        shown.Add(p.Screen);
                }
            }
            Play.Run(Script);

            // Two seconds in the background leave the screen unchanged, and the touch sent
            // meanwhile moves nothing.
            Assert.Equal(shown[0], shown[1]);
            // One second after foreground, the top row has risen 74 to 76 units, which is the
            // scrolling speed the shot test relies on.
            Assert.InRange(Rows(shown[2])[0].Y - Rows(shown[0])[0].Y, 74, 76);
        }

        [Fact]
        public void HoleTurnsAtTheEdgesAndNarrowsToFiveColumns()
        {
            // 200 s is 12000 frames, enough for the hole to narrow fully and turn several times.
            var play = Play.Run(p => Park.Concat(new[] { "wait 200", "show" }));

            var rows = Rows(play.Screen);
            Assert.InRange(rows.Count, 16, 17);
            // The top row sits between 960 and 1023.
            Assert.InRange(rows[0].Y, 960, 1023);
            // Each row keeps at least one block on each wall, and 21 - 5 = 16 blocks in total.
            Assert.All(rows, row => Assert.True(row.Left >= 1 && row.Right >= 1 && row.Left + row.Right == 21 - 5));
            var steps = rows.Zip(rows.Skip(1), (upper, lower) => lower.Left - upper.Left).ToList();
            Assert.All(steps, step => Assert.Equal(1, Math.Abs(step)));
            // Index i is a row where the hole's direction reverses; turns may happen only where
            // one wall is down to a single block.
            var turns = Enumerable.Range(1, steps.Count - 1).Where(i => steps[i] != steps[i - 1]).ToList();
            Assert.NotEmpty(turns);
            Assert.All(turns, i => Assert.True(rows[i].Left == 1 || rows[i].Right == 1));
        }

        /// <summary>
        /// Parked at y 949 for 3 s, the ship earns nothing, and the first label in tree order still
        /// reads "Get to the bottom". At y 849, below MaxY 874, rows score again, reaching 110
        /// after 0.85 s.
        /// </summary>
        [Fact]
        public void RowsScoreOnlyWhileTheShipIsBelowMaxY()
        {
            var scores = new List<Node>();
            IEnumerable<string> Script(Play p)
            {
                foreach (var command in Park.Concat(new[] { "wait 3", "show" }))
                    yield return command;
                scores.Add(p.Screen.First(node => node.Type == "CCLabel"));
                foreach (var command in Play.Steer(683, 949, 683, 849).Concat(new[] { "wait 0.85", "show" }))
                    yield return command;
                scores.Add(p.Screen.First(node => node.Type == "CCLabel"));
            }
            Play.Run(Script);

            Assert.Equal(new[] { "Get to the bottom", "score = 110" }, scores.Select(label => label.Text));
        }

        [Fact]
        public void WallBlocksDoNotHurtInTheTop174Units()
        {
            // The ship sits at x 31, in the left wall's column (blocks at x 32), at y 920, for 16
            // s.
            var play = Play.Run(p => Play.Steer(683, 512, 683, 920).Concat(Play.Steer(683, 920, 31, 920)).Concat(new[] { "wait 16", "show" }));

            Assert.Equal((31, 920), (play.Ship.X, play.Ship.Y));
            Assert.Contains(play.Screen, node => node.Type == "Block" && node.X == 32 && node.Y > 856);
            Assert.Equal(3, Lives(play.Screen).Count());
        }

        [Fact]
        public void ShotIsRefusedWhileOneFliesOrFromTheTop()
        {
            var fromTop = new List<Node>();
            IEnumerable<string> Script(Play p)
            {
                // From y 950 the touch lands exactly on a target, yet no bullet may appear.
                foreach (var command in Play.Steer(683, 512, 683, 950).Concat(Play.Steer(683, 950, -40, 950)).Concat(p.Until(screen => p.Target(node => node.Y > 0) != null)))
                    yield return command;
                var target = p.Target(node => node.Y > 0);
                yield return $"touch began {target.X} {target.Y}";
                yield return "show";
                fromTop = p.Screen;
                Node first = null, second = null;
                foreach (var command in Play.Steer(-40, 950, -40, 512).Concat(p.Until(screen =>
                    (first = p.Target(node => node.Y > 0)) != null && (second = p.Target(node => node.Y > 0 && node != first)) != null)))
                    yield return command;
                // Two targets are touched in the same frame at y 512; only one shot may fly, so
                // only one "+ 50" results.
                yield return $"touch began {first.X} {first.Y}";
                yield return $"touch began {second.X} {second.Y}";
                yield return "wait 0.55";
                yield return "show";
            }
            var play = Play.Run(Script);

            Assert.DoesNotContain(fromTop, node => node.Type == "Bullet");
            Assert.Single(play.Screen, node => node.Text == "+ 50");
        }

        [Fact]
        public void TouchesTooFarAwayDoNothing()
        {
            var shown = new List<List<Node>>();
            IEnumerable<string> Script(Play p)
            {
                // The moved touch is 129 units above the ship and the ended touch is 129 units to
                // its right; neither may move it.
                foreach (var command in Play.Steer(683, 512, -40, 512).Concat(new[] { "touch moved -40 641", "touch ended 89 512", "wait 0.2" })
                    .Concat(p.Until(screen => p.Target(node => node.Y > 0) != null)))
                    yield return command;
                var target = p.Target(node => node.Y > 0);
                // A touch 65 units to the right of a target fires nothing.
                yield return $"touch began {target.X + 65} {target.Y}";
                yield return "show";
                shown.Add(p.Screen);
                // After game over, a tap at (683, 513) must not restart the game, so the restart
                // label stays and no blocks return.
                foreach (var command in p.GameOver().Concat(new[] { "touch ended 683 513", "wait 1", "show" }))
                    yield return command;
                shown.Add(p.Screen);
            }
            Play.Run(Script);

            Assert.Contains(shown[0], node => node.Type == "Ship" && node.X == -40 && node.Y == 512);
            Assert.DoesNotContain(shown[0], node => node.Type == "Bullet");
            Assert.Contains(shown[1], node => node.Text == "---START AGAIN---");
            Assert.DoesNotContain(shown[1], node => node.Type == "Block");
        }

        [Fact]
        public void LowResolutionArtForANarrowWindow()
        {
            // With a 768 x 1024 window, the fixed height gives a visible width of ceil(1024 * 768
            // / 1024) = 768. The centre is therefore (384, 512), and the "ld" art is used at one
            // texel per unit.
            var play = Play.Run(p => new[] { "show" }, 768, 1024);

            Assert.Equal(new[] { "ld" }, play.Application.ContentSearchPaths);
            Assert.Equal(1, CCSprite.DefaultTexelToContentSizeRatio);
            Assert.Equal((384, 512), (play.Ship.X, play.Ship.Y));
        }

        [Fact]
        public void HighScoreIsStoredOnlyWhenBeaten()
        {
            // A high score of 1000000 is not beaten, so nothing is announced and the stored value
            // stays the same.
            HighScore(1000000);
            var play = Play.Run(p => p.GameOver());

            Assert.False(play.Shows("New High Score!!"));
            Assert.True(play.Shows("High score = 1000000"));
            Assert.Equal("1000000", StoredHighScore());
        }
    }
}
