/*
 * Gathers statistics about the current board for difficulty tuning and an optional debug text
 * panel. Analize clears earlier results, takes all matches the algorithm finds, counts jewels per
 * type along with their cell iterators, and writes a summary when debugging is on.
 * GetShortAnalizeStr formats the level's complexity settings with the current complexity, combo
 * count and attempt counts. Those counts come from bot statistics in the Bot scene and from saved
 * results otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Match3
{
	public class Match3Analize : MonoBehaviour
	{
		public int tempCountCombo;
		/// <summary>
		/// Number of match results from the last Analize. tempCountCombo keeps a copy of it, which
		/// Reset zeroes.
		/// </summary>
		public int comboCount
		{
			get
			{
				return matchResults.Count;
			}
		}

		public bool debug = true;
		[SerializeField]
		private Text outText;
		
		public List<MatchResult> matchResults = new List<MatchResult>();
		private GameField gf;
		private Match3Logic logic;

		private int[] _countTypes = new int[Algorithm.COUNT_TYPES];
		/// <summary>
		/// One list per jewel type, holding the iterators of cells whose jewel has that type;
		/// filled by CalcTypes.
		/// </summary>
		public List<int>[] typeIters = new List<int>[Algorithm.COUNT_TYPES];

		private void Awake()
		{
			// The lists are created here, so CalcTypes works only after Awake.
			for(int i = 0; i < typeIters.Length; i++)
			{
				typeIters[i] = new List<int>();
			}
			gf = GetComponent<GameField>();
			logic = gf.m3Logic;
		}

		public void Reset()
		{
			matchResults.Clear();
			tempCountCombo = 0;
		}

		public	int GetCountByType(int type)
		{
			// Types beyond the array length return 0 instead of throwing.
			if(type < _countTypes.Length)
			{
				return _countTypes[type];
			}
			return 0;
		}

		public int GetCountAllType()
		{
			int count = 0;
			foreach(int c in _countTypes)
				count += c;
			return count;
		}

		public	void CalcTypes()
		{
			for(int i = 0; i < _countTypes.Length; i++)
			{
				// Both tallies are cleared first, so repeated calls don't accumulate.
				typeIters[i].Clear();
				_countTypes[i] = 0;
			}
			for(int i = 0; i < gf.field.numCells; i++)
			{
				Jewel jewel = gf.GetJewel (i);
				if(jewel == null)
					continue;
				// Jewel type indexes the arrays directly, so every type must be below COUNT_TYPES.
				typeIters[jewel.type].Add (i);
				_countTypes[jewel.type]++;
			}
		}

		public void Analize()
		{
			Reset();
			// The list returned by the algorithm replaces the one that was just cleared.
			matchResults = logic.algorithm.SearchMatchAll();
			tempCountCombo = comboCount;
			CalcTypes();
			RefreshOut();
		}


        public string GetShortAnalizeStr()
        {
            LevelManager.LevelData level = LevelManager.inst.selectLevelData;
            int trys = 0;
            int plays = 0;
            // In the Bot scene the counts come from the current bot record; elsewhere tc and sc
            // come from the saved level result.
            if(GameController.currentSceneName == "Bot")
            {
                trys = BotStaistic.inst.currRecord.tryCount;
                plays = BotStaistic.inst.currRecord.playCount;
            }
            else
            {
                trys = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).tc;
                plays = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).sc;
            }
            return string.Format("Diff:[{0:0.00} - {1:0.00}] = {2:0.00} // try:[{3}] Cur try: {4} // Combo: {5} // StartCount: {6}", level.complexity.min, level.complexity.value, gf.complexity, level.complexity.tryCount, trys, comboCount, plays);
        }

		private void RefreshOut()
		{
			// Nothing is written without a Text target or when debug is off.
			if(outText == null || !debug)
			{
				return;
			}
			outText.text = "types:\n";
			for(int i = 0; i < _countTypes.Length; i++)
			{
				int count = _countTypes[i];
				if(count > 0)
				{
					outText.text += string.Format("{0} : {1} \n", i, count);
				}
			}
			outText.text += "\ncombo: " + comboCount;
			// Level complexity and saved counts are appended only outside the editor.
			if(!gf.isEditor)
			{
				outText.text += "\n";
				outText.text += "\ncomplexity set: " + LevelManager.inst.selectLevelData.complexity.value;
				outText.text += "\ncomplexity min: " + LevelManager.inst.selectLevelData.complexity.min;
				outText.text += "\nneed try: " + LevelManager.inst.selectLevelData.complexity.tryCount;
				outText.text += "\n";
				outText.text += "\ncomplexity: " + gf.complexity;
				outText.text += "\ntry count: " + GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).tc;
				outText.text += "\nstart count: " + GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).sc;
			}
		}
	}
}
