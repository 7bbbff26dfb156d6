/*
 * Manages ladybugs, which are jewels carrying a Bug component that climb the board. Init places
 * bugs from level data and reads the spawn limits and allowed types, and Start hooks the match
 * logic's events. A step sets _canStep; when all actions finish, one randomly chosen bug that can
 * move swaps with the cell toward the top. After a move, a new bug spawns in a bottom cell once
 * enough jewels have matched since the last spawn. Matched bugs and bugs in released cells are
 * dropped from the list.
 */
using System.Collections.Generic;
using Fx;
using UnityEngine;

namespace Match3
{
	public class LadybugController : MonoBehaviour
	{
		#region Fields
		private List<Bug> _bugs;
		private GameField gf;
		private	bool _canStep;
		private List<int> _bugTypes;
		private int numNext;
		private int numMax;
		private int numDestroy;

		/// <summary>
		/// spawnBugs is compared with spawnBugsMax. It is lowered only for released or inactive
		/// bugs, so matched bugs still count toward the limit.
		/// </summary>
		private int spawnBugs;
		private int spawnBugsMax;
		#endregion Fields

		#region MonoBehaviour

		private void Awake()
		{
			_bugs = new List<Bug>();
			_bugTypes = new List<int>();
			gf = GetComponent<GameField>();
		}

		#endregion MonoBehaviour

		#region Methods

		public void Init(LevelManager.LevelData levelData)
		{
			// Indexes are space-separated cell iterators. Each cell's jewel is replaced by a bug
			// of that cell's type.
			if(levelData.bugs.indexes != string.Empty)
			{
				string[] indexes = levelData.bugs.indexes.Split(' ');
				foreach(var index in indexes)
				{
					int itr = int.Parse(index);
					int type = gf.field.GetType (itr);
					gf.RemoveJewel(itr);
					AddBug(type, gf.field.ItrToIndex(itr));
				}
			}

			spawnBugsMax = levelData.GetRequirementNeed ("t_bag");
			// With no placed bugs and no valid spawn setup, the component removes itself, except
			// when an EditorField is present.
			if(_bugs.Count == 0)
			{
				if(!levelData.bugs.IsValid() || spawnBugsMax == 0)
				{
					if(GetComponent<EditorField>() == null)
					{
						Destroy (this);
						return;
					}
				}
			}
			numNext = levelData.bugs.next;
			numMax = levelData.bugs.max;

			if(levelData.bugs.types != string.Empty)
			{
				// Types are separated by semicolons, unlike the spaces used between indexes.
				string[] typeBugs = levelData.bugs.types.Split (';');
				foreach(var type in typeBugs)
				{
					_bugTypes.Add(int.Parse(type));
				}
			}
		}

		/// <summary>
		/// spawnBugs drops only if the Bug was still listed, so repeated calls for the same jewel
		/// count once.
		/// </summary>
		public void SafeDestroyBug (Jewel jewel)
		{
			if(jewel != null && _bugs.Remove (jewel.GetComponent<Bug>()))
			{
				spawnBugs --;
				Debug.LogWarning ("SafeDestroyBug!");
			}
		}
		#endregion Methods

		#region Logic
		void Start ()
		{
			gf.m3Logic.PreCompleteAllActionEvent.AddListener (OnCompleteAllActionHandler, 10);
			gf.m3Logic.ReleaseCellEvent += OnReleaseCellHandler;
			gf.m3Logic.MatchJewelEvent += OnMatchJewelHandler;
			gf.m3Logic.OnStepEvent += OnStepHandler;
			gf.m3Logic.isDynamic = false;
		}

		void CheckValidBugs ()
		{
			// Iterates backwards so that RemoveAt does not skip the next element.
			for(int i = _bugs.Count - 1; i >= 0; i--)
			{
				Bug bug = _bugs[i];
				if(!bug.gameObject.activeSelf)
				{
					_bugs.RemoveAt (i);
					spawnBugs--;
					Debug.LogWarning ("CheckValidBugs");
				}
			}
		}

		private void OnCompleteAllActionHandler()
		{
			// Acts only when no actions remain and a step has happened since the last run.
			// _canStep is cleared afterwards, so there is at most one bug move and one spawn per
			// step.
			if (!enabled || gf.m3Logic.haveActions)
				return;

            if (_canStep && !gf.m3Logic.haveActions)
            {
                CheckValidBugs();
                if (_bugs.Count > 0)
                {
                    List<Bug> bugsLeft = new List<Bug>(_bugs);
                    // Bugs are tried in random order until one moves; if none can move, nothing
                    // happens.
                    while (bugsLeft.Count > 0)
                    {
                        //выбираем жучка рандомом
                        int id = UnityEngine.Random.Range(0, bugsLeft.Count);
                        Bug bug = bugsLeft[id];
                        bugsLeft.RemoveAt(id);
                        if (MoveUpBug(bug))
                            break;
                    }
                }
                // A spawn needs room under the total limit, fewer than numMax live bugs, and at
                // least numNext matches since the last spawn. numDestroy resets even if no bug
                // gets placed.
                if (spawnBugs < spawnBugsMax && _bugs.Count < numMax && numDestroy >= numNext)
                {
                    numDestroy = 0;
                    CreateRandomBug();
                }
                _canStep = false;
            }
		}

		bool MoveUpBug (Bug bug)
		{
			Index index = gf.WorldPointToIndex(bug.transform.localPosition);
			if(!gf.algorithm.IsTopCell(index))
			{
				// Clone leaves the bug's own index untouched. The decremented j is the target
				// cell, which must be usable and must not already hold a bug.
				Index dIndex = index.Clone();
				dIndex.j--;
				int itr = gf.field.IndexToItr(dIndex);
				Jewel jewel = gf.GetJewel(itr);
				if(gf.field.CanUseCell(dIndex) && jewel.GetComponent<Bug>() == null)
				{
					MoveUp(dIndex, index);
					bug.Move();
					return true;
				}
			}
			return false;
		}

		private void OnStepHandler()
		{
			_canStep = true;
		}

		private void OnMatchJewelHandler(int itr)
		{
			numDestroy ++;
			if(_bugs.Count == 0)
				return;
			
			Jewel jewel = gf.GetJewel(itr);
			if(jewel != null)
			{
				Bug bug = jewel.GetComponent<Bug>();
				if(bug != null)
				{
					GameSfx.LadybugDestroy();
					GameStatistic.SendVar(StatID.MatchBag, 1);
					_bugs.Remove(bug);
				}
			}
		}

		private void OnReleaseCellHandler(int itr)
		{
			SafeDestroyBug (gf.GetJewel(itr));
		}

		public	Jewel CreateBug(int typeJewel)
		{
			GameObject bugObject = Spawner.Instantiate ("Ladybug", transform);
			Jewel jewel = bugObject.GetComponent<Jewel>();
			jewel.type = typeJewel;
			bugObject.GetComponent<Bug>().RefreshType (typeJewel);
			return jewel;
		}

		void CreateRandomBug()
		{
			if(_bugTypes.Count == 0)
				return;
			List<int> columns = new List<int>();
			// Candidate columns are 1 through 7. Columns already holding a bug are skipped, and
			// the rest are drawn at random without repeats.
			for(int i = 1; i < 8; i++)
			{
				columns.Add (i);
			}
			HashSet<int> bugColumns = new HashSet<int>();
			foreach(var bug in _bugs)
			{
				bugColumns.Add (gf.WorldPointToIndex(bug.transform.localPosition).i);
			}

			while(columns.Count > 0)
			{
				int id = Random.Range(0, columns.Count);
				int i = columns[id];
				columns.RemoveAt (id);
				if(bugColumns.Contains (i))
					continue;
				Index index = gf.algorithm.GetBottomCell(i);
				if(gf.field.CanUseCell (index) && _CreateBug (index))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Tries each allowed type on the cell in random order and keeps the first one that forms
		/// no match. If every type matches, the original type is restored and false is returned.
		/// </summary>
		private bool _CreateBug(Index index)
		{
			int itr = gf.field.IndexToItr (index);
			int type = gf.field.GetType (itr);

			List<int> testTypes = new List<int>(_bugTypes);
			do
			{
				int id = Random.Range(0, testTypes.Count);
				int testType = testTypes[id];

				gf.field.SetType(itr, testType);
				testTypes.RemoveAt (id);

				if(!gf.algorithm.IsMatch (itr))
				{
					// The old jewel gets its destroy effect and is removed before AddBug puts the
					// bug into the same cell.
					FxManager.OnJewelDestroy (gf.GetJewel(itr));
					gf.RemoveJewel(itr);
					FxManager.ShowLadybug (AddBug(testType, index).gameObject);
					return true;
				}
			}
			while (testTypes.Count > 0);
			
			gf.field.SetType(itr, type);
			return false;
		}

		private Bug AddBug(int typeJewel, Index index)
		{
			// Every placement, whether from level data or a spawn, raises spawnBugs.
			spawnBugs ++;
			int itr = gf.field.IndexToItr(index);
			Jewel jewel = CreateBug(typeJewel);
			jewel.transform.localPosition = gf.IndexToWorldPoint (index);
			gf.SetJewel (itr, jewel);
			Bug bug = jewel.GetComponent<Bug>();
			_bugs.Add (bug);
			return bug;
		}

		private void MoveUp(Index index1, Index index2)
		{
			gf.m3Logic.AddSwapAction (index1, index2, true, 1f, true);
			GameSfx.LadybugMove();
		}
		#endregion Logic
	}
}
