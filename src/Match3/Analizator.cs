/*
 * Wraps an Algorithm: Analize replaces the stored results with SearchMatchAll's list and counts
 * the bonus ones, and comboCount gives the number of results.
 */
using System.Collections.Generic;

namespace Match3
{
	public class Analizator
	{
		Algorithm _alg;
		
		List<MatchResult> _matchResults = new List<MatchResult>();
		public int bonusCount { get; private set; }
	
		public int comboCount { get { return _matchResults.Count; } }
		
		public Analizator(Algorithm algorithm)
		{
			_alg = algorithm;
		}

		public void Analize()
		{
			_matchResults = _alg.SearchMatchAll();
			// подсчитываем количество бонусов
			bonusCount = 0;
			foreach (var mr in _matchResults) 
			{
				if (mr.isBonus)
					bonusCount ++;
			}
		}
	}
}
