/*
 * Drives the Bot and BotGraph scenes through TestGame's text commands and checks the readouts on
 * screen and the BotStaistic passes stored behind them. StartBot comes first in most tests: it
 * starts a game, rewrites the first three levels in LevelManager through reflection, and then
 * loads the Bot scene again so the bot plays those edited levels. RunPass, Stats, Line and Count
 * turn the text of the "look" command into values the asserts compare. The temp assets folder
 * belongs to the test instance and is handed back in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Bot and BotGraph scenes as a user drives them. Each test runs in a temp folder holding its own
    /// Assets/Resources (copies of the repo's), so the bot's statistics file lands there; the levels get tiny
    /// goals in memory and the bot plays at the speed slider's top.
    /// </summary>
    [Collection("game")]
    public class BotTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a new TempAssets here,
        /// released in Dispose below.
        /// </summary>
        readonly TempAssets _assets = new TempAssets();

        public void Dispose()
        {
            _assets.Dispose();
        }

        /// <summary>
        /// Where the bot's statistics are expected in the temp Resources folder.
        /// StatisticsSurviveARestart checks that the file exists after a pass.
        /// </summary>
        string StatFile { get { return Path.Combine(_assets.resources, "bot_statistic.txt"); } }

        /// <summary>Starts the Bot scene (as after a restart when keepSave), gives levels 0..2 tiny goals and reloads it at top speed.</summary>
        static void StartBot(int steps, int score, bool keepSave = false, int seed = 1)
        {
            // With keepSave the game starts through Player.Start, so the saved state, statistics
            // included, is read again as after a restart. Otherwise TestGame.Start opens the Bot
            // scene.
            if (keepSave)
                Player.Start(seed, "Bot");
            else
                TestGame.Start("Bot", -1, seed);
            // _levelsData is private, so reflection reads it from the LevelManager instance. The
            // edits below go to these entries before the scene is loaded again.
            var levels = (List<LevelManager.LevelData>)typeof(LevelManager)
                .GetField("_levelsData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LevelManager.inst);
            for (int i = 0; i < 3; i++)
            {
                var level = levels[i];
                // 81 zeros separated by spaces, one for each cell of the 9x9 board. The same is
                // used for types and flags.
                level.field.types = string.Join(" ", Enumerable.Repeat("0", 81));
                level.field.flags = string.Join(" ", Enumerable.Repeat("0", 81));
                // The chained assignment empties bonuses and specials together.
                level.field.bonuses = level.field.specials = string.Empty;
                level.mode = 0;
                // Types 0 to 4 each get the same chance value of 100.
                level.typesChance = "0:100;1:100;2:100;3:100;4:100";
                // Only two goals remain: a move budget of steps and a score of score. Either way,
                // a game ends quickly.
                level.requirements.Clear();
                level.requirements.Add(new LevelManager.RequirementData { stat = "t_steps", need = steps });
                level.requirements.Add(new LevelManager.RequirementData { stat = "t_score", need = score });
            }
            // Loading the scene again makes it pick up the edited level data.
            SceneManager.LoadScene("Bot");
            // A short wait lets the scene start before the speed slider is set to 20, the top
            // named in the class summary.
            TestGame.Do("wait 0.1", "set Canvas/Speed 20");
        }

        static string Line(string look, string start)
        {
            // Returns the first line of the look dump that starts with start. When no line does,
            // it returns an empty string rather than null, so the asserts fail on the comparison.
            return look.Split('\n').FirstOrDefault(l => l.StartsWith(start)) ?? "";
        }

        static string Stats()
        {
            // The statistics are a single line of fields joined by " | ", such as "Level: 1 | Play
            // count: 4 | Win: 3 ...".
            return Line(TestGame.Do("look"), "text Canvas/Statistics:");
        }

        static int Count(string stats, string name)
        {
            // Skips past "name: " and parses the digits up to the next space. For "Play count: 4 |
            // Win: 3 ..." with name "Win" it finds "Win: " and returns 3. The number must be
            // followed by a space.
            var part = stats.Substring(stats.IndexOf(name + ": ") + name.Length + 2);
            return int.Parse(part.Substring(0, part.IndexOf(' ')));
        }

        static BotStaistic.PlayPass Pass(int version)
        {
            // Stored passes are fetched by version number, counting from 0. The Version dropdown
            // shows them from 1, and its 0 entry reads "off".
            return BotStaistic.inst.GetPass(version);
        }

        /// <summary>Runs a pass over levels from..to (shown numbers), count games each; ends on the graph.</summary>
        static string RunPass(int from, int to, int count, float seconds)
        {
            // From and To take the level numbers shown to the player, so 1..2 covers level indexes
            // 0 and 1.
            TestGame.Do("type Canvas/From " + from, "type Canvas/To " + to, "type Canvas/Count " + count, "tap Canvas/StartPass",
                "wait " + seconds);
            // After the wait, the pass has either finished and opened BotGraph or is still running
            // in Bot. Callers tell the two apart from this look.
            return TestGame.Do("look");
        }

        [Fact]
        public void SimpleRunPlaysTheLevelAgainAndAgainAndCountsTheResults()
        {
            // One move for 150 points: some boards give it, some do not.
            StartBot(1, 150);
            // Six seconds of play at top speed, then Stop, leaves a finished count to read.
            TestGame.Do("tap Canvas/StartSimple", "wait 6", "tap Canvas/Stop", "wait 0.1");
            var stats = Stats();
            Assert.StartsWith("text Canvas/Statistics: Level: 1 ", stats);
            int plays = Count(stats, "Play count"), wins = Count(stats, "Win"), losses = Count(stats, "Lose");
            Assert.True(plays >= 4, stats);
            Assert.True(wins > 0 && losses > 0, stats);
            // Every game ends in exactly one win or one loss.
            Assert.Equal(plays, wins + losses);
            Assert.Equal(0, Count(stats, "Win by steps"));
            // The rate is printed from the float division times 100, so the match depends on the
            // same float formatting. For example, 3 wins of 4 gives 75.
            Assert.Contains("| Win rate: " + ((float)wins / plays * 100f) + " ", stats);
            var look = TestGame.Do("look");
            // A simple run stays on the Bot scene and does not open the graph.
            Assert.Equal("scene: Bot", Line(look, "scene:"));
            // The analyser's readout counts the bot's own record.
            Assert.EndsWith("StartCount: " + plays, Line(look, "text Canvas/Analize: "));
        }

        [Fact]
        public void BotStaysIdleWithoutARun()
        {
            // A 100000-point goal keeps the level from ending while the player moves.
            StartBot(5, 100000);
            var gf = UnityEngine.Object.FindObjectOfType<GameField>();
            int moves = 0;
            // Counts every swap the logic performs, whether the player's own or any the bot might
            // make.
            gf.m3Logic.SwapJewelEvent += (a, b) => moves++;
            // Takes the first match the algorithm finds, so the player's swap is a valid one.
            var match = gf.algorithm.SearchMatchList()[0];
            var from = gf.field.ItrToIndex(match.checkItr);
            var to = gf.field.ItrToIndex(match.pairItr);
            // With no run started, only the player's own swap should be counted over these ten
            // seconds.
            TestGame.Do("swap " + from.i + " " + from.j + " " + to.i + " " + to.j, "wait 10");
            Assert.Equal(1, moves);
        }

        [Fact]
        public void PassOverALevelRangeBuysMovesThenDrawsItsGraphAndGoesBack()
        {
            // Two moves rarely make 500 points: the bot buys moves (5 each, up to 3 times).
            StartBot(2, 500);
            // Two games on each of levels 1 and 2, with up to 60 seconds to finish.
            var look = RunPass(1, 2, 2, 60);
            Assert.StartsWith("scene: BotGraph", look);
            // The graph image is 640 by 400 pixels.
            Assert.Contains("image Canvas/Graph: 640x400", look);

            var pass = Pass(0);
            Assert.Equal(BotStaistic.PM_PASS, pass.mode);
            // Records are kept by level index, counting from 0.
            Assert.Equal(new[] { 0, 1 }, pass.levelsRecord.Select(r => r.index));
            Assert.All(pass.levelsRecord, r => Assert.Equal(2, r.playCount));
            Assert.Contains(pass.levelsRecord, r => r.winCountBySteps > 0);
            // 15 is three buys of five moves, the limit given above.
            Assert.All(pass.levelsRecord, r => Assert.InRange(r.maxBuySteps, 0, 15));

            // The curves: win rate with bought moves (blue), losses (red), win rate (green) on white.
            var tex = UnityEngine.Object.FindObjectOfType<GraphBuilder>().GetComponent<Image>().sprite.texture;
            // Collects every pixel's colour in a set. The asserts need only to know that a colour
            // appears, not where.
            var colours = new HashSet<Color>();
            for (int x = 0; x < tex.width; x++)
                for (int y = 0; y < tex.height; y++)
                    colours.Add(tex.GetPixel(x, y));
            Assert.Contains(new Color(0, 0, 1, 1), colours);
            // Black is checked besides the blue curve. The red and green curves are not checked.
            Assert.Contains(Color.black, colours);

            Assert.StartsWith("scene: Bot", TestGame.Do("tap Canvas/Back", "wait 0.1", "look"));
            // Double spaces are collapsed before comparing. After the pass, the readout shows
            // level 2, the last of the range.
            Assert.StartsWith("text Canvas/Statistics: Level: 2 | Play count: 2", Stats().Replace("  ", " "));
        }

        [Fact]
        public void TheGraphWithNoStatisticsYetOrAPassOfNoLevelsDrawsItsEmptyAxis()
        {
            // BotGraph opens here before any pass is stored.
            TestGame.Start("BotGraph");
            Assert.Contains("image Canvas/Graph: 640x400", TestGame.Do("look"));
            // Engine.errors collects exceptions raised during the run. Empty means nothing was
            // raised while drawing.
            Assert.Empty(Engine.errors);

            // A pass over an empty range, stopped, is stored with no levels.
            StartBot(1, 50);
            // From 3 to 1 is a reversed range, so the pass has no level to play.
            TestGame.Do("type Canvas/From 3", "type Canvas/To 1", "tap Canvas/StartPass", "wait 0.5", "tap Canvas/Stop");
            Assert.Empty(Pass(0).levelsRecord);
            SceneManager.LoadScene("BotGraph");
            TestGame.Do("wait 0.01");
            // Errors are cleared after the first short wait, so the check below covers only what
            // follows.
            Engine.errors.Clear();
            Assert.Contains("image Canvas/Graph: 640x400", TestGame.Do("wait 0.1", "look"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void AnAxisTickStandsWhereItsCurveDrawsThatValue()
        {
            TestGame.Start("BotGraph");
            var graph = UnityEngine.Object.FindObjectOfType<GraphBuilder>();
            var blue = new Color(0, 0, 1, 1);
            // The two values differ by 0.6, so the tick for 10 must land on the same pixel row the
            // curve drew for it.
            graph.Clear(2, 0);
            graph.DrawCurve(blue, new List<float> { 10f, 10.6f }, 0);
            var tex = graph.GetComponent<Image>().sprite.texture;
            // The curve starts at x 320 with the value 10; the left axis stands at x 40, its big ticks 4 wide each side.
            int y = Enumerable.Range(0, tex.height).First(row => tex.GetPixel(320, row).Equals(blue));
            // x 43 is the axis at 40 plus 3, inside the big tick's 4 pixels to the right. The tick
            // must therefore share the row of the curve's first blue pixel.
            Assert.Equal(blue, tex.GetPixel(43, y));
        }

        [Fact]
        public void AdaptivePassPlaysEachLevelUntilItsWinsOrItsTriesRunOut()
        {
            StartBot(1, 150);
            // Adaptive is tapped before the pass, so the stored pass is in PM_PASS_DIFF mode.
            TestGame.Do("tap Canvas/Adaptive");
            var look = RunPass(1, 2, 2, 60);
            Assert.StartsWith("scene: BotGraph", look);
            var pass = Pass(0);
            Assert.Equal(BotStaistic.PM_PASS_DIFF, pass.mode);
            Assert.All(pass.levelsRecord, r => Assert.Equal(0, r.winCountBySteps));
            // 11 losses is the lowest bound this test accepts for a level that did not reach its 2
            // wins.
            Assert.All(pass.levelsRecord, r => Assert.True(r.fullWins == 2 || r.loseCount >= 11));
        }

        [Fact]
        public void StopStoresThePassAsANumberedVersionAndChoosingItShowsItsStatistics()
        {
            StartBot(1, 50);
            // 50 games on levels 1 to 3 cannot finish in 4 seconds, so the pass is still running
            // in Bot.
            RunPass(1, 3, 50, 4);
            Assert.Equal("scene: Bot", Line(TestGame.Do("look"), "scene:"));
            int played = BotStaistic.inst.currRecord.playCount;
            Assert.True(played > 0);
            // Stop during a run stores the pass as version 0, holding the games played so far.
            TestGame.Do("tap Canvas/Stop", "wait 2");
            Assert.Equal(played, Pass(0).GetRecord(0).playCount);

            // Nothing runs now: another Stop stores nothing new.
            TestGame.Do("tap Canvas/Stop");
            Assert.Single(BotStaistic.inst.GetAllPasses());
            SceneManager.LoadScene("Bot");
            var look = TestGame.Do("wait 0.1", "look");
            // After the reload, the Version dropdown starts on entry 0.
            Assert.Contains("[dropdown 0: off, 0] Canvas/Version", look);
            TestGame.Do("set Canvas/Version 1");
            // Version 1 is stored pass 0. Every game in its level 1 record was won, since the goal
            // was a single move for 50 points.
            Assert.StartsWith("text Canvas/Statistics: Level: 1 | Play count: " + played + " | Win: " + played + " ", Stats().Replace("  ", " "));
            TestGame.Do("set Canvas/Version 0");
            // Back on entry 0, the readout shows the current, empty record.
            Assert.StartsWith("text Canvas/Statistics: Level: 1 | Play count: 0 ", Stats().Replace("  ", " "));
        }

        [Fact]
        public void AStoredVersionRunsAgainAndMergesIntoIt()
        {
            StartBot(1, 50);
            // A short first pass, then Back and choosing version 1, makes the next pass continue
            // the stored one.
            RunPass(1, 2, 2, 30);
            var first = Pass(0).GetRecord(0);
            TestGame.Do("tap Canvas/Back", "wait 0.1", "set Canvas/Version 1");
            // Levels 2 and 3 overlap the stored range at level 2.
            RunPass(2, 3, 3, 30);
            Assert.StartsWith("scene: BotGraph", TestGame.Do("look"));
            Assert.Single(BotStaistic.inst.GetAllPasses());
            var merged = Pass(0);
            Assert.Equal(0, merged.levelStart);
            Assert.Equal(2, merged.levelEnd);
            // Level index 0 was outside the second range, so the very same record object is kept.
            Assert.Same(first, merged.GetRecord(0));
            // Level index 1 shows 3, the second pass's count, not the first pass's 2 added to it.
            Assert.Equal(3, merged.GetRecord(1).playCount);
            // The range grows to take in level index 2.
            Assert.Equal(3, merged.GetRecord(2).playCount);
        }

        [Fact]
        public void StatisticsSurviveARestart()
        {
            StartBot(1, 50);
            RunPass(1, 2, 2, 30);
            // The pass wrote its statistics to the temp Resources folder.
            Assert.True(File.Exists(StatFile));

            // keepSave restarts through Player.Start, which reads the saved statistics again.
            StartBot(1, 50, keepSave: true);
            Assert.Contains("[dropdown 0: off, 0] Canvas/Version", TestGame.Do("look"));
            TestGame.Do("set Canvas/Version 1");
            Assert.StartsWith("text Canvas/Statistics: Level: 1 | Play count: 2 | Win: 2 ", Stats().Replace("  ", " "));
        }
    }
}
