/*
 * Plays a match-3 level automatically. On Start it turns the level's requirements into LevelReq
 * entries, then starts or disables itself depending on BotStaistic. Each move (StepBot) runs on
 * start and again whenever the logic reports that all actions are complete or the game resumes. A
 * move gathers the algorithm's possible matches plus synthetic super-bonus swaps and expands each
 * into a Step listing the cells it would affect, including cells hit by bonus jewels. It scores
 * each Step with CalcBenefit and applies one by selecting its two jewels. After the pre-end-game
 * event, the next completion either buys extra steps (mode 1, at most _tryCountBuySteps times) or
 * reports the level end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Match3
#region using region
{
#endregion
    

    public class Match3Bot : MonoBehaviour
    {
        #region class_pole

        private Field field;
        private GameField gf;
        private Algorithm algorithm;
        private Match3Logic logic;
        /// <summary>
        /// Set by OnEndGameHandler; while true, the next completion ends the level or buys steps
        /// instead of playing a move.
        /// </summary>
        private bool _canRestartLevel;

        /// <summary>
        /// Number of step purchases made so far, compared against _tryCountBuySteps.
        /// </summary>
        private int _countBuySteps;
        /// <summary>
        /// Refreshed in StepBot only when a DiggerLogic component is present; _tileNotBlankCount is
        /// set once in Start.
        /// </summary>
        private int _tileBoxCount;
        private int _tileNotBlankCount;

        /// <summary>
        /// Share of Box cells among non-blocked cells, or 0 when there are none; for example, 20
        /// Box cells out of 80 gives 0.25.
        /// </summary>
        public float percentBoxTile
            => _tileNotBlankCount > 0 ? (float) _tileBoxCount / _tileNotBlankCount : 0;
        
        /// <summary>
        /// One level Requirement can produce several entries (for example Freeze and Freeze2), and
        /// all of them share the same Requirement object.
        /// </summary>
        private List<LevelReq> _requirements = new List<LevelReq>();

        /// <summary>
        /// Rebuilt on every StepBot call.
        /// </summary>
        private List<Step> _steps = new List<Step>();
        /// <summary>
        /// Cells that currently satisfy an unfinished requirement, collected by CollectReqIters;
        /// _jdIters holds the cells with JewelDown type.
        /// </summary>
        private List<int> _reqIters = new List<int>();
        private List<int> _jdIters = new List<int>();
        private int _tryCountBuySteps = 3;

        /// <summary>
        /// Chance that StepBot picks the best-scored step rather than a random one: at 0 the pick
        /// is always random, and near 1 it is almost always the best.
        /// </summary>
        public float botDif = 1;

        #endregion
        #region accessor

        /// <summary>
        /// A target is described by jewelType (-1 means no jewel type), by flag, or by isSpecial or
        /// isBug.
        /// </summary>
        class LevelReq
        {
            public Requirement requirement;
            public CellFlag flag;
            public bool isSpecial;
            public bool isBug;
            public int jewelType = -1;

            public LevelReq(Requirement req)
            {
                requirement = req;
            }
        }

        /// <summary>
        /// One affected cell, and whether it is reached by the match itself (Normal) or by a bonus
        /// blast (Bonus).
        /// </summary>
        class ItrData
        {
            public MatchType matchType;
            public int itr = -1;
            public ItrData()
            {
            }
        }


        /// <summary>
        /// A candidate swap of itrFirst and itrSecond. The indexes set dedupes the cells in iters
        /// and also any neighbours already scored by CalcBenefit.
        /// </summary>
        class Step
        {
            public MatchResult matchResult;
            public float benefit;
            public HashSet<int> indexes = new HashSet<int>();
            public List<ItrData> iters = new List<ItrData>();
            public int itrFirst = -1;
            public int itrSecond = -1;
            public Step()
            {

            }
        }
        delegate bool CheckRequirementDelegate(int itr, LevelReq req);
        #endregion
        #region mono
        void Awake()
        {
            gf = GetComponent<GameField>();
            algorithm = gf.algorithm;
            logic = gf.m3Logic;
            field = gf.field;

        }

        private void OnEnable()
        {
            logic.CompleteAllActionEvent.AddListener(OnCompleteAllActionHandler, 50);
            logic.PreEndGameEvent += OnEndGameHandler;
            logic.ResumeGameEvent += OnCompleteAllActionHandler; // фикс, когда идет супер бонус

        }

        private void OnDisable()
        {
            logic.CompleteAllActionEvent.RemoveListener(OnCompleteAllActionHandler);
            logic.PreEndGameEvent -= OnEndGameHandler;
            logic.ResumeGameEvent -= OnCompleteAllActionHandler;
        }

        void Start()
        {
            
            // Requirements must exist before StartBot, because StartBot immediately plays a move
            // that scores against them.
            CreateLevelRequirements();
            if (BotStaistic.inst.isPlayBot)
                StartBot();
            else
                StopBot();

            // Counted after StartBot has already run the first StepBot, so percentBoxTile is still
            // 0 during that first move.
            _tileNotBlankCount = gf.field.GetIndexesNotBlock().Count;
        }

        /// <summary>
        /// Interpolates complexity from min to value by diff. For example, min 0.2, value 0.8 and
        /// diff 0.5 give 0.5. Mathf.Lerp clamps diff to 0..1, and with tryCount of 1 or less the
        /// maximum is used.
        /// </summary>
        private void SetComplexityLevel(float diff)
        {

            var ldata = LevelManager.inst.selectLevelData;

            var coplData = ldata.complexity;
            var complexityTryCont = coplData.tryCount;
            var minGfComplexity = coplData.min;
            var maxGfComplexity = coplData.value;

            if (complexityTryCont > 1)
            {
                gf.complexity = Mathf.Lerp(minGfComplexity, maxGfComplexity, diff);
            }
            else
            {
                gf.complexity = maxGfComplexity;
            }
        }

        /// <summary>
        /// The first matching substring wins, and a statName that matches no branch adds nothing.
        /// </summary>
        private void CreateLevelRequirements()
        {
            foreach (var vr in Level.current.requirements)
            {
                if (vr.statName.Contains("t_matchElem"))
                {
                    // Reads the character just after "t_matchElem" as the jewel type, so
                    // "t_matchElem3" gives 3; int.Parse throws if that character is not a digit.
                    int jw = int.Parse("" + vr.statName[11]);
                    _requirements.Add(new LevelReq(vr) {jewelType = jw});
                }

                else if (vr.statName.Contains("t_matchFreeze"))
                {
                    _requirements.Add(new LevelReq(vr) {flag =  CellFlag.Freeze});
                    _requirements.Add(new LevelReq(vr) {flag = CellFlag.Freeze2});
                }

                else if (vr.statName.Contains("t_matchUnder"))
                {
                    _requirements.Add(new LevelReq(vr) {flag = CellFlag.Backing});
                    _requirements.Add(new LevelReq(vr) {flag = CellFlag.Backing2});
                    
                }

                else if (vr.statName.Contains("t_box"))
                {
                    _requirements.Add(new LevelReq(vr) {flag = CellFlag.Box});
                    _requirements.Add(new LevelReq(vr) {flag = CellFlag.Box2});
                    
                }

                else if (vr.statName.Contains("t_matchBrick"))
                {

                    _requirements.Add(new LevelReq(vr) {jewelType = Algorithm.JEWEL_BRICK_TYPE});
                    _requirements.Add(new LevelReq(vr) {jewelType = Algorithm.JEWEL_BRICK2_TYPE});
                    _requirements.Add(new LevelReq(vr) {jewelType = Algorithm.JEWEL_BRICK3_TYPE});
                }
                else if (vr.statName.Contains("t_bag"))
                {
                    _requirements.Add(new LevelReq(vr) {isBug = true});
                }
                else if (vr.statName.Contains("t_special"))
                {
                    _requirements.Add(new LevelReq(vr) {isSpecial = true});
                }
                else if (vr.statName.Contains("t_downElem"))
                {
                    _requirements.Add(new LevelReq(vr) {jewelType = Algorithm.JEWEL_DOWN_TYPE});
                }
            }
        }

        #endregion

        #region BOT

        /// <summary>
        /// Mode 2 derives complexity from the record's try count, and other modes from levelDiff.
        /// The first move is then played at once.
        /// </summary>
        public void StartBot()
        {
            enabled = true;
            if (BotStaistic.inst.currPlayPass.mode == 2)
            {
                gf.complexity = gf.CalcComplexityLevel(BotStaistic.inst.currRecord.tryCount);
            }
            else
            {
                SetComplexityLevel(BotStaistic.inst.currPlayPass.levelDiff);
            }

            StepBot();
        }

        public void StopBot()
        {
            enabled = false;
        }

        /// <summary>
        /// Does nothing while disabled. After the end-game event it either buys steps or ends the
        /// level; otherwise it plays the next move.
        /// </summary>
        void OnCompleteAllActionHandler()
        {
            if (!enabled) return;
            if (_canRestartLevel)
            {
                if (BotStaistic.inst.currPlayPass.mode == 1)
                    if (!Level.current.isCompleteAllReq)
                        if (_countBuySteps < _tryCountBuySteps)
                        {
                            _countBuySteps++;
                            _canRestartLevel = false;
                            // Time.timeScale is saved and restored so that the AddAdditionalSteps
                            // call leaves it unchanged.
                            var tempTimeScale = UnityEngine.Time.timeScale;
                            Level.current.AddAdditionalSteps();
                            UnityEngine.Time.timeScale = tempTimeScale;
                            // With _canRestartLevel cleared, later completions go back to playing
                            // moves.
                            return;
                        }


                // Reached when the mode is not 1, all requirements are complete, or the purchases
                // are used up.
                BotStaistic.inst.OnLevelEnd();
            }

            else
            {
                StepBot();
            }
        }

        void StepBot()
        {
            // Hides any tutorial steps being shown, one at a time, before the move.
            while (TutorialMan.inst.haveShowingStep)
            {
                TutorialMan.inst.HideCurStep();
            }
            
            _steps.Clear();
            
            var listMatch = algorithm.SearchMatchList();
            // Only logged; super-bonus swaps can still produce steps.
            if (listMatch.Count == 0)
                UnityEngine.Debug.LogError("Bot.StepBot listMatch.Count == 0");


            // Super-bonus results are appended to the same list, so they become Steps alongside
            // ordinary matches.
            CollectResultsBySuperBonus(listMatch);
            CollectStepsByMatchResults(_steps, listMatch);
            CollectReqIters();

            if (GetComponent<DiggerLogic>() != null)
            {
                _tileBoxCount = gf.field.GetIndexesByState(CellFlag.Box).Count;
            }

            if (_steps.Count > 0)
            {

                Step stepMax = null;
                // Because of the >= comparison, a later step with equal benefit wins a tie.
                if (botDif > UnityEngine.Random.value)
                {
                    foreach (var st in _steps)
                    {
                        CalcBenefit(st);
                        if (stepMax == null || st.benefit >= stepMax.benefit)
                        {
                            stepMax = st;
                        }
                    }
                }
                else
                {
                    Debug.Log("bot: Random step");
                    stepMax = _steps[UnityEngine.Random.Range(0, _steps.Count)];
                }

                ApplyStep(stepMax);

            }
            else
            {
                UnityEngine.Debug.LogError("Bot.StepsCount == 0");
            }
        }

        /// <summary>
        /// The base score is the number of affected cells. Each cell then adds bonuses for
        /// requirements, position, nearby requirement and JewelDown cells, boxes, bricks and
        /// freeze, and for a non-frozen Normal cell its neighbours are scored as well.
        /// </summary>
        void CalcBenefit(Step step)
        {
            // Box weight grows with the share of Box cells: a share of 0 gives 1, 0.25 gives 15.5,
            // and 0.5 or more gives 30, since Lerp clamps.
            var addBenefitToTile =
                Mathf.Lerp(1, 30, percentBoxTile / 0.5f);
            
            step.benefit = step.iters.Count * 1f;
            Index idx = new Index();
            foreach (var m in step.iters)
            {
                var itr = m.itr;
                idx = field.ItrToIndex(itr, idx);

                if (IsRequirement(itr, ChackRequirement))
                {
                    step.benefit += 20;
                }

                // Adds 1 when j is greater than half of field.cols.
                if (idx.j > field.cols / 2)
                {
                    step.benefit += 1;
                }

                var otherIdx = new Index();
                // Adds 1 for each requirement cell within one step in i and j, the cell itself
                // included.
                foreach (var r in _reqIters)
                {
                    otherIdx = field.ItrToIndex(r, otherIdx);
                    if (Math.Abs(idx.i - otherIdx.i) <= 1 && Math.Abs(idx.j - otherIdx.j) <= 1)
                    {
                        step.benefit += 1;
                    }
                }

                // Adds 20 for each JewelDown cell with the same i and a smaller j.
                foreach (var r in _jdIters)
                {
                    otherIdx = field.ItrToIndex(r, otherIdx);
                    if (idx.i == otherIdx.i)
                    {
                        if (idx.j > otherIdx.j)
                            step.benefit += 20;
                    }
                }

                if (field.IsState(itr, CellFlag.Box))
                {
                    step.benefit += addBenefitToTile;
                    // A Box cell scores only its tile weight; the remaining checks are skipped.
                    continue;
                }

                if (algorithm.IsJewelBrick(itr))
                {
                    step.benefit += 1;
                }

                if (field.IsFreeze(itr))
                {
                    step.benefit += 20;
                }

                if (m.matchType == MatchType.Normal)
                {
                    if (!field.IsFreeze(itr))
                    {
                        var ng = field.GetNext(itr);
                        foreach (var n in ng)
                        {
                            // Add fails for cells already in the match or already scored as a
                            // neighbour, so each neighbour counts at most once per step.
                            if (!step.indexes.Add(n)) continue;
                            
                            if (IsRequirement(n, ChackRequirementNext))
                            {
                                step.benefit += 20;
                            }

                            if (field.IsState(n, CellFlag.Box))
                            {
                                if (!field.IsBlank(n))
                                {
                                    step.benefit += addBenefitToTile;
                                }
                            }
                            else if (field.IsState(n, CellFlag.Wood))
                            {
                                step.benefit += 1;
                            }
                            else if (algorithm.IsJewelBrick(n))
                            {
                                step.benefit += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unfinished requirements only. A Box cell matches only an entry whose flag is exactly Box
        /// (Box2 entries are skipped); other cells are tested with func.
        /// </summary>
        bool IsRequirement(int itr, CheckRequirementDelegate func)
        {
            bool isTileBox = gf.field.IsState(itr, CellFlag.Box);
            foreach (var req in _requirements)
            {
                if (req.requirement.isComplete) continue;
                if (isTileBox)
                {
                    if (req.flag == CellFlag.Box) return true;
                    continue;
                }

                if (func(itr, req))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For matchable cells, checks the jewel type, the flag, or the special and ladybug
        /// properties of the jewel. An unmatchable cell only satisfies a Box requirement.
        /// </summary>
        bool ChackRequirement(int itr, LevelReq req)
        {
            if (gf.field.CanMatchCell(itr))
            {
                if (req.jewelType >= 0)
                {
                    return req.jewelType == gf.field.GetType(itr);
                }

                if (req.flag != CellFlag.None)
                {
                    return gf.field.IsState(itr, req.flag);
                }

                var jewel = gf.GetJewel(itr);
                if (jewel)
                {
                    if (req.isSpecial) return jewel.isSpecial;
                    if (req.isBug) return jewel.isLadybug;
                }
            }
            else
            {
                if (req.flag == CellFlag.Box)
                {
                    return gf.field.IsState(itr, req.flag);
                }

            }

            return false;
        }

        /// <summary>
        /// For neighbours, only Box requirements and brick-type requirements count, and any brick
        /// type satisfies a brick requirement.
        /// </summary>
        bool ChackRequirementNext(int itr, LevelReq req)
        {
            if (req.flag == CellFlag.Box)
            {
                return gf.field.IsState(itr, req.flag);
            }

            if (Algorithm.IsJewelBrickType(req.jewelType))
            {
                return Algorithm.IsJewelBrickType(field.GetType(itr));
            }

            return false;
        }

        /// <summary>
        /// Scans every cell from last to first.
        /// </summary>
        void CollectReqIters()
        {
            _reqIters.Clear();
            for (var i = gf.field.numCells - 1; i >= 0; i--)
            {
                if (IsRequirement(i, ChackRequirement))
                {
                    _reqIters.Add(i);
                }
            }

            _jdIters.Clear();
            field.GetIndexesByType((int) JewelType.JewelDown, _jdIters);
        }

        
        /// <summary>
        /// For each usable Super jewel, adds one synthetic MatchResult per neighbour jewel type
        /// that is not down or brick. Its indexes are all cells of that type. typesFounded is
        /// shared across all Super jewels, so each type is added once.
        /// </summary>
        void CollectResultsBySuperBonus(List<MatchResult> listMatch)
        {
            gf.analize.CalcTypes();
            var superTypes = gf.analize.typeIters[(int) JewelType.Super];
            if (superTypes.Count == 0) return;

            var typesFounded = new HashSet<int>();
            foreach (int itr in superTypes)
            {
                if (!gf.field.CanUseCell(itr)) continue;
                var list = gf.field.GetNext(itr);
                foreach (var n in list)
                {
                    if (!gf.field.CanUseCell(n)) continue;
                    if (algorithm.IsJewelDownOrBrick(n)) continue;
                    if (typesFounded.Add(gf.field.GetType(n)))
                    {
                        var mr = new MatchResult();
                        mr.checkItr = itr;
                        mr.pairItr = n;
                        mr.indexes = gf.field.GetIndexesByType(gf.field.GetType(n));

                        listMatch.Add(mr);
                    }
                }
            }
        }
        
        /// <summary>
        /// Mutates each MatchResult: the pair cell is removed from indexes and the check cell
        /// added. Because iters grows while it is walked by index, bonus jewels hit by a blast also
        /// chain their own blasts.
        /// </summary>
        void CollectStepsByMatchResults(List<Step> listSteps, List<MatchResult> listMatch)
        {
            foreach (var m in listMatch)
            {
                var step = new Step();
                listSteps.Add(step);

                step.matchResult = m;
                step.itrFirst = m.checkItr;
                step.itrSecond = m.pairItr;

                m.indexes.Remove(m.pairItr);
                m.indexes.Add(m.checkItr);

                foreach (var i in m.indexes)
                {
                    step.indexes.Add(i);
                    step.iters.Add(new ItrData() {itr = i, matchType = MatchType.Normal});
                }

                for (var i = 0; i < step.iters.Count; i++)
                {
                    var itr = step.iters[i].itr;
                    var jewel = gf.GetJewel(itr);
                    if (jewel)
                    {
                        if (jewel.isBonus)
                        {
                            if (jewel.bonusType == BonusType.HLine)
                            {
                                var idx = gf.field.ItrToIndex(itr);
                                // Walks i from 0 to cols, keeping j fixed.
                                idx.i = 0;
                                while (idx.i < gf.field.cols)
                                {
                                    var itr2 = gf.field.IndexToItr(idx);
                                    if (!gf.field.IsBlank(itr2))
                                        if (gf.field.CanMatchCell(itr2) || gf.field.IsState(itr2, CellFlag.Box))
                                            if (step.indexes.Add(itr2))
                                                step.iters.Add(new ItrData()
                                                    {itr = itr2, matchType = MatchType.Bonus});

                                    idx.i++;
                                }
                            }
                            else if (jewel.bonusType == BonusType.VLine)
                            {
                                var idx = gf.field.ItrToIndex(itr);
                                // Walks j from 0 to rows, keeping i fixed.
                                idx.j = 0;
                                while (idx.j < gf.field.rows)
                                {
                                    var itr2 = gf.field.IndexToItr(idx);
                                    if (!gf.field.IsBlank(itr2))
                                        if (gf.field.CanMatchCell(itr2) || gf.field.IsState(itr2, CellFlag.Box))
                                        {
                                            if (step.indexes.Add(itr2))
                                                step.iters.Add(new ItrData()
                                                    {itr = itr2, matchType = MatchType.Bonus});
                                        }

                                    idx.j++;
                                }
                            }
                            else if (jewel.bonusType == BonusType.Bomb)
                            {
                                var idx = gf.field.ItrToIndex(itr);
                                // Cells around the bomb from GetNextQuad with size 3; only
                                // non-blank cells that can match or hold a Box are added.
                                var list = gf.field.GetNextQuad(idx, 3);
                                foreach (var itr2 in list)
                                {
                                    if (!gf.field.IsBlank(itr2))
                                        if (gf.field.CanMatchCell(itr2) || gf.field.IsState(itr2, CellFlag.Box))
                                            if (step.indexes.Add(itr2))
                                                step.iters.Add(new ItrData()
                                                    {itr = itr2, matchType = MatchType.Bonus});
                                }
                            }
                        }
                    }
                }
            }
        }

        void OnEndGameHandler()
        {
            _canRestartLevel = true;
        }

        /// <summary>
        /// Selecting the two jewels in turn through the logic performs the swap.
        /// </summary>
        void ApplyStep(Step step)
        {
            var i1 = field.ItrToIndex(step.itrFirst);
            var i2 = field.ItrToIndex(step.itrSecond);
            logic.SelectJewel(i1);
            logic.SelectJewel(i2);
            UnityEngine.Debug.LogFormat("Bot step - benefit:{0}  count:{1}", step.benefit,
                step.matchResult.indexes.Count);
        }

        #endregion
    }
}
