using System;

namespace Match3
{
    /// <summary>
    /// One board cell: the piece type (-1 = none), its bonus, the tile flags and the lock.
    /// </summary>
    [Serializable]
    public class Cell
    {
        public int type = -1;
        public BonusType bonus = BonusType.None;
        public CellFlag flag = CellFlag.None;
        public bool isLock;

        public Cell Clone()
        {
            return new Cell { type = type, bonus = bonus, flag = flag, isLock = isLock };
        }

        /// <summary>
        /// Resets the piece, the flags and the lock.
        /// </summary>
        public void Clear()
        {
            type = -1;
            bonus = BonusType.None;
            flag = CellFlag.None;
            isLock = false;
        }

        /// <summary>
        /// Removes the piece only; the tile flags and the lock stay with the cell.
        /// </summary>
        public void Release()
        {
            type = -1;
            bonus = BonusType.None;
        }
    }
}
