/*
 * Runs the rules of a match-three board as a Unity component. Player taps become swaps, finished
 * animations trigger match checks, and bonus blasts, falls and refills follow from them. All
 * animated work is kept as JewelAction objects in one queue, and Update advances that queue every
 * frame. Update then sends each finished action through OnCompleteAction, drains the deferred
 * match set and the bonus list, and refills empty columns. When the queue has just emptied, it
 * raises the completion events and reshuffles the board if the analysis reports a comboCount of
 * zero. A cell lock on the field marks a cell that an action in flight owns: code that moves or
 * destroys a piece checks and sets the lock, and the action's completion clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Match3
{
    /// <summary>
    /// Логика игры "три в ряд"
    /// </summary>
	public class Match3Logic : MonoBehaviour
	{
		/// <summary>
		/// Stored flag behind isDynamic. Awake sets it to true.
		/// </summary>
		private bool _isDynamic;
        /// <summary>
        /// Reads true only while the stored flag is set and the queue holds no CompleteAction,
        /// DestroyJewelAction or MixFieldAction. isActiveField uses it to let the player act while
        /// pieces are only falling.
        /// </summary>
        public bool isDynamic
        {
            get
            {
                return _isDynamic && !IsHaveSpetialAction();
            }
            set
            {
                _isDynamic = value;
            }
        }

        /// <summary>
        /// Gates player input and the handling of finished non-fall actions. Pause makes it false
        /// by disabling the component. While a tutorial step is showing, the field is active only
        /// with an empty queue. Otherwise it is active when the queue is empty or when isDynamic
        /// holds. For example, during plain falls the player can still select pieces.
        /// </summary>
        public bool isActiveField
        {
            get
            {
                // нельзя двигать ничего пока идет обучение(включая маны)
                if (TutorialMan.inst && TutorialMan.inst.haveShowingStep)
                    return enabled && !haveActions;

                return enabled && (isDynamic || !haveActions);
            }
        }
        /// <summary>
        /// Awake replaces any assigned value with the GameField on the same GameObject.
        /// </summary>
        public GameField gf = null;

        /// <summary>
        /// Taken from gf.field in Awake. Every cell lock, type and index conversion in this class
        /// goes through it.
        /// </summary>
        private Field field = null;
        /// <summary>
        /// Индекс выделенного элемента
        /// </summary>
        private Index indexSelect = null;
        /// <summary>
        /// When it is null, GetSpecialJewel never spawns garbage pieces.
        /// </summary>
        public GarbageJewelLogic garbageLogic = null;
        /// <summary>
        /// A public delegate field rather than an event. FallJewel invokes it with the source
        /// cell's iterator before the piece leaves that cell.
        /// </summary>
        public Action<int> FallJewelEvent = (a) => { };
        /// <summary>
        /// Each event starts with an empty handler, so the bare invocations in this class need no
        /// null check.
        /// </summary>
        public event Action PreMixFieldEvent = () => { };
        public event Action PreEndGameEvent = () => { };
        public event Action ResumeGameEvent = () => { };
        public event Action<int> OnSelectJewelEvent = (a) => { };
        public event Action<int> ReleaseCellEvent = (a) => { };
        public event Action<int> MatchJewelEvent = (a) => { };
        /// <summary>
        /// Событие конца игры.
        /// </summary>
        public event Action EndGameEvent = () => { };
        /// <summary>
        /// Raised through OnStep after a forward swap that matched and after a successful item use.
        /// </summary>
        public event Action OnStepEvent = () => { };
        /// <summary>
        /// Событие на перестановку двух элементов(после ее окончания)
        /// </summary>
        public event Action<int, int> SwapJewelEvent = (a, b) => { };
		/// <summary>
		/// Raised inside AddAction just before the action joins the queue.
		/// </summary>
		public event Action<JewelAction> OnAddJewelActionEvent = (a) =>{};
		/// <summary>
		/// Run through SafeInvokeEvent on the frame the queue drains with no deferred matches or
		/// bonuses left. It stops at the first callback that queues new work.
		/// </summary>
		public PriorityEvent PreCompleteAllActionEvent = new PriorityEvent();
		/// <summary>
		/// Run only when the analysis after the pre-complete callbacks found a non-zero comboCount.
		/// </summary>
		public PriorityEvent CompleteAllActionEvent = new PriorityEvent();
		/// <summary>
		/// Buffer that SafeInvokeEvent clears and refills with the event's callbacks on every call.
		/// </summary>
		private List<Action> _listActionsHelper = new List<Action>();

        /// <summary>
        /// One queued bonus activation: the cell and the bonus type, recorded when it is queued.
        /// Later changes to the piece's bonusType do not alter what Update applies.
        /// </summary>
        private class ApplyBonusData
        {
            public int itr;
            public BonusType bonusType;
        }
        
        /// <summary>
        /// Every other method reads gf or field, so none of them can work before this has run.
        /// GetComponent needs a GameField on the same GameObject.
        /// </summary>
        void Awake()
        {
            isDynamic = true;
            gf = GetComponent<GameField>();
            field = gf.field;
        }
        
        /// <summary>
        /// Empties the queues, the finished-action list, the deferred match set and the bonus list,
        /// drops the selection and resets the algorithm, so no stale iterator survives into a new
        /// board.
        /// </summary>
        void Reset()
        {
            _actions.Clear();
            _completeActions.Clear();
            _checkMatchList.Clear();
            _applyBonusList.Clear();
            indexSelect = null;
            algorithm.Reset();
        }

        /// <summary>
        /// Пауза.
        /// </summary>
        /// <param name="pause">true - пауза</param>
        public void Pause(bool pause)
        {
            // A disabled MonoBehaviour gets no Update, so every queued action freezes.
            // isActiveField also reads false, which makes SelectJewel ignore input.
            enabled = !pause;
        }
        
        /// <summary>
        /// The target is a list, not a set, so the same cell can be queued more than once. Update
        /// applies the entries in insertion order.
        /// </summary>
        void AddApplyBonus(int itr, BonusType bonusType)
        {
            _applyBonusList.Add(new ApplyBonusData{itr = itr, bonusType = bonusType});
        }
        
        public bool AddNextCheckMatch(int itr)
        {
            // Returns false when the cell is already waiting, because the set keeps one entry per
            // iterator.
            return _checkMatchList.Add(itr);
        }

        /// <summary>
        /// Raises only PreEndGameEvent. EndGameEvent comes from StartShiver instead.
        /// </summary>
        void EndGame()
        {
            PreEndGameEvent();
        }

        /// <summary>
        /// Returns on the first CompleteAction, DestroyJewelAction or MixFieldAction found. While
        /// one is queued, Update skips the fall sweep and the refill, and isDynamic reads false.
        /// </summary>
        bool IsHaveSpetialAction()
        {
            foreach(JewelAction act in _actions)
            {
                if (act is CompleteAction) return true;
                if (act is DestroyJewelAction) return true;
                if (act is MixFieldAction) return true;
            }
            return false;
        }


        /// <summary>
        /// Actions currently animating. haveActions is simply whether this list is non-empty.
        /// </summary>
        private List<JewelAction> _actions = new List<JewelAction>();
        /// <summary>
        /// Non-fall actions that have finished but wait here until isActiveField allows their
        /// completion to be handled.
        /// </summary>
        private List<JewelAction> _completeActions = new List<JewelAction>();
        /// <summary>
        /// Cells to re-test for matches. CheckMatchWaitIters drains the set, and only while the
        /// field is active.
        /// </summary>
        private HashSet<int> _checkMatchList = new HashSet<int>();
        /// <summary>
        /// Bonuses to fire. Update drains this list on every frame, whether or not the field is
        /// active.
        /// </summary>
        private List<ApplyBonusData> _applyBonusList = new List<ApplyBonusData>();
        /// <summary>
        /// Static scratch list that CanMixJewel passes to field.GetNext. It is shared by every
        /// instance.
        /// </summary>
        private static List<int> _helpListNextCell = new List<int>();
        public Algorithm algorithm = new Algorithm();
        public JewelDownLogic jdLogic = new JewelDownLogic();
        
        void Update()
        {
            // Snapshot taken before any processing, so the "all complete" test further down can
            // tell that the queue went from non-empty to empty during this frame.
            bool haveActionsOnFrameStart = haveActions;
            if (haveActions)
            {
                bool needCheckMatches = false;
                // The loop re-reads Count on each pass. Actions added while fall completions are
                // handled inside it get their first tick in this same frame.
                for (int inx = 0; inx < _actions.Count; ++inx)
                {
                    JewelAction act = _actions[inx];
                    act.Update(Time.deltaTime);
                    if (act.IsComplete())
                    {
                        // Decrementing after RemoveAt keeps the loop on the element that slid into
                        // the freed slot.
                        _actions.RemoveAt(inx--);
                        // A finished fall is handled at once, even when the field is inactive, so
                        // a piece can continue straight into its next fall or diagonal step
                        // without waiting a frame.
                        if (act is FallJewelsAction)
                        {
                            OnCompleteAction(act);
                            needCheckMatches = true;
                        }
                        else
                        {
                            _completeActions.Add(act);
                        }
                    }
                }

                // The other completions wait in _completeActions until the field is active. For
                // example, during a tutorial step a destroy completion waits until the queue is
                // empty.
                if (isActiveField && _completeActions.Count > 0)
                {
                    foreach (JewelAction act in _completeActions)
                    {
                        OnCompleteAction(act);
                    }
                    _completeActions.Clear();
                    needCheckMatches = true;
                }
                // Re-analyses the board after any handled completion, so matchResults and
                // comboCount describe the board as it now stands.
                if (needCheckMatches)
                {
                    gf.analize.Analize();
                }

            }


            
            // While a destroy, complete or mix action is queued, nothing falls or spawns into
            // cells that the animation still holds.
            if (!IsHaveSpetialAction())
            {
                // The full fall sweep runs only on frames that began with actions queued. A still
                // board is not rescanned.
                if (haveActionsOnFrameStart)
                {
                    CheckFallAll();
                }

                // j = -1 is the row above the board. CheckNewJewel looks down each column from
                // there, for every i from 0 to cols-1.
                Index newJewelIndex = new Index {i = 0, j = -1};
                while (newJewelIndex.i < field.cols)
                {
                    CheckNewJewel(newJewelIndex);
                    ++newJewelIndex.i;
                }
            }
            // Deferred match checks wait while the field is inactive, just like the finished
            // non-fall actions.
            if (isActiveField) CheckMatchWaitIters();

            // The loop re-reads Count on each pass. Bonus pieces hit by a line inside ApplyBonus
            // append new entries, and those fire in this same pass before the list is cleared. The
            // shared index object is safe to reuse because ApplyBonus clones it before any line
            // walks it.
            if (_applyBonusList.Count > 0)
            {
                Index index = null;
                for (int i = 0; i < _applyBonusList.Count; ++i)
                {
                    ApplyBonusData data = _applyBonusList[i];
                    index = field.ItrToIndex(data.itr, index);
                    ApplyBonus(index, data.bonusType);
                }
                _applyBonusList.Clear();
            }

			// All work counts as complete only when the queue emptied during this frame and the
			// deferred match set and the bonus list are both empty.
			bool checkAllComplete = haveActionsOnFrameStart && !haveActions;
			checkAllComplete &= _checkMatchList.Count == 0;
			checkAllComplete &= _applyBonusList.Count == 0;
			
			if (checkAllComplete)
			{
				SafeInvokeEvent(PreCompleteAllActionEvent);
				// A pre-complete callback may have queued actions. In that case the check is
				// skipped, and it runs again on the frame those actions finish.
				if(!haveActions)
				{
					gf.analize.Analize();

					// A comboCount of zero leads straight to a reshuffle. Otherwise the completion
					// callbacks get their turn first.
					if (gf.analize.comboCount == 0)
                	{
						MixField();
                	}
					else
					{
						SafeInvokeEvent(CompleteAllActionEvent);
						// The analysis is not re-run here, so comboCount differs from the earlier
						// value only if a callback changed it. A reshuffle also needs the
						// callbacks to have queued nothing.
						if(!haveActions && gf.analize.comboCount == 0)
						{
							MixField();
						}
					}
				}
			}
        }
        /// <summary>
        /// Handles the deferred match set in batches. In each batch, bonus-forming matches are
        /// resolved first, so they claim their cells before any plain match in the same batch runs.
        /// Then every cell is checked for a plain match. Copying the batch and clearing the set
        /// lets any cells added during the batch form the next round of the do-while.
        /// </summary>
        void CheckMatchWaitIters()
        {
            if (_checkMatchList.Count == 0) return;
            var checkMatchHelper = new List<int>();
            do
            {
                checkMatchHelper.AddRange(_checkMatchList);
                _checkMatchList.Clear();
                foreach (int itr in checkMatchHelper)
                {
                    MatchResult result = algorithm._CheckMatch(field.ItrToIndex(itr, null), true);
                    if (result.isBonus)
                    {
                        OnMatchJewels(result);
                    }
                }
                
                foreach (int itr in checkMatchHelper)
                {
                    CheckMatch(field.ItrToIndex(itr, null));
                }
                
                checkMatchHelper.Clear();
            } while (_checkMatchList.Count > 0);
        }

		/// <summary>
		/// Runs the callbacks in the order the PriorityEvent hands them over. The loop stops after
		/// the first callback that leaves actions queued. The callbacks after it are not run on
		/// this drain and only get a chance on a later one.
		/// </summary>
		void SafeInvokeEvent(PriorityEvent priorityEvent)
		{
			_listActionsHelper.Clear();
			priorityEvent.GetAllCallback(_listActionsHelper);
			foreach(Action callback in _listActionsHelper)
			{
				callback();
				//если что то добавило анимации - прерываемся
				//специально тут не проверяем была ли анимация до запуска колбека.
				//вполне вероятно что анимации не было, а все потому что колбек возвращает ход
				//который со временем все равно завершится, и мы перейдем к генерации следующего хода
				if (haveActions)
					break;
			}
		}

        #region Bonus

        #region Random
        /// <summary>
        /// Добавляем бонус в случайный элемент, с задержкой.
        /// </summary>
        public void AddBonusByDelay(BonusType bt, float delay, Vector3 from)
        {
            // The coroutine runs on this component. Pause only disables the component, which does
            // not stop a running coroutine, so the bonus can still land while paused.
            StartCoroutine(_AddBonusByDelay(bt, delay, from));
        }
        /// <summary>
        /// Picks the target only after the delay, so the choice reflects the board at that moment.
        /// It skips cells that belong to the current match results.
        /// </summary>
        IEnumerator _AddBonusByDelay(BonusType bt, float delay, Vector3 from)
        {
            yield return new WaitForSeconds(delay);
            int itr = GetRandomValidJewelItr(true);
            // -1 means no eligible piece exists, and the bonus is dropped without any effect.
            if (itr == -1) yield break;
            Jewel jewel = gf.GetJewel(itr);
            // Provisional bonus type, set while the flying effect travels from 'from' to the
            // piece.
            jewel.bonusType = bt;

            FxManager.StepToBonus(jewel.transform.position, from, "bonus_place_bonus_at_field");
            yield return new WaitForSeconds(0.5f);

            // The piece was matched or moved meanwhile: the cell's new piece is not the one chosen.
            if (gf.GetJewel(itr) != jewel) yield break;
            // Cleared so that TurnJewelInBonus starts from a plain piece and applies the bonus
            // with its own effects.
            jewel.bonusType = BonusType.None;
            TurnJewelInBonus(itr, bt);
        }

        public BonusType GetRandomTwistBonus()
        {
            BonusType bonus;
            // Random.value is in [0, 1]. Values above 0.5 give HLine and the rest give VLine, so
            // roughly even odds.
            if (Random.value > 0.5f) bonus = BonusType.HLine;
            else bonus = BonusType.VLine;
            return bonus;
        }
        /// <summary>
        /// Добавляем случайный из линейных бонусов в элемент.
        /// </summary>
        /// <param name="ignoreCombo">Если true то пытаемся избежать кобмо матчи</param>
        /// <returns>Индекс куда добавили бонус. [-1] - если не добавили</returns>
        public int AddTwistInRandomJewel(bool ignoreCombo)
        {
            // ГОРИЗОНТАЛЬНЫЙ ИЛИ ВЕРТИКАЛЬНЫЙ
            BonusType bonus = GetRandomTwistBonus();
            // Returns -1 when no piece qualifies, and then no bonus is placed.
            return AddBonusInRandomJewel(bonus, ignoreCombo);
        }
        /// <summary>
        /// Заменяет камешек в ячейке [itr] на новый камешек с типом [newType]
        /// </summary>
        public Jewel TurnJewelToJewel(int itr, int newType)
        {
            // The old GameObject goes back to the Spawner and a new piece of newType is added at
            // the same cell. An empty cell simply gets the new piece. The return value is the new
            // object, not the old one.
            var oldJewel = gf.GetJewel(itr);
            if (oldJewel != null)
            {
                Spawner.Destroy(oldJewel.gameObject); 
            }
            return gf.AddNewJewel(field.ItrToIndex(itr), newType);
        }
        /// <summary>
        /// Меняем камешек в бонусный.
        /// </summary>
        /// <param name="itr">Индекс куда добавить бонус</param>
        /// <param name="bonusType">Тип бонуса</param>
        /// <returns>Камешек в которой добавили бонус</returns>
        public Jewel TurnJewelInBonus(int itr, BonusType bonusType, bool sfx = true)
        {
            // Only a non-bonus piece of valid type that is not a ladybug can change. Any other
            // cell returns null with no effects.
            if (CanTurnJewelInBonus(itr))
            {
                Jewel jewel = gf.GetJewel(itr);
                switch (bonusType)
                {
                    case BonusType.Super:
                        // Super replaces the piece with a fresh object of SUPER_BONUS_TYPE. The
                        // returned jewel is then a different object from the one that was in the
                        // cell. The other bonus types only flag the existing piece.
                        jewel = TurnJewelToJewel(itr, Algorithm.SUPER_BONUS_TYPE);
                        break;
                    default:
                        jewel.bonusType = bonusType;
						FxManager.AddBonus(jewel);
                        break;
                }
                
                // Passing sfx = false suppresses only the birth effect. The AddBonus effect for
                // flagged pieces still plays.
                if (sfx)
                    FxManager.AddBonusBorn(jewel.transform);
                
                return jewel;
            }
            return null;
        }
        /// <summary>
        /// Проверяет можно ли изменить данный элемент в бонусный.
        /// Если элемент яляется декорацией, заблокирован или уже бонусный, тогда не может
        /// </summary>
        /// <param name="itr">Индекс проверяемого элемента</param>
        /// <returns>Возможно нельзя изменить в бомбу</returns>
        public bool CanTurnJewelInBonus(int itr)
        {
            // An empty cell gives false, because the first condition needs a piece.
            Jewel jewel = gf.GetJewel(itr);
            return (jewel != null && !jewel.isBonus && Algorithm.IsValidType(jewel.type) && !jewel.isLadybug);
        }
        /// <summary>
        /// Возвращает маленький индекс валидного доступного камешка на случайном поле.
        /// </summary>
        /// <param name="ignoreCombo">Если true то пытаемся избежать кобмо матчи</param>
        /// <param name="attack">Если true то берем индексы для атаки</param>
        /// <returns>Маленький индекс валидного камешка. [-1] - не удалось получить валидный камешек</returns>
        public int GetRandomValidJewelItr(bool ignoreCombo, bool attack = false)
        {
            // Candidates come from the attack index set when attack is true, and from the usable
            // cells otherwise.
            List<int> indexes = new List<int>();
            if (attack)
                field.GetIndexesByAttack(indexes);
            else
                field.GetCanUseIndexes(indexes);
            
            // Drops every cell named in the last analysis's match results: the check cell, the
            // pair cell and each member. The result is therefore only as fresh as the most recent
            // Analize call.
            if (ignoreCombo)
            {
                foreach (MatchResult matchResult in gf.analize.matchResults)
                {
                    indexes.Remove(matchResult.checkItr);
                    indexes.Remove(matchResult.pairItr);
                    foreach (int itr in matchResult.indexes)
                    {
                        indexes.Remove(itr);
                    }
                }
            }
            // Random draw without replacement. Each rejected cell is removed from the list, so the
            // loop ends after at most as many draws as there were candidates. For example, with 4
            // candidates of which 3 are bonuses, at most 4 draws happen before the plain piece is
            // found.
            while (indexes.Count > 0)
            {
                int index = Random.Range(0, indexes.Count);
                int ret = indexes[index];

                if (CanTurnJewelInBonus(ret)) return ret;

                indexes.RemoveAt(index);
            }
            return -1;
        }
        /// <summary>
        /// Добавляем бомбу в случайный камешек.
        /// </summary>
        /// <param name="ignoreCombo">Если true то пытаемся избежать кобмо матчи</param>
        /// <returns>Индекс куда добавили бомбу. [-1] - если не добавили</returns>
        public int AddBonusInRandomJewel(BonusType bonusType, bool ignoreCombo)
        {
            // Returns -1 without changing anything when no eligible piece exists.
            int itr = GetRandomValidJewelItr(ignoreCombo);
            if (itr != -1) TurnJewelInBonus(itr, bonusType);
            return itr;
        }
        
        #endregion
        
        /// <summary>
        /// Queues every bonus piece on the board, in iterator order. The blasts themselves fire at
        /// the end of the next Update. The result is also true if entries were already waiting in
        /// the list.
        /// </summary>
        public bool ApplyAllBonus()
        {
            for (int itr = 0; itr < field.numCells; ++itr)
            {
                Jewel jewel = gf.GetJewel(itr);
                if (jewel != null && jewel.isBonus)
                {
                    AddApplyBonus(itr, jewel.bonusType);
                }
            }
            return _applyBonusList.Count > 0;
        }
        #endregion Bonus

        #region Mix
        
	    /// <summary>
	    /// A cell can take part in a shuffle only if it holds a valid, movable piece: its type cell
	    /// is valid, it is not empty, frozen or a box, and its piece has no Bug component. At least
	    /// one neighbour from GetNext must also be neither a box nor blank. Pieces fully walled in
	    /// by boxes or blanks stay where they are.
	    /// </summary>
	    bool CanMixJewel(int itr)
	    {
	        if (!algorithm.IsValidTypeCell(itr) || field.IsEmpty(itr) || field.IsFreeze(itr) || field.IsBox(itr))
	            return false;
	        var jewel = gf.GetJewel(itr);
	        if (jewel && jewel.GetComponent<Bug>())
	            return false;
	        bool canMix = false;
	        field.GetNext(itr, _helpListNextCell);
	        foreach (var next in _helpListNextCell)
	        {
	            if (field.IsBox(next))
	                continue;
	            if (field.IsBlank(next))
	                continue;
	            canMix = true;
	            break;
	        }
	        return canMix;
	    }
        
        // Меняет камешки полу мест
        public bool MixField()
        {
            // Refuses, and returns false, while any action is queued.
            if (haveActions) return false;
            PreMixFieldEvent();
            List<int> canSwapJewels = field.GetValidIndexes(null);
            // Up to 10 shuffle attempts. A shuffle that leaves a ready match is retried. Otherwise
            // the board is analysed, and the loop stops once comboCount is non-zero. After the
            // tenth attempt the last layout stays, whatever it holds.
            for (int i = 0; i < 10; i++)
            {
                ShuffleField(canSwapJewels);
                if (algorithm.HasMatch()) continue;

                gf.analize.Analize();
                if (gf.analize.comboCount != 0) break;
            }
            // The grid swaps have already happened, so the effect only slides each piece's
            // transform to its new cell over 0.5 s. The 0.6 s MixFieldAction keeps input and
            // refill blocked a little longer, and its completion runs CheckMatchAll.
            ShuffleFieldFx(0.5f);
            AddAction(new MixFieldAction(0.6f));
            GameSfx.MixField();
            return true;
        }
        
        /// <summary>
        /// Алгоритм перемешивания переданных инднксов
        /// </summary>
        /// <param name="srcIndexes">переданные индекксы</param>
        void ShuffleField(List<int> srcIndexes)
        {
            Debug.Log("ShuffleField");
            // Works on a copy, because the caller passes the same list to all 10 attempts.
            List<int> indexList = new List<int>(srcIndexes);
            List<int> matchList = new List<int>();
            
            //remove block jewel from shuffled indexes
            for (int i = indexList.Count - 1; i >= 0; --i)
            {
                if (!CanMixJewel(indexList[i]))
                    indexList.RemoveAt(i);
            }
            
            // Each round takes the first cell left in the pool and swaps it with a random other
            // cell. If neither cell then forms a match, both leave the pool. Otherwise the swap is
            // undone and the other partners are tried in random order until one does not match.
            // The partner tried last leaves the pool, even if every partner matched. Example: pool
            // [3, 7, 9]. Cell 3 is swapped with 9, which matches, so the swap is undone. Cell 7 is
            // then tried, gives no match and is kept, and 9 is left alone because one cell cannot
            // be paired.
            while (indexList.Count > 1)
            {
                int itr = indexList[0];
                indexList.RemoveAt(0);
                
                int index = Random.Range(0, indexList.Count);
                int swap = indexList[index];
                gf.SwapJawels(itr, swap);

                if (algorithm.IsMatch(itr) || algorithm.IsMatch(swap))
                {
                    gf.SwapJawels(itr, swap); // Меняем местами обратно
                    // The retry candidates are the rest of the pool minus the partner that just
                    // failed.
                    matchList.AddRange(indexList);
                    matchList.RemoveAt(index);
                    while (matchList.Count > 0)
                    {
                        index = Random.Range(0, matchList.Count);
                        swap = matchList[index];
                        matchList.RemoveAt(index);
                        
                        gf.SwapJawels(itr, swap); // Меняем местами
                        if (!algorithm.IsMatch(itr) && !algorithm.IsMatch(swap))
                        {
                            break;
                        }
                        gf.SwapJawels(itr, swap); // Меняем местами обратно
                    }
                    matchList.Clear();
                    indexList.Remove(swap);
                    continue;
                }
                indexList.RemoveAt(index);
            }
        }
        
        /// <summary>
        /// Finishes any running effects on each piece first, so the new move starts from a settled
        /// position. Then it tweens the piece to its own cell's local position. A single Index
        /// object is reused for the lookups.
        /// </summary>
        void ShuffleFieldFx(float timeFx)
        {
            Index index = new Index();
            for (int itr = 0; itr < field.numCells; ++itr)
            {
                Jewel jewel = gf.GetJewel(itr);
                if (jewel == null) continue;
                EffectProc effProc = FxManager.GetEffectProc(jewel.gameObject);
                effProc.DoneEffects();
                effProc.AddEffect(new FxMoveTo(jewel.gameObject, timeFx)
                {
                    to = gf.IndexToWorldPoint(field.ItrToIndex(itr, index)),
                    transitionFunction = Transitions.easeInOut, isLocal = true
                });
            }            
        }
        #endregion Mix
        
        /// <summary>
        /// Шаг пользователя.
        /// </summary>
        void StepUser()
        {
            // Called only for a forward swap that produced a match. It counts a step in the
            // statistics and raises OnStepEvent, then notifies the tutorial. MatchCombo2 is sent
            // only when the "t_steps" statistic reads exactly 2.
            GameStatistic.SendVar(StatID.Steps, 1);
            OnStep();

            // TUTORIAL
            if (TutorialMan.inst)
            {
                if (GameStatistic.inst.GetStatValue("t_steps") == 2)
                    TutorialMan.inst.Notify(TutorialMan.Event.MatchCombo2);

                TutorialMan.inst.Notify(TutorialMan.Event.MatchCombo);
            }
        }

        void OnStep()
        {
            OnStepEvent();
        }
        
        /// <summary>
        /// Handles a finished action according to its concrete type. At most one branch runs, and
        /// any action type that is not listed is ignored.
        /// </summary>
        void OnCompleteAction(JewelAction act)
        {
            //----------------------------------------------
            if (act is SwapJewelsAction)
            {
                SwapJewelsAction swapAction = (act as SwapJewelsAction);
                var itr1 = swapAction.itr;
                var itr2 = swapAction.itr2;
                Index index1 = field.ItrToIndex(itr1);
                Index index2 = field.ItrToIndex(itr2);
                // Both cells are unlocked before any check. OnMatchJewel ignores locked cells, so
                // a match here needs them unlocked.
                field.SetLock(itr1, false);
                field.SetLock(itr2, false);
                
                // The reversal of a failed swap has finished. The two cells only go to the
                // deferred match check, and no step is counted.
                if (swapAction.isBack)
                {
                    AddNextCheckMatch(itr1);
                    AddNextCheckMatch(itr2);
                }
                else
                {
                    bool match1 = false;
                    bool match2 = false;
                    // The super swap is tried in both directions, then the bonus combinations, and
                    // evaluation stops at the first that applies. Any of them counts as a match
                    // for both cells.
                    if (CheckSuperBonusSwap(index1, index2) || CheckSuperBonusSwap(index2, index1) ||
                        CheckBonusSwap(index1, index2) || CheckBonusSwap(index2, index1))
                    {
                        match1 = true;
                        match2 = true;
                    }
                    else
                    {
                        // Both checks run, even when the first one matches.
                        match1 = CheckMatch(index1);
                        match2 = CheckMatch(index2);
                    }
                    if (match1 || match2)
                    {
                        StepUser();
                    }
                    else
                    {
                        // Neither cell matched, so the pieces swap back with back = true. The
                        // completion of that reversal lands in the isBack branch above.
                        PlayerSwapJewels(index1, index2, true);
                    }
                }
            }
            //----------------------------------------------
            else if (act is DestroyJewelAction)
            {
                OnCompleteDestroyJewelAction(act as DestroyJewelAction);
            }
            //----------------------------------------------

            else if (act is FallJewelsAction || act is BailerAction)
            {
                // The piece has landed, so its cell is unlocked.
                field.SetLock(act.itr, false);
                if (field.CanMatchCell(act.itr))
                {
                    Index index = field.ItrToIndex(act.itr);
                    // If no special rule takes the piece, it keeps falling: first straight down,
                    // then diagonally. Only a piece that can move no further plays the landing
                    // sound. It is then locked for 0.2 s, and the completion of that
                    // LockJewelAction queues its match check.
                    if (!CheckSpesial(index))
                    {
                        // For a FallJewelsAction, the same object is passed on and reused through
                        // Reset. Update removed it from the queue before calling here, so it can
                        // be queued again. For a BailerAction the cast gives null, and FallJewel
                        // builds a new action.
                        FallJewelsAction fjAction = act as FallJewelsAction;
                        if (!CheckFall(index, fjAction) && !CheckFallObliquely(index, fjAction))
                        {
                            GameSfx.JewelFall();
                            LockJewel(act.itr, 0.2f);
                        }
                    }
                }
            }
            //----------------------------------------------
            else if (act is CollectBonusAction)
            {
                CollectBonusAction cba = act as CollectBonusAction;
                // Entry 0 is the cell that receives the bonus, as set in OnMatchJewels. The other
                // collected pieces are removed here, without effects, once the collect animation
                // has finished.
                for (int i = 1; i < cba.indexes.Count; i++)
                {
                    OnDestroyJewel(field.ItrToIndex(cba.indexes[i]));
                }
                
                field.SetLock(cba.itr, false);
                if (gf.GetJewel(cba.itr)) gf.GetJewel(cba.itr).Reset();
                // Any trail effect is re-parented onto the returned piece. With a Super bonus that
                // piece is a new object, not the one that was collected into.
                var newJewel = TurnJewelInBonus(cba.itr, cba.bonusType);
                if (newJewel && cba.trFx)
                {
                    cba.trFx.SetParent(newJewel.transform, false);
                    cba.trFx.localPosition = Vector3.zero;
                }
                AddNextCheckMatch(cba.itr);
            }
            //----------------------------------------------
            else if (act is MixFieldAction)
            {
                // After the shuffle animation, the whole board is checked for matches.
                CheckMatchAll();
            }
            //----------------------------------------------
            else if (act is LockJewelAction)
            {
                // A negative itr means the lock was not tied to a cell, so there is nothing to
                // unlock or re-check.
                if (act.itr >= 0)
                {
                    field.SetLock(act.itr, false);
                    AddNextCheckMatch(act.itr);
                }
            }
        }
        
        /// <summary>
        /// Проверка на матч-3 для всех камнесов на поле.
        /// </summary>
        public void CheckMatchAll()
        {
            // Walks from the highest iterator down to 0 and skips empty cells. Cells that are
            // still locked give no match.
            for (int itr = field.numCells - 1; itr >= 0; --itr)
            {
                if (gf.GetJewel(itr) != null)
                {
                    Index index = field.ItrToIndex(itr);
                    CheckMatch(index);
                }
            }
        }
        
        /// <summary>
        /// Проверка на матч-3 для элемента поля с индексом [srcIndex]
        /// </summary>
        /// <param name="srcIndex"> Индекс текущего поля элемента</param>
        /// <returns>true - если можно сделать матч-3</returns>
        bool CheckMatch(Index srcIndex)
        {
            // Ищем простой матч - 3
            MatchResult result = algorithm._CheckMatch(srcIndex, true);
            if (!result.isMatch) return false;
            OnMatchJewels(result);
            return true;
        }
        
        void ApplyBonus(Index index, BonusType bonusType)
        {
            // A bonus queued straight from a bonus swap or the end sweep still has its piece: it
            // goes now, without queuing its bonus again, so its own line passes over the locked cell.
            OnMatchJewel(field.IndexToItr(index), MatchType.Bonus, false);
            GameSfx.ApplyBonus(bonusType);
            // Line and cross bonuses score and destroy their cells at once, then show their effect
            // at the end. Bomb, Bomb2 and Super queue an action and return early, so ShowBonusFx
            // is not called for them. A Cross scores 70 and clears both the row and the column
            // through the cell.
            switch (bonusType)
            {
                // Линейные бонусы.
                case BonusType.HLine:
                    // получаем за линию (горизонтальную)
                    GameStatistic.SendScore(50);
                    // Cloned because the line walk overwrites index.i. The Cross case and
                    // ShowBonusFx still need the original position.
                    DestroyHorizontalLine(index.Clone());
                    break;
                case BonusType.VLine:
                    // получаем за линию (вертикальную)
                    GameStatistic.SendScore(50);
                    DestroyVerticalLine(index.Clone());
                    break;
                case BonusType.Cross:
                    // получаем за крест
                    GameStatistic.SendScore(70);

                    DestroyHorizontalLine(index.Clone());
                    DestroyVerticalLine(index.Clone());
                    break;
                case BonusType.Bomb:
                    // получаем за бомбу 3х3
                    GameStatistic.SendScore(70);
                    
                    // разбираем его позже, можно будет взорвать другими бонусами бомбу
                    AddAction(new BombBonusAction(gf, field.IndexToItr(index), bonusType));
                    return;
                case BonusType.Bomb2:
                    // получаем за бомбу 5х5
                    GameStatistic.SendScore(100);
                    
                    // разбираем его позже, можно будет взорвать другими бонусами бомбу
                    AddAction(new BombBonusAction(gf, field.IndexToItr(index), bonusType));
                    return;
                case BonusType.Super:
                    // A Super fired by a blast picks a random piece type and passes BonusType.None
                    // as its second bonus.
                    int type = algorithm.GetRandomTypeJewel();
                    AddAction(new SuperBonusAction(gf, field.IndexToItr(index), type, BonusType.None));
                    return;
            }

            FxManager.ShowBonusFx(gf, bonusType, index);
        }
        /// <summary>
        /// Удаление [Count] камешков от указанной позиции в произвольном квадрате. Если в квадрате < кол-ва указанных
        /// камешков ломаем больше.
        /// </summary>
        /// <param name="index">От какого элемента будет ломать</param>
        public void DestroyNext(Index index, int count)
        {
            // GetNextQuad decides which cells are hit. Each one goes through OnMatchJewel as a
            // bonus hit, so bonus pieces among them are queued in turn.
            var neighbors = field.GetNextQuad(index, count);
            for (int i = 0; i < neighbors.Count; i++)
            {
                OnMatchJewel(neighbors[i], MatchType.Bonus);
            }
        }
        /// <summary>
        /// Уничтожает горизонтальную линию.
        /// </summary>
        /// <param name="index">Индекс элемента в которой будем проверять</param>
        void DestroyHorizontalLine(Index index)
        {
            // Every cell in the row goes through OnMatchJewel, so bonus pieces hit by the line are
            // queued and fire later in the same Update loop. Locked cells are skipped, and the
            // source cell is already locked by ApplyBonus.
            for (index.i = 0; index.i < field.cols; ++index.i)
            {
                OnMatchJewel(field.IndexToItr(index), MatchType.Bonus);
            }
        }
        /// <summary>
        /// Уничтожает вертикальную линию.
        /// </summary>
        /// <param name="index">Индекс элемента в которой будем проверять</param>
        void DestroyVerticalLine(Index index)
        {
            for (index.j = 0; index.j < field.rows; ++index.j)
            {
                OnMatchJewel(field.IndexToItr(index), MatchType.Bonus);
            }
        }
        
        /// <summary>
        /// Вызывается, когда надо уничтожить камень (например в матч-3).
        /// </summary>
        /// <param name="itr">Индекс элемента</param>
        /// <param name="matchType">Тип матча (бонус, обычный)</param>
        /// <returns>true - если камень уничтожен</returns>
        public bool OnMatchJewel(int itr, MatchType matchType, bool isCheckBonus = true)
        {
            Index index = field.ItrToIndex(itr);
            CheckUnselect(index);
            if (algorithm.IsJewelDownOrSuperBonus(itr)) return false;
            if (field.IsLock(itr)) return false;
                
            Jewel jewel = gf.GetJewel(itr);
            if (jewel != null && algorithm.CanDestroyJewel(itr))
            {
				FxManager.lastDestroyPos = gf.IndexToGlobalPoint(index);
                // The cell is locked even when the piece is already marked for destruction, so
                // later hits in the same frame skip it.
                field.SetLock(itr, true);
                // A piece already marked isDestroy gets no second destroy action. OnMatchJewels
                // marks the piece that hosts a new bonus this way.
                if (!jewel.isDestroy)
                {
                    // Bombs are never destroyed here. They stay in place while their queued bonus
                    // runs as a BombBonusAction.
                    bool isBomb = jewel.bonusType == BonusType.Bomb || jewel.bonusType == BonusType.Bomb2;
                    // A bonus hit gets a 0.5 s destroy action and 30 points. A plain piece swept
                    // into a collect match is only released, and CollectBonusAction removes it
                    // later. Every other case, including a bonus piece caught in a collect match,
                    // gets a 0.2 s destroy action.
                    if (matchType == MatchType.Bonus && !isBomb)
                    {
						FxManager.OnJewelDestroy(jewel);
                        AddDestroyJewelAction(jewel, itr, 0.5f);
                        GameStatistic.SendScore(30);
                    }
                    else if (matchType == MatchType.Colect && !jewel.isBonus && !isBomb)
                    {
                        jewel.Release();
                    }   
                    else if(!isBomb)
                    {
                        FxManager.OnJewelDestroy(jewel);
                        AddDestroyJewelAction(jewel, itr, 0.2f);
                    }
                }

                // A bonus is queued even when the piece was already marked isDestroy. ApplyBonus
                // passes false here so that its own cell does not fire again.
                if (isCheckBonus && jewel.isBonus)
                {
                    AddApplyBonus(itr, jewel.bonusType);
                }
                if (jewel.isSpecial)
                {
                    GameStatistic.SendVar(StatID.MatchSpecial, 1);
                    GameStatistic.SendScore(20);
                    jewel.isSpecial = false;
                }
                
                GameStatistic.SendMatchElem(jewel.type, 1);
                jdLogic.OnDestroyJewel();
            }
            
            gf.OnMatchJewel(itr, matchType);
            MatchJewelEvent(itr);
            SendEventReleaseCell(itr);
            
            return true;
        }

        public void SendEventReleaseCell(int itr)
        {
            ReleaseCellEvent(itr);

        }

        /// <summary>
        /// Уничтожает камешек в ячейке с иднексом = [index], вместе с анимацией
        /// </summary>
        /// <param name="itr">Индекс элемента</param>
        public void DestroyJewel(int itr, float timeFx = 0.2f)
        {
            if (field.IsLock(itr) || algorithm.IsJewelDown(itr)) return;
            
            CheckUnselect(field.ItrToIndex(itr));
            var jewel = gf.GetJewel(itr);
            if (jewel != null)
            {
                field.SetLock(itr, true);
				FxManager.lastDestroyPos = jewel.transform.position;
				FxManager.OnJewelDestroy(jewel);
                AddDestroyJewelAction(jewel, itr, timeFx);
            }

            SpecialController sc = GetComponent<SpecialController>();
            if (sc) sc.SpecialDestroyJewel(itr); // for statistic
        }

        /// <summary>
        /// Срабатывает когда сделана матч-3 комбинация.
        /// </summary>
        /// <param name="result">Индекс с которого начался матч</param>
        void OnMatchJewels(MatchResult result) 
        {
            // Copied before the freeze filter below, so frozen cells still go through
            // OnMatchJewel. Only the collect action's list leaves them out.
            var matchItrs = new List<int>(result.indexes);
            
            // Запускаем фуенкции для бонусов
            BonusType bonusType = result.bonusType;
            
            // Определяем как разрушать
            MatchType matchType = MatchType.Normal;
            if (bonusType != BonusType.None)
            {
                matchType = MatchType.Colect;
                
                // Entry 0 receives the new bonus. If it already holds one, marking it isDestroy
                // stops OnMatchJewel from animating its destruction, while its old bonus is still
                // queued.
                int bonusItr = result.indexes[0];
                var jewel = gf.GetJewel(bonusItr);
                if (jewel.isBonus)
                {
                    jewel.isDestroy = true;
                }

                //fix for destroy bonus jewel on frozen items
                for (int i = result.indexes.Count - 1; i >= 0; --i)
                {
                    if (field.IsFreeze(result.indexes[i]))
                        result.indexes.RemoveAt(i);
                }
            }
            
            // Уничтожаем камешки.
            foreach (int itr in matchItrs)
            {
                OnMatchJewel(itr, matchType);
            }            
            
            // Добавляем бонусы.
            if (matchType == MatchType.Colect)
            {
                // The action gets result.indexes itself, the same list the freeze filter
                // shortened.
                AddAction(new CollectBonusAction(gf, result.indexes, 0.3f) {bonusType = bonusType, itr = result.indexes[0]});
            }
            
            if(matchItrs.Count == 3)
            {
                GameStatistic.SendScore(matchItrs.Count*30);
            }
            else
            {
                GameStatistic.SendScore(matchItrs.Count*30+(matchItrs.Count-3)*20);
            }
            
            GameSfx.MatchJewel(matchItrs.Count);
        }
        
        /// <summary>
        /// Уничтожение камня в поле. Эффект не воспроизводиться.
        /// </summary>
        /// <param name="index">Индекс камня который будем уничтожать</param>
        void OnDestroyJewel(Index index)
        {
            OnDestroyJewel(field.IndexToItr(index));
        }
        
        /// <summary>
        /// Уничтожение камня в поле. Эффект не воспроизводиться.
        /// </summary>
        /// <param name="itr">Индекс камня который будем уничтожать</param>
        void OnDestroyJewel(int itr)
        {
            Jewel jewel = gf.GetJewel(itr);
            if (jewel == null)
            {
                // A missing piece is only logged, and the cell's lock is left as it was.
                Debug.LogErrorFormat("Match3Logic.OnDestroyJewel({0}) - jewel == null", itr);
                return;
            }
            
            // Unlocks the cell, returns the GameObject to the Spawner and clears the grid slot, so
            // falls and refills see the cell as empty.
            field.SetLock(itr, false);
            Spawner.Destroy(jewel.gameObject);
            gf.SetJewel(itr, null);
        }

        bool CanFallJewel(Index srcIndex)
        {
            // A piece can fall only from a matchable cell that is not frozen.
            return field.CanMatchCell(srcIndex) && !field.IsFreeze(srcIndex);
        }
        /// <summary>
        /// Tries to bring a piece down into index from above. Skip cells above are passed over by
        /// recursion. Then the piece directly above is tried for a straight fall, then the up-right
        /// neighbour diagonally, and finally the up-left neighbour.
        /// </summary>
        bool CheckFallUp(Index index)
        {
            Index upIndex = index.Clone();
            --upIndex.j;
            if (algorithm.IsSkipCell(upIndex))
            {
                // Ищем по диагонали поверх ячейки, если она клетка
                return CheckFallUp(upIndex);
            }

            if (!CheckFall(upIndex))
            {
                // Ищем по диагонали поверх ячейки, вправо
                upIndex.i = index.i + 1;
                if (!CheckFallObliquely(upIndex))
                {
                    // Ищем по диагонали поверх ячейки, влево
                    upIndex.i = index.i - 1;
                    return CheckFallObliquely(upIndex);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Можно ли атаковать адрес index, Бейлер метод
        /// </summary>
        bool IsValidFallObliquely(Index srcIndex)
        {
            // Rows grow downward (j + 1 is below), so an empty cell whose lower neighbour is still
            // locked by a landing piece is not a diagonal target. Scanning upward, a locked piece
            // means a straight fall is already on its way, so the answer is false. A block cell
            // means nothing can come straight down, so the answer is true. Reaching the top also
            // gives false, because the refill will supply the cell.
            if (!field.IsEmpty(srcIndex)) return false;

            Index checkIndex = new Index();
            srcIndex.CopyTo(checkIndex, 0, 1);
            if (field.IsValidIndex(checkIndex) && field.IsLock(checkIndex)) // Если над j+1 в этой ячейке находится камушек но он заблокирован
                return false;

            checkIndex.CopyFrom(srcIndex);
            --checkIndex.j;
            for (; checkIndex.j >= 0; --checkIndex.j)
            {
                if (algorithm.IsSkipCell(checkIndex) || field.IsEmpty(checkIndex)) continue;
                int itr = field.IndexToItr(checkIndex);
                if (field.GetType(itr) >= 0 && field.IsLock(itr)) 
                    return false;

                if (algorithm.IsBlockCell(itr))
                {
                    return true; // Если нашли блок, то можно атаковать
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the piece at srcIndex one cell down-left or down-right, trying left first. When
        /// the cell below and the neighbour on one side are both blocks, the diagonal on that side
        /// is refused, so a piece cannot squeeze between two corners. Example: with blocks below
        /// (2,3) and at (1,3), the left target (1,4) is skipped and (3,4) is tried.
        /// </summary>
        bool CheckFallObliquely(Index srcIndex, FallJewelsAction act = null)
        {
            if (!CanFallJewel(srcIndex)) return false;

            Index index = srcIndex.Clone();
            // CopyTo writes srcIndex shifted by (di, dj) into index and returns it. One Index
            // object serves all three probes.
            bool testCheckBlock = algorithm.IsBlockCell(field.IndexToItr(srcIndex.CopyTo(index, 0, 1)));
            bool checkBlockLeft = testCheckBlock && algorithm.IsBlockCell(field.IndexToItr(srcIndex.CopyTo(index, -1, 0)));
            bool checkBlockRight = testCheckBlock && algorithm.IsBlockCell(field.IndexToItr(srcIndex.CopyTo(index, 1, 0)));

            index = srcIndex.CopyTo(index, -1, 1);
            if (!checkBlockLeft && IsValidFallObliquely(index))
            {
                FallJewel(srcIndex, index, act);
                return true;
            }

            index = srcIndex.CopyTo(index, 1, 1);
            if (!checkBlockRight && IsValidFallObliquely(index))
            {
                FallJewel(srcIndex, index, act);
                return true;
            }
            return false;
        }

        bool CheckFall(Index srcIndex, FallJewelsAction act = null)
        {
            if (!CanFallJewel(srcIndex)) return false;
            
            Index emptyCell = algorithm.GetDownEmptyCell(srcIndex);
            // An unchanged index means there is no empty cell below to fill, so the piece does not
            // move.
            if (srcIndex.Equals(emptyCell)) return false;

            FallJewel(srcIndex, emptyCell, act);
            return true;
        }

        /// <summary>
        /// The grid changes at once: the source slot is cleared and the piece is set into the
        /// destination, which stays locked until the fall completes. Only the transform is
        /// animated. A passed-in action is reset toward the new target instead of being replaced.
        /// </summary>
        void FallJewel(Index srcIndex, Index emptyIndex, FallJewelsAction act)
        {
            CheckUnselect(srcIndex);
            var srcItr = field.IndexToItr(srcIndex);
            FallJewelEvent(srcItr);
            var jewel = gf.GetJewel(srcItr);
            gf.SetJewel(srcItr, null);
            
            var itr = field.IndexToItr(emptyIndex);
            field.SetLock(itr, true);
            gf.SetJewel(itr, jewel);
            if (act == null)
            {
                act = new FallJewelsAction(jewel.transform, gf.IndexToWorldPoint(emptyIndex), 0,
                    gf.GetVisiblePos(emptyIndex)) { itr = itr };
            }
            else
            {
                act.Reset(gf.IndexToWorldPoint(emptyIndex), itr);
            }
            AddAction(act);
        }

        bool CheckSpesial(Index index)
        {
            // jdLogic gets the first chance to handle the piece. A true result from either rule
            // means normal falling is skipped for it.
            if (jdLogic.CheckDown(index)) return true;
            
            if (algorithm.CanBailerDown(index))
            {
                AddAction(new BailerAction(gf, index));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Two passes. Straight falls run from the highest iterator down, and pieces that cannot
        /// fall are offered to the special rules. Then every cell is tried for a diagonal move from
        /// iterator 0 upward. Running the straight falls first means their destinations are already
        /// claimed when the diagonal pass checks what is reachable.
        /// </summary>
        void CheckFallAll()
        {
            Index index = new Index();
            for (int itr = field.numCells - 1; itr >= 0; --itr)
            {
                if (gf.GetJewel(itr) == null) continue;
                index = field.ItrToIndex(itr, index);
                if (!CheckFall(index))
                {
                    CheckSpesial(index);
				}
			}

			for (int itr = 0; itr < field.numCells; ++itr)
			{
				index = field.ItrToIndex(itr, index);
				CheckFallObliquely(index);
            }
        }
        
        /// <summary>
        /// srcIndex sits above the board in column i. If the column has no reachable empty cell,
        /// nothing spawns. Otherwise every non-skip cell from the lowest empty cell up to row 0
        /// gets a new piece. Each piece is placed count quads above topIndex and falls to its cell,
        /// with the third FallJewelsAction argument growing by 0.05 per piece. For example, three
        /// cells use 0, 0.05 and 0.1.
        /// </summary>
        void CheckNewJewel(Index srcIndex)
        {
            Index emptyCell = algorithm.GetDownEmptyCell(srcIndex);
            if (!field.IsEmpty(emptyCell)) return;

            Index topIndex = srcIndex.Clone();
            while (topIndex.j >= 0)
            {
                if (!algorithm.IsCellBlank(topIndex)) break;
                ++topIndex.j;
            }

            int count = 0;
            for (; emptyCell.j >= 0; --emptyCell.j)
            {
                if (algorithm.IsSkipCell(emptyCell)) continue;

                ++count;
                Jewel jewel = null;
                int itr = field.IndexToItr(emptyCell);
				// A jewel-down or garbage piece replaces the generated one when the special rules
				// allow it.
				jewel = GetSpecialJewel();
                if (jewel == null)
                {
                    jewel = gf.GetNewJewel(gf.GenerateTypeJewel(itr));
                }
                gf.SetJewel(itr, jewel);
                jewel.transform.localPosition = gf.IndexToWorldPoint(topIndex) + Vector2.up * GameField.QUAD_SIZE * count;
                field.SetLock(itr, true);
                AddAction(new FallJewelsAction(jewel.transform, gf.IndexToWorldPoint(emptyCell), 0.05f * (count - 1),
                    gf.GetVisiblePos(emptyCell)){ itr = itr });
            }
        }

        /// <summary>
        /// Returns a jewel-down piece whenever jdLogic allows one. Otherwise it may return a
        /// garbage piece, if a garbage id is drawn and bricks make up less than maxPercent of the
        /// counted pieces. Example: 6 bricks out of 60 gives 0.1, which spawns garbage when
        /// maxPercent is 0.15. Null tells the caller to generate a regular piece.
        /// </summary>
        Jewel GetSpecialJewel()
        {
            if (jdLogic.CanSpawn())
            {
                Jewel jewel = gf.GetNewJewel(Algorithm.JEWEL_DOWN_TYPE);
                jdLogic.OnSpawn(jewel);
                return jewel;
            }
            
            if (garbageLogic != null)
            {
                int garbageId = garbageLogic.GetRandomGarbage();
                if (garbageId >= 0)
                {
                    // Recounts the types first, so the brick share reflects the current board.
                    gf.analize.CalcTypes();
                    float count = gf.analize.GetCountByType(Algorithm.JEWEL_BRICK_TYPE) + gf.analize.GetCountByType(Algorithm.JEWEL_BRICK2_TYPE);
                    float percent = count / gf.analize.GetCountAllType();
                    if (percent < garbageLogic.maxPercent)
                    {
                        return gf.GetNewJewel(garbageId);
                    }
                }
            }
            
            return null;
        }
        /// <summary>
        /// Применить супер бонус. Убирает все камешки заданного типа.
        /// </summary>
        /// <param name="type">Тип камешка</param>
        public void ApplySuperBonus(int type)
        {
			// Each piece of the type is hit as a normal match. Locked, jewel-down and super-bonus
			// cells are skipped, and any bonuses among the hit pieces are queued.
			var itrs = field.GetIndexesByType(type);
            foreach (int itr in itrs)
            {
                OnMatchJewel(itr, MatchType.Normal);
			}
		}
        /// <summary>
        /// Уничтожает все камешки на поле.
        /// </summary>
        public void DestroyAllJewels()
        {
            // Every valid cell is hit as a normal match, with the same skips and bonus queueing as
            // ApplySuperBonus.
            var itrs = field.GetValidIndexes(null);
            foreach (int itr in itrs)
            {
                OnMatchJewel(itr, MatchType.Normal);
            }
        }
        #region Swap
        /// <summary>
        /// Проверяет можно ли сделать бонусный свап.
        /// </summary>
        bool CheckBonusSwap(Index index1, Index index2)
        {
            // Combines two adjacent bonus pieces; the caller tries both orders. Two lines make a
            // Cross on the first piece and erase the second, which lies on that cross anyway. A
            // line with a Bomb turns the bomb into the same line, fires both and adds parallel
            // lines on either side of the bomb cell. Two Bombs make a Bomb2 on the first piece.
            // Any other pairing returns false. Everything queued here fires at the end of the same
            // Update.
            int itr1 = field.IndexToItr(index1);
            int itr2 = field.IndexToItr(index2);
            Jewel jewel1 = gf.GetJewel(itr1);
            Jewel jewel2 = gf.GetJewel(itr2);
            if (jewel1 == null || jewel2 == null || !jewel1.isBonus || !jewel2.isBonus) return false;

            if (jewel1.bonusType == BonusType.HLine || jewel1.bonusType == BonusType.VLine)
            {
                switch (jewel2.bonusType)
                {
                    // крест
                    case BonusType.VLine:
                    case BonusType.HLine:
                        jewel1.bonusType = BonusType.Cross;
                        jewel2.bonusType = BonusType.None;
                        AddApplyBonus(itr1, jewel1.bonusType);
                        
                        return true;
                    // линий в два ряда, если уничтожить бомбу линией
                    case BonusType.Bomb:
                        jewel2.bonusType = jewel1.bonusType;
                        
                        AddApplyBonus(itr1, jewel1.bonusType);
                        AddApplyBonus(itr2, jewel2.bonusType);

                        // HLine adds the rows above and below the bomb cell, and VLine adds the
                        // columns left and right of it, giving a three-row or three-column blast.
                        if (jewel1.bonusType == BonusType.HLine)
                        {
                            Index index = index2.Clone();
                            --index.j;
                            TryTurnBonusSwap(index, BonusType.HLine);
                            index.j += 2;
                            TryTurnBonusSwap(index, BonusType.HLine);
                        }
                        else
                        {
                            Index index = index2.Clone();
                            --index.i;
                            TryTurnBonusSwap(index, BonusType.VLine);
                            index.i += 2;
                            TryTurnBonusSwap(index, BonusType.VLine);
                        }
                        return true;
                }
            }
            // ДВОЙНАЯ БОМБА
            else if (jewel1.bonusType == BonusType.Bomb && jewel2.bonusType == BonusType.Bomb)
            {
                jewel1.bonusType = BonusType.Bomb2;
                jewel2.bonusType = BonusType.None;
                AddApplyBonus(itr1, jewel1.bonusType);
                
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Пытается применить бонус из другого бонуса.
        /// </summary>
        /// <param name="index">Адрес по которому применить бонус.</param>
        /// <param name="bonusType">Бонус который применять.</param>
        /// <returns>Если бонус можно применить и была применен.</returns>
        bool TryTurnBonusSwap(Index index, BonusType bonusType)
        {
            // Cells off the board are ignored. A plain piece is turned into a bonus of the given
            // type. A piece that already holds a bonus keeps its own type, and that type is what
            // gets queued.
            if (field.IsValidIndex(index))
            {
                int itr = field.IndexToItr(index);
                Jewel jewel = gf.GetJewel(itr);
                if (TurnJewelInBonus(itr, bonusType) || (jewel && jewel.isBonus))
                {
                    AddApplyBonus(itr, jewel.bonusType);
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Проверяет можно ли сделать свап для суперзвезды.
        /// </summary>
        bool CheckSuperBonusSwap(Index index1, Index index2)
        {
            // Fires only when the first piece is a Super and the partner is neither jewel-down nor
            // brick. SuperBonusAction receives the partner's piece type and its original bonus
            // type, and those decide its effect. The swap then counts as a match.
            int itr1 = field.IndexToItr(index1);
            int itr2 = field.IndexToItr(index2);
            Jewel jewel1 = gf.GetJewel(itr1);
            Jewel jewel2 = gf.GetJewel(itr2);
            if (jewel1 == null || jewel2 == null || jewel1.bonusType != BonusType.Super) return false; //only if initial jewel is SUPER

            if (algorithm.IsJewelDown(itr2) || algorithm.IsJewelBrick(itr2)) return false; // can't use supper with inactive jewel
            
            BonusType bonusType2 = jewel2.bonusType; 
            // Two Supers together: the second takes a random plain type so the Super action has a
            // colour to clear, and the original Super type is passed on as bonusType2.
            if (bonusType2 == BonusType.Super)
            {
                jewel2.type = algorithm.GetRandomTypeJewel();
                field.SetType(itr2, jewel2.type);
                jewel2.bonusType = BonusType.None;
            }
            
            GameSfx.ApplyBonus(BonusType.Super);
            AddAction(new SuperBonusAction(gf, itr1, jewel2.type, bonusType2));
            return true;
        }
        #endregion

        #region ITEMS

        /// <summary>
        /// Checks whether an item can be used on a cell. Del needs a box cell, or a matchable cell
        /// that is not jewel-down or super bonus. Boer needs any piece in the column, and Broom any
        /// piece in the row. FireworkGame needs a usable non-bonus piece of valid type. An
        /// off-board cell, ItemType.None and any other item give false.
        /// </summary>
        public bool CanUseItem(Index index, ItemManager.ItemType itemType)
        {
            if (!field.IsValidIndex(index)) return false;
            
            if (itemType != ItemManager.ItemType.None)
            {
                int itr = field.IndexToItr(index);

                if (itemType == ItemManager.ItemType.Del)
                {
                    return field.IsState(itr, CellFlag.Box) || (field.CanMatchCell(itr) && !algorithm.IsJewelDownOrSuperBonus(itr));
                }
                if (itemType == ItemManager.ItemType.Boer)
                    return CanUseVerticalBonus(index);
                if (itemType == ItemManager.ItemType.Broom)
                    return CanUseHorizontalBonus(index);
                if (itemType == ItemManager.ItemType.FireworkGame)
                    return field.CanUseCell(itr) && !gf.GetJewel(itr).isBonus && algorithm.IsValidTypeCell(itr);
            }
            
            return false;
        }
        
        /// <summary>
        /// Пытается использовать предмет с типом [itemType] в ячейке с индексом [index]
        /// </summary>
        /// <param name="index">Ячейка с каким индексом применяем</param>
        /// <param name="itemType">Предмет который применяем</param>
        /// <returns>true - если применен предмет</returns>
        public bool TryUseItem(Index index, ItemManager.ItemType itemType)
        {
            // Items can be used only on a still board. Any selection is cleared even if the item
            // then fails.
            if (haveActions) return false;
            
            gf.OnUnselectJewel();
            bool complite = false;
            if (CanUseItem(index, itemType))
            {
                int itr = field.IndexToItr(index);
                if (itemType == ItemManager.ItemType.Del)
                {
                    AddAction(new DelAction(gf, index));
                    complite = true;
                }
                else if (itemType == ItemManager.ItemType.Boer)
                {
                    AddAction(new BoerAction(gf, index));
                    complite = true;
                }
                else if (itemType == ItemManager.ItemType.Broom)
                {
                    AddAction(new BroomAction(gf, index));
                    complite = true;
                }
                else if (itemType == ItemManager.ItemType.FireworkGame)
                {
                    int type = field.GetType(itr);
                    AddAction(new SuperBonusAction(gf, itr, type, BonusType.None));
                    complite = true;
                }
            }
            
            // A used item counts as a step through OnStep only. StepUser is not called, so no step
            // statistic or tutorial notification follows.
            if (complite)
            {
                ItemManager.inst.IncSelectBonus();
                OnStep();
                GameSfx.UseItem(itemType);
            }
            return complite;
        }
        #endregion
        /// <summary>
        /// Выделяет камешек по индексу.
        /// </summary>
        public void SelectJewel(Index index)
        {
            // An item chosen in ItemManager takes precedence over selection. The tap goes to
            // TryUseItem, and the selection is left untouched.
            if (!isActiveField) return;
            if (ItemManager.inst.selectItemType != ItemManager.ItemType.None)
            {
                TryUseItem(index, ItemManager.inst.selectItemType);
                return;
            }
            if (!field.CanUseCell(index)) return;
            OnSelectJewelEvent(field.IndexToItr(index));
            
            // A second tap on a neighbour of the selected piece starts a player swap. Any other
            // tap moves the selection to the new cell.
            if (indexSelect != null)
            {
                if (field.IsNext(index, indexSelect))
                {
                    PlayerSwapJewels(index, indexSelect);
                }
                else
                {
                    OnSelectIndex(index);
                }
            }
            else
            {
                OnSelectIndex(index);
            }
        }

        /// <summary>
        /// Clears the selection when its cell is swapped, moved by a fall or destroyed, so the
        /// highlight never points at a piece that has left.
        /// </summary>
        public void CheckUnselect(Index srcIndex)
        {
            if (indexSelect != null && srcIndex.Equals(indexSelect))
            {
                indexSelect = null;
                gf.OnUnselectJewel();
            }
        }
        
        /// <summary>
        /// Сохраняет и выбирает фишку на поле.
        /// </summary>
        void OnSelectIndex(Index index)
        {
            indexSelect = index;
            gf.OnSelectJewel(index);
        }

        /// <summary>
        /// Without a selection, nothing counts as next to it.
        /// </summary>
        public bool IsNextSelectIndex(Index index)
        {
            if (indexSelect != null)
            {
                return field.IsNext(indexSelect, index);
            }
            return false;
        }
        
        void ResumeGame()
        {
            // Finishes every effect on the pieces, including the shiver, then raises
            // ResumeGameEvent.
            StopShiver();
			ResumeGameEvent();
        }
        
        /// <summary>
        /// Запускает все эффекты дрожания для камешков на поле.
        /// </summary>
        public void StartShiver()
        {
			// Raises EndGameEvent before the effects start. Pieces on box cells do not shiver.
			EndGameEvent();
            for (int itr = 0; itr < field.numCells; ++itr) 
            {
                var jewel = gf.GetJewel(itr);
                if (!jewel)// Нет камня
                    continue;
                if (field.IsBox(itr))
                    continue;
                var effProc = FxManager.GetEffectProc(jewel.gameObject);
                effProc.AddEffect(new FxShiver(jewel.gameObject, 0));
            }
        }
        /// <summary>
        /// Останавливает все эффекты дрожания для камешков на поле.
        /// </summary>
        public void StopShiver()
        {
            // DoneFx finishes every effect on each piece, not only the shiver.
            foreach (var jewel in gf.GetAllJewels())
            {
                if (jewel)
                    FxManager.DoneFx(jewel.gameObject);
            }
        }

        public void SpillField()
        {
            // Spills the pieces, then the tiles, then the DiggerLogic contents when that component
            // is present.
            if (gameObject == null) return;
            for (int itr = 0; itr < field.numCells; ++itr) 
            {
                var jewel = gf.GetJewel(itr);
                if (jewel)
                    FxManager.Spill(jewel.gameObject, 2);
            }

            var tiles = gf.GetAllTiles();
            foreach (var tile in tiles)
            {
                FxManager.Spill(tile, 2);
            }
            DiggerLogic diggerLogic = GetComponent<DiggerLogic>();
            if (diggerLogic) diggerLogic.SpillField();
        }
        
        #region Actions

        /// <summary>
        /// Игрок меняет местами камешки.
        /// </summary>
        /// <param name="index1">Первый камешек.</param>
        /// <param name="index2">Второй камешек.</param>
        public void PlayerSwapJewels(Index index1, Index index2, bool back = false)
        {
            // A player swap lasts 0.2 s and is never a ladybug swap. back = true marks the
            // automatic reversal after a failed swap.
            AddSwapAction(index1, index2, back, 0.2f, false);
            GameSfx.SwapJewel(back);
        }
        
        /// <summary>
        /// Меняет местами два камня в игре
        /// </summary>
        /// <param name="index1">Адресс первоого камешка</param>
        /// <param name="index2">Адресс второго камешка</param>
        /// <param name="back">Если истина, то обратная перестановка</param>
        /// <param name="timeFx">На какое время swap</param>
        public void AddSwapAction(Index index1, Index index2, bool back, float timeFx, bool isLedybug)
        {
            // Both cells must hold a piece, because both transforms are read. The grid swap
            // happens at once, and the transforms are first snapped to their original cells so the
            // animation starts from exact positions. Both cells stay locked until the
            // SwapJewelsAction completes.
            int itr1 = field.IndexToItr(index1);
            int itr2 = field.IndexToItr(index2);
            SwapJewelEvent(itr1, itr2);
            CheckUnselect(index1);
            CheckUnselect(index2);
            var jewel1 = gf.GetJewel(itr1);
            var jewel2 = gf.GetJewel(itr2);
			field.SetLock(itr1, true);
			field.SetLock(itr2, true);
            jewel1.transform.localPosition = gf.IndexToWorldPoint(index1);
            jewel2.transform.localPosition = gf.IndexToWorldPoint(index2);
            gf.SwapJawels(itr1, itr2);
            AddAction(new SwapJewelsAction(jewel1.transform, jewel2.transform, timeFx, back, isLedybug, itr1, itr2));
        }

        public bool haveActions
        {
            get { return _actions.Count > 0; }
        }

        /// <summary>
        /// Добавляем анимацию действия.
        /// </summary>
        /// <param name="act">Анимация</param>
        public void AddAction(JewelAction act)
		{
            // Subscribers see the action before it joins the queue. Actions added while Update is
            // looping get their first tick in that same frame.
            OnAddJewelActionEvent(act);
			_actions.Add(act);			
		}
		
		/// <summary>
        /// Добавляем анимацию блокировки камешка.
		/// </summary>
		/// <param name="itr">адрес</param>
		/// <param name="time">время на которое лочим</param>
        public void LockJewel(int itr, float time)
		{
			// The lock is released, and the cell's match check queued, when the LockJewelAction
			// completes in OnCompleteAction.
			field.SetLock(itr, true);
			AddAction(new LockJewelAction(time, itr));  
        }

        /// <summary>
        /// Cells with a destroy action in flight. An entry is added when the action is queued and
        /// removed when it completes.
        /// </summary>
        HashSet<int> _tempDestroyIters = new HashSet<int>();
        
        /// <summary>
        /// Добавляем действия по уничтожению камня.
        /// </summary>
        /// <param name="jewel">Камень</param>
        /// <param name="itr">Его индекс</param>
        /// <param name="timeFx">Время на анимацию</param>
        public void AddDestroyJewelAction(Jewel jewel, int itr, float timeFx)
        {
            // A second destroy request for a cell that is already in flight is only logged, and no
            // duplicate action is queued.
            if (_tempDestroyIters.Add(itr))
            {
                jewel.isDestroy = true;
                field.SetLock(itr, true);
                AddAction(new DestroyJewelAction(jewel.transform, timeFx) {itr = itr});
            }
            else Debug.LogError("AddDestroyJewelAction " + itr);
        }
        
        /// <summary>
        /// Срабатывает после анимации уничтожения камешка.
        /// </summary>
        /// <param name="act">Анимация</param>
        public void OnCompleteDestroyJewelAction(DestroyJewelAction act)
        {
            // Freeing the entry first lets a later piece in the same cell be destroyed again.
            _tempDestroyIters.Remove(act.itr);
            OnDestroyJewel(field.ItrToIndex(act.itr));
        }
        
        ///<summary>
        /// check any cells by horizontal line for next TWIST
        ///</summary>
        public bool CanUseHorizontalBonus(Index srcIndex)
        {
            // True when any cell in srcIndex's row has a non-negative type.
            Index checkIndex = srcIndex.Clone();
            for (checkIndex.i = 0; checkIndex.i < field.cols; ++checkIndex.i)
            {
                if (field.GetType(checkIndex) >= 0)
                    return true;
            }
            return false;
        }
        ///<summary>
        /// check any cells by vertical line for next TWIST
        ///</summary>
        public bool CanUseVerticalBonus(Index srcIndex)
        {
            // True when any cell in srcIndex's column has a non-negative type.
            Index checkIndex = srcIndex.Clone();
            for (checkIndex.j = 0; checkIndex.j < field.rows; ++checkIndex.j)
            {
                if (field.GetType(checkIndex) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lock all working(falling) jewels
        /// </summary>
        /// <param name="isLock">Lock state</param>
        public void LockFallJewels(bool isLock)
        {
            // Sets or clears the lock on the destination cell of every fall and bailer still in
            // the queue. Their completion unlocks those cells again regardless.
            foreach (JewelAction act in _actions)
            {
                if (act is FallJewelsAction || act is BailerAction)
                {
                    field.SetLock(act.itr, isLock);
                }
            }
        }
        #endregion Actions
    }
}
