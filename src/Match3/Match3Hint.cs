/*
 * Shows a move hint after the player has been idle. CheckHint picks a match from the algorithm,
 * preferring Super, Bomb, HLine and VLine bonuses before a random one. It stores the check cell
 * first, then the match indexes, in _hintIters. While a hint is held, CheckHint re-verifies it by
 * swapping the first two cells. LateUpdate counts time only while the logic is enabled and idle,
 * then shows the hint when Params.inst.hintTime is reached. Steps and field mixes clear the hint,
 * while a jewel selection only resets the timer and effects.
 */
using Fx;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Match3
{
    public class Match3Hint : MonoBehaviour
    {
        GameField gf;
        Match3Logic logic;

        float _timer = 0;

        /// <summary>
        /// The first two entries are the cells ShowHint animates as a move, and later entries are
        /// rotated; a single entry is only scaled.
        /// </summary>
        List<int> _hintIters = new List<int>();

        /// <summary>
        /// The last chosen match; StopHint does not reset it.
        /// </summary>
        public MatchResult hintInfo { get; private set; }


        void Awake()
        {
            logic = GetComponent<Match3Logic>();
            gf = GetComponent<GameField>();
        }

        void OnEnable()
        {
            if (logic)
            {
                logic.OnStepEvent += StopHint;
                logic.PreMixFieldEvent += StopHint;
                logic.OnSelectJewelEvent += OnSelectJewel;
                // Registered with int.MaxValue as its priority argument, while the bot registers
                // with 50.
                logic.CompleteAllActionEvent.AddListener(OnCompleteAllAction, int.MaxValue);
            }
        }

        void OnDisable()
        {
            if (logic)
            {
                logic.OnStepEvent -= StopHint;
                logic.PreMixFieldEvent -= StopHint;
                logic.OnSelectJewelEvent -= OnSelectJewel;
                logic.CompleteAllActionEvent.RemoveListener(OnCompleteAllAction);
            }
        }

        void Start()
        {
            CheckHint();
        }

        void LateUpdate()
        {
            if (!enabled) return;
            if (!logic) return;

            if (logic.haveActions) return;
            if (!logic.enabled) return;

            _timer += Time.deltaTime;
            if (_timer >= Params.inst.hintTime)
            {
                _timer = 0;
                ShowHint();
            }

        }

        void OnCompleteAllAction()
        {
            CheckHint();
        }

        void OnSelectJewel(int itr)
        {
            _timer = 0;
            ResetFx();
        }

        bool CheckHint()
        {
            // With no hint held, a new one is chosen; with one held, it is re-checked unless a
            // tutorial step is showing.
            if (_hintIters.Count == 0)
            {
                var hints = logic.algorithm.SearchMatchList();
                if (hints.Count > 0)
                {
                    hintInfo = GetHintByBonus(hints, BonusType.Super);
                    if (hintInfo != null)
                    {   TutorialMan.inst.Notify(TutorialMan.Event.HaveComboSuper);
                    }
                    if (hintInfo == null) hintInfo = GetHintByBonus(hints, BonusType.Bomb);
                    if (hintInfo == null) hintInfo = GetHintByBonus(hints, BonusType.HLine);
                    if (hintInfo == null) hintInfo = GetHintByBonus(hints, BonusType.VLine);
                    if (hintInfo == null) hintInfo = hints[UnityEngine.Random.Range(0, hints.Count)];
                    if (hintInfo != null && _hintIters.Count == 0)
                    {
                        _hintIters.Insert(0, hintInfo.checkItr);
                        _hintIters.AddRange(hintInfo.indexes);
                    }
                }
            }
            else if (_hintIters.Count >= 2 && !TutorialMan.inst.haveShowingStep)
            {
                var ci = _hintIters[1];
                var pi = _hintIters[0];
                // Swaps entry 1 with entry 0 to confirm the held hint still makes a match.
                var r = logic.algorithm.SwapAndCheckIndexesCur(gf.field.ItrToIndex(ci), gf.field.ItrToIndex(pi));
                if (!r.isMatch)
                {
                    Debug.LogError("Hint not valid!");
                    StopHint();
                    // After StopHint the list is empty, so this recursion takes the search branch
                    // and ends.
                    return CheckHint();
                }
            }

            return _hintIters.Count > 0;

        }

        /// <summary>
        /// Reused across calls so that GetHintByBonus does not allocate a new list.
        /// </summary>
        List<MatchResult> helperList = new List<MatchResult>();
        MatchResult GetHintByBonus(List<MatchResult> hints, BonusType bonusType)
        {
            helperList.Clear();
            foreach (var mr in hints)
            {
                if (mr.bonusType == bonusType)
                    helperList.Add(mr);
            }

            if (helperList.Count > 0)
                return helperList[UnityEngine.Random.Range(0, helperList.Count)];

            return null;
        }


        void StopHint()
        {
            ResetFx();
            _timer = 0;
            _hintIters.Clear();
        }


        void ShowHint()
        {
            if (CheckHint())
            {
                if (_hintIters.Count == 1)
                {
                    // показать на элементе
                    var j = gf.GetJewel(_hintIters[0]);
                    if (j)
                    {
                        FxManager.ShowHintScale(j.gameObject);
                    }
                }
                else
                {
                    var j1 = gf.GetJewel(_hintIters[0]);
                    var j2 = gf.GetJewel(_hintIters[1]);
                    if (j1 && j2)
                    {
                        FxManager.ShowHintMove(j1.gameObject, j2.gameObject);
                    }
                    else return;

                    for (int i = 2; i < _hintIters.Count; i++)
                    {
                            var j3 = gf.GetJewel(_hintIters[i]);
                            if (j3)
                            {
                                FxManager.ShowHintRotate(j3.gameObject);
                            }
                    }
                }

                return;
            }
        }

        void ResetFx()
        {
            // If any hint cell is locked, no effect is cleared.
            if (_hintIters.Count > 0)
            {
                foreach (var itr in _hintIters)
                {
                    if (gf.field.IsLock(itr)) return;
                }
                foreach (var itr in _hintIters)
                {
                    var j = gf.GetJewel(itr);
                    if (j != null)
                        FxManager.DoneFx(j.gameObject);
                }
            }
        }

        // для обучения
        public void ShowHint(List<int> iters)
        {
            // Replaces any current hint with the given cells and shows them at once; a list of one
            // cell is scaled in place.
            StopHint();
            _hintIters.Clear();
            _hintIters.AddRange(iters);
            ShowHint();
        }

        // для обучения
        void StopHintItr(int itr)
        {
            // Clears the hint only if the given cell is part of it.
            if (_hintIters.IndexOf(itr) >= 0)
            {
                StopHint();
            }
        }


        void EndGame()
        {
            // Disabling stops LateUpdate's timer.
            enabled = false;
            StopHint();
        }

        void Pause(bool pause)
        {
            // Pausing disables the component, so the idle timer stops advancing.
            enabled = !pause;
        }

        void ResumeGame()
        {
            StopHint();
        }

    }
}
