/*
 * Collects bot play results per level and keeps them as passes saved to a JSON text file. A pass
 * covers a contiguous level range with one LevelRecord per level. StartPass builds a fresh pass
 * and loads the Bot scene. OnLevelEnd writes each finished game into currRecord, then replays the
 * level, moves to the next one or finishes. Stop files the pass under a version number, merging it
 * with the stored pass of the same version, and Save rewrites the file. The first instance becomes
 * the shared inst, and its Awake reads the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;

public class BotStaistic : MonoBehaviour
{
    /// <summary>
    /// Per-level tallies for one pass; the minimum fields treat 0 as not yet set, so the first
    /// value written replaces them.
    /// </summary>
    [System.Serializable]
    public class LevelRecord
    {
        /// <summary>
        /// Level index this record belongs to; the UI shows it plus one.
        /// </summary>
        public int index;
        public int winCount;

        /// <summary>
        /// Wins that needed bought steps (usedAddSteps above zero); winCount holds wins without
        /// them.
        /// </summary>
        public int winCountBySteps;
        public int loseCount;
        /// <summary>
        /// Sum of the losses before each win; written only through LoseCountToWin.
        /// </summary>
        public int loseCountToWin;
        /// <summary>
        /// Running sum, not an average: each game adds its complexity times 100.
        /// </summary>
        public float complexity;
        public int minSteps;
        public int maxSteps;
        public int scoreMin;
        public int scoreMax;
        public int useStepsMin;
        public int useStepsMax;
        public int minBuySteps;
        public int maxBuySteps;

        /// <summary>
        /// Running sum over losses only: each lost game adds its goal fraction times 100.
        /// </summary>
        public float percentGoals;

        /// <summary>
        /// -1 marks that no win has been recorded yet, so a first win after zero losses can still
        /// set the minimum to 0.
        /// </summary>
        public int loseCountToWinMin = -1;
        public int loseCountToWinMax = -1;

        /// <summary>
        /// Every finished game lands in exactly one of these three counters, so this is the number
        /// of games played.
        /// </summary>
        public int playCount { get { return winCount + loseCount + winCountBySteps; } }

        /// <summary>
        /// Losses since the last win, reset to 0 by a win; as an auto-property it is not written by
        /// JsonUtility, so it restarts at 0 after loading.
        /// </summary>
        public int tryCount { get; set; }

        /// <summary>
        /// Write-only: each value widens the minSteps..maxSteps range, for example 12 then 9 give
        /// 9..12; since 0 means unset, a 0 leaves minSteps to be replaced by the next value.
        /// </summary>
        public int usedSteps
        {
            set
            {
                minSteps = minSteps > 0 ? Mathf.Min(minSteps, value) : value;
                maxSteps = Mathf.Max(maxSteps, value);
            }
        }

        /// <summary>
        /// The setter adds rather than assigns: writing 3 and later 1 leaves loseCountToWin at 4,
        /// the minimum at 1 and the maximum at 3, and the getter returns the total.
        /// </summary>
        public int LoseCountToWin
        {
            get { return loseCountToWin; }
            set
            {
                loseCountToWin += value;
                loseCountToWinMin = loseCountToWinMin >= 0 ? Mathf.Min(loseCountToWinMin, value) : value;
                loseCountToWinMax = Mathf.Max(loseCountToWinMax, value);
            }
        }

        /// <summary>
        /// Same range tracking as usedSteps, applied to bought steps.
        /// </summary>
        public int usedAddSteps
        {
            set
            {
                minBuySteps = minBuySteps > 0 ? Mathf.Min(minBuySteps, value) : value;
                maxBuySteps = Mathf.Max(maxBuySteps, value);
            }
        }

        public int fullWins { get { return winCount + winCountBySteps; } }

        /// <summary>
        /// Percent of games won without bought steps; for example winCount 6, winCountBySteps 2 and
        /// loseCount 2 give playCount 10 and 60, while winRateBySteps gives 80.
        /// </summary>
        public float winRate
        {
            get
            {
                return playCount > 0 ? (float)winCount / (float)playCount * 100.0f : 0;
            }
        }

        /// <summary>
        /// Percent of games won either way; 0 when nothing was played.
        /// </summary>
        public float winRateBySteps
        {
            get
            {
                return playCount > 0 ? (float)fullWins / (float)playCount * 100.0f : 0;
            }
        }
    }

    /// <summary>
    /// One bot run over levelStart..levelEnd; levelsRecord must hold one record per level in order
    /// from levelStart, because GetRecord indexes it by offset, and Init and MergePass build it
    /// that way.
    /// </summary>
    [System.Serializable]
    public class PlayPass
    {
        /// <summary>
        /// Key used by GetPass and Stop; -1 means the pass is not stored yet, and Stop then assigns
        /// one.
        /// </summary>
        public int version;
        public int levelStart;
        public int levelEnd;
        /// <summary>
        /// One of the PM_ constants.
        /// </summary>
        public int mode;
        /// <summary>
        /// Stored as Base64 of UTF-8 text; the UI decodes it for display.
        /// </summary>
        public string comment;
        public int passCount = 10;
        public float botDiff = 1;
        public float levelDiff = 0.5f;
        public List<LevelRecord> levelsRecord = new List<LevelRecord>();

        /// <summary>
        /// Copies the settings only: the clone's levelsRecord is empty, so its GetRecord returns
        /// null until Init runs, and Stop relies on this to detach the stored pass.
        /// </summary>
        public PlayPass Clone()
        {
            var p = new PlayPass();
            p.version = version;
            p.levelEnd = levelEnd;
            p.levelStart = levelStart;
            p.passCount = passCount;
            p.botDiff = botDiff;
            p.levelDiff = levelDiff;
            p.mode = mode;
            p.comment = comment;
            return p;
        }

        /// <summary>
        /// Example: with levelStart 5 and levelEnd 9, index 7 returns levelsRecord[2], while 4 or
        /// 10 return null, as does any index while the list is empty.
        /// </summary>
        public LevelRecord GetRecord(int levelIndex)
        {
            if (levelIndex >= levelStart && levelIndex <= levelEnd && levelsRecord.Count > 0)
            {
                int levelInPass = levelIndex - levelStart;
                return levelsRecord[levelInPass];
            }
            return null;
        }

        /// <summary>
        /// Replaces all records with fresh ones; end is inclusive, so Init(0, 79) makes 80 records.
        /// </summary>
        public void Init(int start, int end)
        {
            levelStart = start;
            levelEnd = end;
            levelsRecord.Clear();
            for (int i = levelStart; i <= levelEnd; i++)
                levelsRecord.Add(new LevelRecord() { index = i });
        }
    }

    /// <summary>
    /// Root object of the JSON file: all stored passes plus the pass kept for the user's own
    /// statistics.
    /// </summary>
    [SerializeField]
    class FileRecords
    {
        public List<PlayPass> passes = new List<PlayPass>();
        public PlayPass userPass = new PlayPass();
    }

    /// <summary>
    /// Pass modes: in PM_SIMPLE OnLevelEnd only replays the level and Stop saves nothing, PM_PASS
    /// plays each level a fixed number of games, and PM_PASS_DIFF plays a level until enough wins
    /// or losing streaks.
    /// </summary>
    public const int PM_SIMPLE = 0;
    public const int PM_PASS = 1;
    public const int PM_PASS_DIFF = 2;

    public static BotStaistic inst { get; private set; }
    /// <summary>
    /// In PM_PASS_DIFF, counts how often OnLevelEnd hit the win or losing-streak limit on the
    /// current level; it is reset when a pass starts and when the level changes.
    /// </summary>
    private int _tryCountDiffMode;

    /// <summary>
    /// Null when the level lies outside the current pass or the pass has no records, as in a
    /// settings-only clone.
    /// </summary>
    public LevelRecord GetPassRecord(int levelIndex)
    {
        if (currPlayPass != null)
            return currPlayPass.GetRecord(levelIndex);
        return null;
    }

    /// <summary>
    /// When it has no records, it is filled on this read to cover levels 0 to countLevels - 1, and
    /// its comment is Base64 like the pass comments.
    /// </summary>
    public PlayPass UserPass
    {
        get
        {
            if (_fileRecords.userPass.levelsRecord.Count == 0)
            {
                _fileRecords.userPass.Init(0, LevelManager.inst.countLevels - 1);
                _fileRecords.userPass.comment = Convert.ToBase64String(Encoding.UTF8.GetBytes("user statistic"));
            }
            return _fileRecords.userPass;
        }
    }

    [HideInInspector]
    public PlayPass currPlayPass = new PlayPass();

    [HideInInspector]
    public LevelRecord currRecord = new LevelRecord();

    /// <summary>
    /// Relative path, which File resolves against the process working directory.
    /// </summary>
    private string _filePath = "Assets/Resources/bot_statistic.txt";
    private FileRecords _fileRecords = new FileRecords();

    /// <summary>
    /// True from the start of a simple or pass run until Stop; the UI ignores dropdown changes
    /// while it is set.
    /// </summary>
    public bool isPlayBot { get; private set; }

    /// <summary>
    /// Only the first instance registers: a later one returns early and never loads the file.
    /// LevelManager.inst must exist before this runs.
    /// </summary>
    void Awake()
    {
        if (inst != null)
        {
            return;
        }

        inst = this;

        currPlayPass.levelEnd = LevelManager.inst.countLevels - 1;
        currPlayPass.passCount = 10;
        LoadFromFile();
    }

    /// <summary>
    /// Every call ends up playing a freshly initialised pass with these settings, with the end
    /// level clamped to the last existing level; a version of 0 or more is kept so that Stop merges
    /// the results into that stored pass.
    /// </summary>
    public void StartPass(int startLevel, int endLevel, int passCount, float levelDiff, int mode, string comment, float botDiff, int version)
    {
        if (version >= 0)
            currPlayPass = GetPass(version);
        else
        {
            currPlayPass = new PlayPass();
            currPlayPass.Init(startLevel, Mathf.Min(LevelManager.inst.countLevels - 1, endLevel));  
        }

        currPlayPass = new PlayPass();
        currPlayPass.Init(startLevel, Mathf.Min(LevelManager.inst.countLevels - 1, endLevel));
        currPlayPass.passCount = passCount;
        currPlayPass.levelDiff = levelDiff;
        currPlayPass.comment = comment;
        currPlayPass.mode = mode;
        currPlayPass.botDiff = botDiff;
        currPlayPass.version = version;
        _StartPass(currPlayPass);
    }

    /// <summary>
    /// Resets the PM_PASS_DIFF counter, points currRecord at the first level and selects it, then
    /// reloads the Bot scene.
    /// </summary>
    private void _StartPass(PlayPass pass)
    {
        currPlayPass = pass;
        _tryCountDiffMode = 0;
        isPlayBot = true;
        currRecord = currPlayPass.GetRecord(currPlayPass.levelStart);
        LevelManager.inst.selectLevel = currPlayPass.levelStart;
        UIBotController.inst.GotoScene("Bot");
    }

    /// <summary>
    /// Keeps currRecord, and so its tallies, only when it already belongs to the selected level;
    /// otherwise it starts a record that is not linked to any pass.
    /// </summary>
    public void StartSimple()
    {
        currPlayPass.mode = PM_SIMPLE;
        if (currRecord.index != LevelManager.inst.selectLevel)
        {
            currRecord = new LevelRecord();
            currRecord.index = LevelManager.inst.selectLevel;
        }
        isPlayBot = true;
    }

    /// <summary>
    /// Simple mode only clears isPlayBot. Pass modes either replace the stored pass of the same
    /// version and fill the levels this run did not play from the old one, or append the pass under
    /// the next version; then the file is rewritten.
    /// </summary>
    public void Stop()
    {
        isPlayBot = false;
        if (currPlayPass.mode != PM_SIMPLE)
        {
            if (currPlayPass.version >= 0)
            {
                var oldPass = GetPass(currPlayPass.version);
                int index = _fileRecords.passes.IndexOf(oldPass);
                _fileRecords.passes[index] = currPlayPass;
                MergePass(currPlayPass, oldPass);
            }
            else
            {
                currPlayPass.version = 0;
                if (_fileRecords.passes.Count > 0)
                {
                    // Versions grow with list position, so the last entry holds the highest one;
                    // stored versions 0, 1 and 2 give 3.
                    var max = _fileRecords.passes[_fileRecords.passes.Count - 1];
                    currPlayPass.version = max.version + 1;
                }

                _fileRecords.passes.Add(currPlayPass);
            }

            // Detaches currPlayPass from the pass just stored, so later results cannot change it,
            // while the version still finds it through GetPass.
            currPlayPass = currPlayPass.Clone();
            Save();
        }
    }

    /// <summary>
    /// Rebuilds pass1 over the union of both ranges, keeping per level pass1's record if it was
    /// played, else pass2's, else a blank one; for example, pass1 on 3..4 with level 4 unplayed and
    /// pass2 on 0..4 give 0..4, with pass1's level 3 and pass2's other levels.
    /// </summary>
    private void MergePass(PlayPass pass1, PlayPass pass2)
    {
        int start = Mathf.Min(pass1.levelStart, pass2.levelStart);
        int end = Mathf.Max(pass1.levelEnd, pass2.levelEnd);
        List<LevelRecord> records = new List<LevelRecord>();

        for (int i = start; i <= end; i++)
        {
            LevelRecord r = pass1.GetRecord(i);
            if (r != null && r.playCount > 0) records.Add(r);
            else
            {
                r = pass2.GetRecord(i);
                if (r != null)
                {
                    records.Add(r);
                }
                else
                    records.Add(new LevelRecord() { index = i });
            }
        }

        pass1.levelStart = start;
        pass1.levelEnd = end;
        pass1.levelsRecord = records;
    }

    /// <summary>
    /// Folds one finished game into record. A win stores the losses since the last win through
    /// LoseCountToWin, then counts as a win by bought steps or a plain win, each with its own
    /// ranges. A loss adds goal progress and extends the losing streak.
    /// </summary>
    public void WriteResult(LevelRecord record, float complexity, bool isWin, int usedSteps, int usedAddSteps, int score, float percentGoals)
    {
        record.complexity += complexity * 100.0f;

        if (isWin)
        {
            record.LoseCountToWin = record.tryCount;

            if (usedAddSteps > 0)
            {
                record.winCountBySteps++;
                record.usedSteps = usedSteps;
                record.usedAddSteps = usedAddSteps;
            }
            else
            {
                record.winCount++;

                // 0 means unset here too, so the first plain win sets both bounds; for example, 20
                // steps then 15 give 15..20.
                record.useStepsMin = record.useStepsMin > 0 ? Mathf.Min(record.useStepsMin, usedSteps) : usedSteps;
                record.useStepsMax = Mathf.Max(record.useStepsMax, usedSteps);

                record.scoreMin = record.scoreMin > 0 ? Mathf.Min(record.scoreMin, score) : score;
                record.scoreMax = Mathf.Max(record.scoreMax, score);
            }

            record.tryCount = 0;
        }
        else
        {
            record.percentGoals += percentGoals * 100.0f;
            record.tryCount++;
            record.loseCount++;
        }
    }

    public void CalcAndWriteRecord(LevelRecord record)
    {
        if (record == null)
            return;

        // usedAddSteps is bought steps minus the steps still left, so 5 bought with 2 left gives
        // 3; 0 or less makes a win count as plain.
        var complexity = Level.current.complexity;
        int usedAddSteps = Level.current.buyStepsCount - (int)Level.current.stepsReq.leftVal;
        bool isWin = Level.current.isCompleteAllReq;
        int score = (int)GameStatistic.inst.GetStatValue("t_score");
        int usedSteps = (int)GameStatistic.inst.GetStatValue("t_steps");
        float percentGoals = Level.current.PercentCompleteGoals;

        WriteResult(record, complexity, isWin, usedSteps, usedAddSteps, score, percentGoals);
    }

    /// <summary>
    /// Runs after each game: it records the game, then moves to the next level, finishes the pass
    /// through CheckPassCompleteAndGotoGraph, or reloads the Bot scene to replay the same level.
    /// </summary>
    public void OnLevelEnd()
    {
        int index = LevelManager.inst.selectLevel;
        var record = currRecord;
        CalcAndWriteRecord(record);

        if (currPlayPass.mode == PM_PASS_DIFF)
        {
            // Example: a level with complexity tryCount 5 allows a streak of 15 losses. With
            // passCount 10, a record with 4 full wins that reaches 15 losses resets the streak and
            // raises _tryCountDiffMode to 1; 1 + 4 is under 10, so the level replays. Reaching 10
            // full wins always passes.
            int levelTryBigCount = LevelManager.inst.selectLevelData.complexity.tryCount + 10;
            int tryCount = currPlayPass.passCount;
            if (record.fullWins >= tryCount || record.tryCount >= levelTryBigCount)
            {
                record.tryCount = 0;
                _tryCountDiffMode++;

                int sumTry = _tryCountDiffMode + record.fullWins;
                if (sumTry >= tryCount)
                {
                    _tryCountDiffMode = 0;
                    if (CheckPassCompleteAndGotoGraph(index))
                        return;
                }
            }
        }
        else if (currPlayPass.mode == PM_PASS)
        {
            // Counts every game, won or lost.
            if (record.playCount >= currPlayPass.passCount)
            {
                if (CheckPassCompleteAndGotoGraph(index))
                    return;
            }
        }

        UIBotController.inst.GotoScene("Bot");
    }

    /// <summary>
    /// At levelEnd it stops and saves the pass and opens the graph scene; otherwise it selects the
    /// next level and its record, and the caller reloads the Bot scene.
    /// </summary>
    private bool CheckPassCompleteAndGotoGraph(int levelIndex)
    {
        if (levelIndex == currPlayPass.levelEnd)
        {
            Stop();
            UIBotController.inst.GotoScene("BotGraph");
            return true;
        }
        LevelManager.inst.selectLevel++;
        currRecord = currPlayPass.GetRecord(LevelManager.inst.selectLevel);
        return false;
    }

    public List<PlayPass> GetAllPasses()
    {
        return _fileRecords.passes;
    }

    /// <summary>
    /// Linear search that returns the first pass with that version, or null.
    /// </summary>
    public PlayPass GetPass(int version)
    {
        foreach(var p in _fileRecords.passes)
        {
            if (p.version == version)
                return p;
        }
        return null;
    }

    public void RemovePass(PlayPass pass)
    {
        _fileRecords.passes.Remove(pass);
        Save();
    }

    /// <summary>
    /// A missing or empty file keeps the empty defaults; otherwise currPlayPass becomes a
    /// settings-only clone of the last stored pass, so its version names the newest run.
    /// </summary>
    private void LoadFromFile()
    {
        if (!File.Exists(_filePath))
            return;

        string data = File.ReadAllText(_filePath);
        if (!string.IsNullOrEmpty(data))
            _fileRecords = JsonUtility.FromJson<FileRecords>(data);

        if (_fileRecords.passes.Count > 0)
            currPlayPass = _fileRecords.passes[_fileRecords.passes.Count - 1].Clone();
    }

    /// <summary>
    /// Overwrites the whole file with every pass and the user pass.
    /// </summary>
    private void SaveToFile()
    {
        string data = JsonUtility.ToJson(_fileRecords);
        File.WriteAllText(_filePath, data);
    }

    public void Save()
    {
        SaveToFile();
    }
}
