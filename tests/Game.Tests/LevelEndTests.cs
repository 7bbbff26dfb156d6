/*
 * Plays a prepared board on the Game scene through TestGame commands. It checks goals, moves, the
 * win and lose flows, and what GameSave keeps afterwards. Play lays out the 9x9 board row by row
 * and sets the level's move and five-match goals, star scores, first reward and award; every test
 * calls it first. Result reads the saved result of level 0, whose fields the asserts compare after
 * starts, wins and tries.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Goals, moves and the end of a level on the Game scene, with the player's own commands. Each test lays out level 0
    /// (the tiling with two sets of three 5s one swap from a line: swap 2 3 2 4 and swap 2 6 2 7) with goals of its own.
    /// </summary>
    [Collection("game")]
    public class LevelEndTests
    {
        static void Play(int steps, int fives, string starsScore = "1000;2000;3000", int firstReward = 50, string bonuses = "")
        {
            // Nine rows of nine dots. The lines below place the 5s.
            var rows = Enumerable.Repeat(".........", 9).ToArray();
            // Rows 3 and 6 have a 5 in column 2, and rows 4 and 7 have 5s in columns 0 and 1.
            // Moving the 5 from row 3 into the gap in row 4 gives 5 5 5.
            rows[3] = rows[6] = "..5......";
            rows[4] = rows[7] = "55.......";
            // Board builds the level from these rows, then lets the lambda edit the level data.
            TestGame.Board(rows, bonuses, level: level =>
            {
                level.starsScore = starsScore;
                level.rewardEx.coins = firstReward;
                // Cookie is the award the win test expects to find in AwardManager.newAward.
                level.award = (int)AwardManager.Type.Cookie;
                // Only two goals: steps as the moves, and fives as matched pieces of colour 5.
                level.requirements.Clear();
                level.requirements.Add(new LevelManager.RequirementData { stat = "t_steps", need = steps });
                level.requirements.Add(new LevelManager.RequirementData { stat = "t_matchElem5", need = fives });
            });
        }

        static GameSave.ResultLevelData Result()
        {
            // Level index 0 is the level every test here plays.
            return GameSave.inst.GetResultLevelData(0);
        }

        [Fact]
        public void GoalsBarCountsDownAndMovesGoDownPerMove()
        {
            Play(30, 12);
            var look = TestGame.Do("look");
            Assert.Contains("text Canvas/Goals/t_matchElem5/Num: 12", look);
            Assert.Contains("text Canvas/Steps: 30", look);

            look = TestGame.Do("swap 2 3 2 4", "wait 3", "look");
            // One swap clears three 5s, so 12 goes to 9 and 30 moves go to 29.
            Assert.Contains("text Canvas/Goals/t_matchElem5/Num: 9", look);
            Assert.Contains("text Canvas/Steps: 29", look);
            // Each load of the level counts a start (the player's own start and the test's reload).
            Assert.Equal(2, Result().sc);
        }

        [Fact]
        public void WinningRunsTheEndThenBannerThenWinPanelAndSavesTheResult()
        {
            // Stars at 10 and 20 are easy to reach, but 1000000 is not. The bonuses string adds
            // one VLine, which shows as 0V in the board dump.
            Play(10, 3, "10;20;1000000", bonuses: "80:VLine");
            Assert.Contains(" 0V ", TestGame.Do("look"));
            TestGame.Do("swap 2 3 2 4", "wait 1");
            // Leftover moves become bonuses (at most 4), each taking a move.
            Assert.Contains("text Canvas/ReqComplete/AllGoalsMet: All goals met!", TestGame.Do("look"));
            string look = "";
            // Polls every half second, up to 40 times, until the finish splash shows.
            for (int t = 0; t < 40 && !look.Contains("Canvas/FinishSplash/Title"); t++)
                look = TestGame.Do("wait 0.5", "look");
            Assert.Contains("text Canvas/FinishSplash/Title: Level complete!", look);
            Assert.Contains("heard/seen: music jingle_level_complete", look);
            // All leftover moves have been spent by now.
            Assert.Contains("text Canvas/Steps: 0", look);
            Assert.DoesNotContain("Canvas/Summary/Win", look);
            // Every bonus on the board has fired.
            var rows = look.Split(new[] { "board 9x9" }, StringSplitOptions.None)[1].Split('\n').Skip(2);
            Assert.DoesNotContain(rows, r => r.IndexOfAny("HVCBDS".ToCharArray()) >= 0);

            // Three more seconds take the splash away and bring up the summary panel.
            look = TestGame.Do("wait 3", "look");
            Assert.DoesNotContain("Canvas/FinishSplash", look);
            Assert.Contains("text Canvas/Summary/Win/Level: Level 1", look);
            Assert.Contains("text Canvas/Summary/Win/RewardBox/Reward: 50", look);
            Assert.Contains("text Canvas/Summary/Win/Stars/Star1", look);
            Assert.Contains("text Canvas/Summary/Win/Stars/Star2", look);
            // Only two stars, since the third needs 1000000.
            Assert.DoesNotContain("Star3", look);
            Assert.Equal(1, Result().cc);
            Assert.Equal(2, Result().st);
            // currentLevel moves on to index 1.
            Assert.Equal(1, GameSave.inst.currentLevel);
            // 150 coins: the new player's 100 plus the first reward of 50.
            Assert.Equal(150, GameSave.inst.prem);
            Assert.Equal(AwardManager.Type.Cookie, AwardManager.newAward);

            // Shown once more, the panel lights its stars from the first again.
            var win = UnityEngine.Object.FindObjectOfType<UILevelResultWin>();
            // Hide, a pause, then Show plays the panel again. Errors are cleared in between, so
            // only errors from Show are checked.
            win.Hide();
            TestGame.Do("wait 1");
            Engine.errors.Clear();
            win.Show();
            Assert.Contains("text Canvas/Summary/Win/Stars/Star2", TestGame.Do("wait 2", "look"));
            Assert.Empty(Engine.errors);

            // The back key closes the win panel as its Close does.
            TestGame.Do("key Escape");
            // Escape leaves for the Map scene.
            Assert.Contains("scene: Map", TestGame.Do("look"));
        }

        [Fact]
        public void WinPanelCountsTheScoreUpWhenThereIsNoReward()
        {
            // With firstReward 0 the panel shows a score box instead of a reward box. With one
            // move, the single swap ends the level.
            Play(1, 3, "10;20;1000000", firstReward: 0);
            TestGame.Do("swap 2 3 2 4");
            string look = "";
            // Polls every 0.1 seconds until the score box appears, while its number is still
            // counting up.
            for (int t = 0; t < 80 && !look.Contains("Canvas/Summary/Win/ScoreBox"); t++)
                look = TestGame.Do("wait 0.1", "look");
            int score = (int)GameStatistic.inst.GetStatValue("t_score");
            int shown = int.Parse(look.Split('\n').First(l => l.StartsWith("text Canvas/Summary/Win/ScoreBox/Score: ")).Split(' ').Last());
            // Seen this early, the number is still below the final t_score.
            Assert.True(shown < score, shown + " of " + score);
            Assert.DoesNotContain("RewardBox", look);
            // A second and a half later, it has reached the final score.
            Assert.Contains("text Canvas/Summary/Win/ScoreBox/Score: " + score, TestGame.Do("wait 1.5", "look"));
            TestGame.Do("tap Canvas/Summary/Win/Close");
            Assert.Contains("scene: Map", TestGame.Do("look"));
        }

        [Fact]
        public void OutOfMovesShiversThenMoreMovesForCoinsPlayOn()
        {
            // One move and 30 fives: the first swap uses up the moves without meeting the goal.
            Play(1, 30);
            TestGame.Do("swap 2 3 2 4", "wait 2");
            var look = TestGame.Do("look");
            // The shiver is checked as a "*" in the board part of the dump.
            Assert.Contains("*", look.Split(new[] { "board 9x9" }, StringSplitOptions.None)[1]);
            Assert.Contains("text Canvas/Steps: 0", look);
            look = TestGame.Do("wait 1", "look");
            // The offer is five moves for 9 coins, with 100 coins in hand.
            Assert.Contains("text Canvas/OutOfMoves/Offer: +5 moves for 9 coins (you have 100)", look);

            look = TestGame.Do("tap Canvas/OutOfMoves/Buy", "wait 1", "look");
            Assert.DoesNotContain("OutOfMoves", look);
            Assert.Contains("text Canvas/Steps: 5", look);
            // 100 - 9 = 91.
            Assert.Equal(91, GameSave.inst.prem);
            // Plays on: the board takes moves again.
            var score = GameStatistic.inst.GetStatValue("t_steps");
            TestGame.Do("swap 2 6 2 7", "wait 1");
            Assert.Equal(score + 1, GameStatistic.inst.GetStatValue("t_steps"));
            // Buying moves does not count as a try.
            Assert.Equal(0, Result().tc);
        }

        [Fact]
        public void RefusingMoreMovesShowsTheLoseScreenAndCountsTheTry()
        {
            Play(1, 30);
            TestGame.Do("swap 2 3 2 4", "wait 3");
            // Tapping No ends the level at once, with no wait needed.
            var look = TestGame.Do("tap Canvas/OutOfMoves/No", "look");
            Assert.Contains("text Canvas/Summary/Lose/Title: Level failed", look);
            Assert.Contains("heard/seen: music jingle_level_fail", look);
            // 27 of 30 left, since the one swap cleared 3.
            Assert.Contains("text Canvas/Summary/Lose/Goals/t_matchElem5/Num: 27", look);
            Assert.Contains("text Canvas/Summary/Lose/Goals/t_matchElem5/Fail: failed", look);
            Assert.Equal(1, Result().tc);
            Assert.Equal(0, Result().cc);
            TestGame.Do("tap Canvas/Summary/Lose/Close");
            Assert.Contains("scene: Map", TestGame.Do("look"));
        }

        [Fact]
        public void WithoutCoinsBuyingMovesShowsTheLoseScreen()
        {
            Play(1, 30);
            // Spends all but 5 coins, fewer than the 9 the offer costs.
            GameSave.inst.TrySpendPrem(GameSave.inst.prem - 5);
            TestGame.Do("swap 2 3 2 4", "wait 3");
            var look = TestGame.Do("tap Canvas/OutOfMoves/Buy", "look");
            Assert.Contains("text Canvas/Summary/Lose/Title: Level failed", look);
            // The failed buy spent nothing.
            Assert.Equal(5, GameSave.inst.prem);
            Assert.Equal(1, Result().tc);
        }

        [Fact]
        public void PauseStopsBoardAndTimeResumeGoesOn()
        {
            Play(30, 12);
            // A second of play lets t_time grow before the pause.
            TestGame.Do("wait 1", "tap Canvas/PauseBtn");
            var time = GameStatistic.inst.GetStatValue("t_time");
            // While paused, the swap is ignored and the time stands still.
            var look = TestGame.Do("swap 2 3 2 4", "wait 2", "look");
            Assert.Contains("text Canvas/Pause/Title: Paused", look);
            Assert.Contains("text Canvas/Steps: 30", look);
            Assert.Equal(time, GameStatistic.inst.GetStatValue("t_time"));

            // After Resume, the same swap goes through.
            look = TestGame.Do("tap Canvas/Pause/Resume", "swap 2 3 2 4", "wait 3", "look");
            Assert.DoesNotContain("Canvas/Pause/", look);
            Assert.Contains("text Canvas/Steps: 29", look);
            Assert.True(GameStatistic.inst.GetStatValue("t_time") > time);

            // The back key hides the pause panel and the level goes on.
            look = TestGame.Do("tap Canvas/PauseBtn", "key Escape", "swap 2 6 2 7", "wait 3", "look");
            Assert.DoesNotContain("Canvas/Pause/", look);
            Assert.Contains("text Canvas/Steps: 28", look);
        }

        [Fact]
        public void QuittingAsksToLoseALifeAndGoesToTheMap()
        {
            Play(30, 12);
            // Quit opens the lose-a-life question over the pause panel.
            var look = TestGame.Do("tap Canvas/PauseBtn", "tap Canvas/Pause/Quit", "look");
            Assert.Contains("text Canvas/LoseLife/Title", look);
            look = TestGame.Do("tap Canvas/LoseLife/Cancel", "look");
            Assert.Contains("text Canvas/Pause/Title: Paused", look);
            // Cancel keeps the Game scene.
            Assert.Equal("Game", GameController.currentSceneName);
            // The back key cancels as well; the level stays paused under both panels.
            look = TestGame.Do("tap Canvas/Pause/Quit", "key Escape", "look");
            Assert.Contains("focus: Canvas/Pause", look);
            // A timeScale of 0 shows the pause still holds.
            Assert.Equal(0f, Time.timeScale);

            // Ok goes to the map and sets timeScale back to 1. The quit counts as a try.
            TestGame.Do("tap Canvas/Pause/Quit", "tap Canvas/LoseLife/Ok", "wait 0.1");
            Assert.Equal("Map", GameController.currentSceneName);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, Result().tc);
        }
    }
}
