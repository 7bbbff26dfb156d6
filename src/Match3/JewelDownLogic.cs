/*
 * Tracks down jewels, which are removed when they reach a bottom cell, and decides when new ones
 * may spawn. Init counts the down cells already on the field and reads the level's requirement and
 * spawn rules. CheckDown removes a qualifying jewel, OnDestroyJewel counts destroyed jewels, and
 * OnSpawn records a newly spawned one. Optional arrows mark the bottom cells and jump when a down
 * jewel leaves there.
 */
using System.Collections.Generic;
using Fx;
using UnityEngine;

namespace Match3
{
	public class JewelDownLogic
	{
		public event System.Action<Jewel> OnDownEvent;
		public event System.Action<Jewel> OnSpawnEvent;

		private GameField gf;
		public bool isActive;
		private int countDestroyJewels;
		private int numDJByS;
		private int numSpawn;
		public int maxNumSpawn;
		private int maxNum;

		public int curNum;
		/// <summary>
		/// Complete once no down jewels remain on the field and the spawn quota is reached.
		/// </summary>
		public bool isComplete
		{
			get 
			{
				return (curNum == 0 && isMaxSpawn);
			}
		}

		public bool isMaxSpawn
		{
			get
			{
				return numSpawn >= maxNumSpawn;
			}
		}

		public bool needArrow = true;
		private Dictionary<int, GameObject> arrows = new Dictionary<int, GameObject> ();

		public JewelDownLogic()
		{
		}

		public void Init(LevelManager.LevelData level, GameField gf)
		{
			this.gf = gf;
			// Placed down jewels count toward both curNum and numSpawn, so with 2 placed and a
			// requirement of 5, only 3 more can spawn.
			int count = gf.field.GetIndexesByType ((int)SubType.Down).Count;
			int t_downElem = level.GetRequirementNeed ("t_downElem");
			// Spawn settings are read only when the level has this requirement; otherwise they
			// keep their current values, which default to 0, and maxNumSpawn 0 makes CanSpawn
			// false.
			if(t_downElem > 0)
			{
				numDJByS = level.JDNumD;
				maxNum = level.JDMax;
				maxNumSpawn = t_downElem;
			}
			curNum = count;
			numSpawn = count;
			isActive = count > 0 || t_downElem > 0;
			if(isActive && needArrow)
			{
				AddDownArrows ();
			}
		}

		public bool CanSpawn()
		{
			if(!isActive || maxNumSpawn == 0 || numSpawn >= maxNumSpawn)
			{
				return false;
			}

			// Needs strictly more destroyed jewels than numDJByS since the last spawn: with
			// numDJByS 3, the fourth destruction enables a spawn.
			return (curNum < maxNum && countDestroyJewels > numDJByS);
		}

		public bool CheckDown(Index srcIndex)
		{
			if(!isActive)
				return false;

			// Only a down jewel in a usable bottom cell qualifies. Its cell is locked and the
			// jewel is queued for destruction over 0.2 before listeners are told.
			if(gf.field.CanUseCell(srcIndex) && gf.algorithm.IsJewelDown(srcIndex) && gf.algorithm.IsBottomCell(srcIndex))
			{
				int itr = gf.field.IndexToItr(srcIndex);
				gf.field.SetLock(itr, true);
				gf.m3Logic.AddDestroyJewelAction (gf.GetJewel(itr), itr, 0.2f);
				FxManager.DestroyJewelDown (gf.GetJewel(itr));
				if(OnDownEvent != null)
				{
					OnDownEvent (gf.GetJewel (itr));
				}
				OnDown(itr);
				return true;
			}

			return false;
		}

		public void OnSpawn(Jewel jewel)
		{
			if(!isActive)
				return;
			// Resetting the counter restarts the wait before the next spawn may happen.
			countDestroyJewels = 0;
			numSpawn++;
			curNum ++;
			if(OnSpawnEvent != null)
				OnSpawnEvent (jewel);
		}

		public void OnDestroyJewel()
		{
			if(!isActive)
				return;
			countDestroyJewels++;
		}

		private void OnDown(int itr)
		{
			curNum--;
			GameStatistic.SendVar (StatID.DownElem, 1);
			GameObject arrow = null;
			if(arrows.TryGetValue (itr, out arrow))
			{
				FxManager.JumpArrow (arrow);
			}
		}

		private void AddDownArrows()
		{
			Index index = new Index();
			for(int col = 0; col < gf.field.cols; col++)
			{
				index = gf.algorithm.GetBottomCell (col);
				if(!gf.field.IsValidIndex(index))
					continue;

				// For a block cell, the arrow goes one row index lower (j - 1).
				if(gf.field.IsState(index, CellFlag.Block))
					index.j--;
				if(!gf.field.IsEmpty(index))
				{
					GameObject arrow = Spawner.Instantiate ("DownArrow", gf.transform);
					arrow.transform.localPosition = gf.IndexToWorldPoint (index);
					// Keyed by cell iterator so OnDown can find the arrow for the cell a jewel
					// left.
					arrows.Add (gf.field.IndexToItr(index), arrow);
				}
			}
		}
	}
}
