using System.Collections.Generic;

namespace Match3
{
    /// <summary>
    /// A match found around checkItr: the same-type cells to the left and right (horizontal) and
    /// above and below (vertical), not counting checkItr itself.
    /// </summary>
    public class MatchResult
    {
        static readonly MatchResult _helper = new MatchResult();

        /// <summary>
        /// A new non-match on every get, so callers may change what they receive.
        /// </summary>
        public static MatchResult Empty { get { return new MatchResult(); } }

        /// <summary>
        /// One shared scratch result, cleared on every get. Keep a Clone(), not the helper.
        /// </summary>
        public static MatchResult Helper
        {
            get
            {
                _helper.Clear();
                return _helper;
            }
        }

        public int checkItr = -1;
        public int pairItr = -1;
        public List<int> horizontal = new List<int>();
        public List<int> vertical = new List<int>();

        /// <summary>
        /// The matched cells: the source cell first, then the lines of two or more.
        /// Filled by Clone() when empty; callers may overwrite it.
        /// </summary>
        public List<int> indexes = new List<int>();

        public bool isMatch { get { return horizontal.Count >= 2 || vertical.Count >= 2; } }

        /// <summary>
        /// A line of 5 gives Super, lines both ways (L or T) give Bomb, a line of 4 gives HLine
        /// when horizontal and VLine when vertical.
        /// </summary>
        public BonusType bonusType
        {
            get
            {
                if (horizontal.Count >= 4 || vertical.Count >= 4)
                    return BonusType.Super;
                if (horizontal.Count >= 2 && vertical.Count >= 2)
                    return BonusType.Bomb;
                if (horizontal.Count == 3)
                    return BonusType.HLine;
                if (vertical.Count == 3)
                    return BonusType.VLine;
                return BonusType.None;
            }
        }

        public bool isBonus { get { return bonusType != BonusType.None; } }

        public MatchResult Clone()
        {
            var result = new MatchResult();
            result.checkItr = checkItr;
            result.pairItr = pairItr;
            result.horizontal.AddRange(horizontal);
            result.vertical.AddRange(vertical);
            if (indexes.Count > 0)
            {
                result.indexes.AddRange(indexes);
            }
            else if (isMatch)
            {
                result.indexes.Add(checkItr);
                if (horizontal.Count >= 2)
                    result.indexes.AddRange(horizontal);
                if (vertical.Count >= 2)
                    result.indexes.AddRange(vertical);
            }
            return result;
        }

        void Clear()
        {
            checkItr = -1;
            pairItr = -1;
            horizontal.Clear();
            vertical.Clear();
            indexes.Clear();
        }
    }
}
