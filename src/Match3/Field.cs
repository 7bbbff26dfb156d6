using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// 게임판이 가진 모든 셀 정보를 가지고 있습니다.<br />
    /// 이 클래스는 단지 데이터만 가지고 있습니다.
    /// </summary>
    [Serializable]
    public class Field
    {
        /// <summary>
        /// 게임판의 셀 정보입니다.
        /// </summary>
        public Cell[] cells;

        /// <summary>
        /// 게임판의 행 개수입니다.
        /// </summary>
        public int rows { get; private set; }

        /// <summary>
        /// 게임판의 열 개수입니다.
        /// </summary>
        public int cols { get; private set; }

        /// <summary>
        /// 게임판의 총 셀 개수입니다.
        /// </summary>
        public int numCells { get { return cols * rows; } }

        /// <summary>
        /// 이 게임판을 복사합니다.
        /// </summary>
        /// <returns>복사된 게임판을 반환합니다.</returns>
        public Field Clone()
        {
            // Init fills the array with fresh cells first, so every slot exists. Each slot is then
            // replaced by a clone of the matching source cell.
            var field = new Field();
            field.Init(rows, cols);
            for (int i = 0, count = cells.Length; i < count; i++)
                field.cells[i] = cells[i].Clone();
            return field;
        }

        /// <summary>
        /// 게임판의 초기설정을 합니다.
        /// </summary>
        /// <param name="rows">게임판의 행 개수입니다.</param>
        /// <param name="cols">게임판의 열 개수입니다.</param>
        public void Init(int rows, int cols)
        {
            this.rows = rows;
            this.cols = cols;
            // The array holds rows * cols cells, each newly created. Any cells held before are
            // discarded.
            cells = new Cell[numCells];
            for (int i = 0, itr = 0; i < cols; i++)
                for (int j = 0; j < rows; j++, itr++)
                    cells[itr] = new Cell();
        }

        /// <summary>
        /// 게임판을 초기화 합니다.
        /// </summary>
        public void Clear()
        {
            // This resets each cell in place. The board size and the array stay as they are.
            foreach (var cell in cells)
                cell.Clear();
        }

        /// <summary>
        /// 지정된 인덱스 셀을 비워줍니다.
        /// </summary>
        /// <param name="itr">셀의 인덱스 값입니다.</param>
        public void ReleaseCell(int itr)
        {
            var cell = SafeGetCell(itr);
            if (cell != null)
                cell.Release();
        }

        /// <summary>
        /// 지정된 인덱스 셀을 초기화 해줍니다.
        /// </summary>
        /// <param name="itr">셀의 인덱스 값입니다.</param>
        public void ClearCell(int itr)
        {
            var cell = SafeGetCell(itr);
            if (cell != null)
                cell.Clear();
        }

        /// <summary>
        /// 유효한 인덱스인지?
        /// </summary>
        public bool IsValidIndex(Index index)
        {
            // Here i is bounded by cols and j by rows.
            return index.i >= 0 && index.j >= 0 && index.i < cols && index.j < rows;
        }

        /// <summary>
        /// 유효한 인덱스인지?
        /// </summary>
        public bool IsValidItr(int itr)
        {
            return itr >= 0 && itr < numCells;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 타입 값을 지정합니다.
        /// </summary>
        public void SetType(Index index, int value)
        {
            if (IsValidIndex(index))
                SetType(IndexToItr(index), value);
        }

        /// <summary>
        /// 지정된 인덱스 셀의 타입 값을 지정합니다.
        /// </summary>
        public void SetType(int itr, int value)
        {
            if (!IsValidItr(itr))
                return;

            cells[itr].type = value;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 보너스 값을 지정합니다.
        /// </summary>
        public void SetBonus(Index index, BonusType value)
        {
            if (IsValidIndex(index))
                SetBonus(IndexToItr(index), value);
        }

        /// <summary>
        /// 지정된 인덱스 셀의 보너스 값을 지정합니다.
        /// </summary>
        public void SetBonus(int itr, BonusType value)
        {
            if (!IsValidItr(itr))
                return;

            cells[itr].bonus = value;
        }

        /// <summary>
        /// 지정된 인덱스 셀에 특정한 플래그를 추가합니다.
        /// </summary>
        public void AddState(int itr, CellFlag state)
        {
            var cell = SafeGetCell(itr);
            if (cell != null)
                cell.flag |= state;
        }

        /// <summary>
        /// 지정된 인덱스 셀에 특정한 플래그를 추가합니다.
        /// </summary>
        public void AddState(Index index, CellFlag state)
        {
            if (IsValidIndex(index))
                AddState(IndexToItr(index), state);
        }

        /// <summary>
        /// 지정된 인덱스 셀에서 특정한 플래그를 제거합니다.
        /// </summary>
        public void RemoveState(int itr, CellFlag state)
        {
            // XOR removes the bits only because IsState has just confirmed every bit of state is
            // set. Without that check, XOR would turn unset bits on. If state combines several
            // flags and only some are present, nothing is removed.
            if (IsState(itr, state))
                cells[itr].flag = cells[itr].flag ^ state;
        }

        /// <summary>
        /// 지정된 인덱스 셀에서 특정한 플래그를 제거합니다.
        /// </summary>
        public void RemoveState(Index index, CellFlag state)
        {
            if (IsValidIndex(index))
                RemoveState(IndexToItr(index), state);
        }

        /// <summary>
        /// 지정된 인덱스 셀이 특정한 플래그를 가지고 있는지?
        /// </summary>
        public bool IsState(int itr, CellFlag state)
        {
            var cell = SafeGetCell(itr);
            // A cell counts as having the state only when all the requested bits are set.
            // CellFlag.None therefore matches every in-range cell. An out-of-range itr is always
            // false.
            return cell != null ? (cell.flag & state) == state : false;
        }

        /// <summary>
        /// 지정된 인덱스 셀이 특정한 플래그를 가지고 있는지?
        /// </summary>
        public bool IsState(Index index, CellFlag state)
        {
            return IsValidIndex(index) ? IsState(IndexToItr(index), state) : false;
        }

        /// <summary>
        /// 지정된 인덱스 셀이 가지고 있지 '않은' 특정한 플래그를 확인합니다.
        /// </summary>
        public bool IsNotState(Index index, CellFlag state)
        {
            return IsValidIndex(index) && !IsState(IndexToItr(index), state);
        }

        /// <summary>
        /// 지정된 셀이 가진 플래그들을 모두 제거합니다.
        /// </summary>
        public void ClearState(int itr)
        {
            var cell = SafeGetCell(itr);
            if (cell != null)
                cell.flag = CellFlag.None;
        }

        /// <summary>
        /// 지정된 인덱스가 비워진 상태인가?
        /// </summary>
        public bool IsEmpty(Index index)
        {
            return IsValidIndex(index) && IsEmpty(IndexToItr(index));
        }

        /// <summary>
        /// 지정된 인덱스가 비워진 상태인가?
        /// </summary>
        public bool IsEmpty(int itr)
        {
            // A type of -1 marks an emptied cell. It only counts as empty if the cell could
            // otherwise take part in a match, so blank, boxed, locked or Bailer cells are never
            // empty.
            return IsValidCell(itr) && GetType(itr) == -1;
        }

        /// <summary>
        /// 이 셀이 매치 한번 당하는 것조차 가능한 블럭인가? (잠금상태는 무시됨, 타입 비움)
        /// </summary>
        public bool IsValidCell(Index index)
        {
            return IsValidIndex(index) && IsValidCell(IndexToItr(index));
        }

        /// <summary>
        /// 이 셀이 매치 한번 당하는 것조차 가능한 블럭인가? (잠금상태는 무시됨, 타입 비움)
        /// </summary>
        public bool IsValidCell(int itr)
        {
            // The cell's type is not checked here. A usable position with no piece still passes.
            return !IsLock(itr) && !IsBlank(itr) && !IsState(itr, CellFlag.Bailer) && !IsBox(itr);
        }

        /// <summary>
        /// 이 셀이 매치할 수 있는 블럭인가? (잠금상태는 무시됨)
        /// </summary>
        public bool CanMatchCell(Index index)
        {
            return IsValidIndex(index) ? CanMatchCell(IndexToItr(index)) : false;
        }

        /// <summary>
        /// 이 셀이 매치할 수 있는 블럭인가? (잠금상태는 무시됨)
        /// </summary>
        public bool CanMatchCell(int itr)
        {
            // This requires a non-negative type, unlike IsValidCell. Blank flags are not checked
            // here, only lock, type and box.
            return !IsLock(itr) && GetType(itr) >= 0 && !IsBox(itr);
        }

        /// <summary>
        /// 이 셀이 매치를 위한 스왑 가능한 블럭인가? (지나갈 수 있는가... 잠금상태는 무시됨, 타입 비움)
        /// </summary>
        public bool CanUseCell(Index index)
        {
            return IsValidIndex(index) ? CanUseCell(IndexToItr(index)) : false;
        }

        /// <summary>
        /// 이 셀이 매치를 위한 스왑 가능한 블럭인가? (지나갈 수 있는가... 잠금상태는 무시됨, 타입 비움)
        /// </summary>
        public bool CanUseCell(int itr)
        {
            // Swapping additionally excludes frozen cells and cells flagged Bee, on top of the
            // match rules.
            return CanMatchCell(itr) && !IsFreeze(itr) && !IsState(itr, CellFlag.Bee);
        }

        /// <summary>
        /// 잠금 블럭인지 확인합니다.
        /// </summary>
        /// <param name="index">셀 인덱스 값입니다.</param>
        public bool IsLock(Index index)
        {
            // An invalid index counts as locked, the same as an out-of-range itr.
            if (!IsValidIndex(index))
                return true;

            return cells[IndexToItr(index)].isLock;
        }

        /// <summary>
        /// 잠금 블럭인지 확인합니다.
        /// </summary>
        /// <param name="itr">셀 인덱스 값입니다.</param>
        public bool IsLock(int itr)
        {
            var cell = SafeGetCell(itr);
            // An out-of-range itr reports as locked. IsValidCell, CanMatchCell and CanUseCell rely
            // on this to reject bad indexes without a separate range check.
            return cell != null ? cell.isLock : true;
        }

        /// <summary>
        /// 잠금 블럭인지 설정합니다.
        /// </summary>
        /// <param name="index">셀 인덱스 값입니다.</param>
        /// <param name="value">설정할 값입니다.</param>
        public void SetLock(Index index, bool value)
        {
            if (!IsValidIndex(index))
                return;

            cells[IndexToItr(index)].isLock = value;
        }

        /// <summary>
        /// 잠금 블럭인지 설정합니다.
        /// </summary>
        /// <param name="itr">셀 인덱스 값입니다.</param>
        /// <param name="value">설정할 값입니다.</param>
        public void SetLock(int itr, bool value)
        {
            if (!IsValidItr(itr))
                return;

            cells[itr].isLock = value;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 타입을 반환합니다.
        /// </summary>
        public int GetType(Index index)
        {
            if (IsValidIndex(index))
                return GetType(IndexToItr(index));
            return -1;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 타입을 반환합니다.
        /// </summary>
        public int GetType(int itr)
        {
            if (!IsValidItr(itr))
                return -1;

            return cells[itr].type;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 보너스를 반환합니다.
        /// </summary>
        public BonusType GetBonus(Index index)
        {
            if (IsValidIndex(index))
                return GetBonus(IndexToItr(index));
            return BonusType.None;
        }

        /// <summary>
        /// 지정된 인덱스 셀의 보너스를 반환합니다.
        /// </summary>
        public BonusType GetBonus(int itr)
        {
            if (!IsValidItr(itr))
                return BonusType.None;

            return cells[itr].bonus;
        }

        /// <summary>
        /// 지정된 인덱스의 셀 데이터를 교환합니다.
        /// </summary>
        /// <param name="index0">셀1의 인덱스 값입니다.</param>
        /// <param name="index1">셀2의 인덱스 값입니다.</param>
        public void Swap(Index index0, Index index1)
        {
            if (!IsValidIndex(index0) || !IsValidIndex(index1))
                return;

            Swap(IndexToItr(index0), IndexToItr(index1));
        }

        /// <summary>
        /// 지정된 인덱스의 셀 데이터를 교환합니다.
        /// </summary>
        public void Swap(int itr1, int itr2)
        {
            // Only type and bonus change places. Flags and the lock stay with the board position,
            // so frozen, boxed or locked states do not move with the piece.
            var temp = GetType(itr1);
            SetType(itr1, GetType(itr2));
            SetType(itr2, temp);

            var tmpBonus = GetBonus(itr1);
            SetBonus(itr1, GetBonus(itr2));
            SetBonus(itr2, tmpBonus);
        }

        /// <summary>
        /// 두 셀의 타입이 일치하는지?
        /// </summary>
        public bool CheckType(Index index0, Index index1)
        {
            // A boxed cell never matches anything, even when its type is equal.
            if (IsBox(index0) || IsBox(index1))
                return false;

            // GetType returns -1 for invalid indexes as well as for emptied cells.
            return GetType(index0) == GetType(index1);
        }

        /// <summary>
        /// 두 셀이 서로 인접한 셀인지?
        /// </summary>
        public bool IsNext(Index index0, Index index1)
        {
            if (!IsValidIndex(index0) || !IsValidIndex(index1))
                return false;

            // Two cells are adjacent only when they differ by exactly 1 along one axis. Diagonal
            // cells and the same cell do not count.
            if (index0.i == index1.i && Mathf.Abs(index0.j - index1.j) == 1)
                return true;
            else if (index0.j == index1.j && Mathf.Abs(index0.i - index1.i) == 1)
                return true;
            return false;
        }

        /// <summary>
        /// 두 셀이 서로 인접한 셀인지?
        /// </summary>
        public bool IsNext(int itr1, int itr2)
        {
            // Both iterators are converted with fresh Index objects. Invalid results are rejected
            // by the Index overload.
            return IsNext(ItrToIndex(itr1, null), ItrToIndex(itr2, null));
        }

        public List<int> GetNext(int itr, List<int> list = null)
        {
            return GetNext(ItrToIndex(itr, null), list);
        }

        public List<int> GetNextQuad(Index index, int count = 3, int type = -1, List<int> list = null)
        {
            // A list passed in is cleared and reused, so callers can avoid allocations. Whatever
            // it held before is lost.
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            // The loop covers a square from index - half to index + half in both axes. For count =
            // 3 this is a 3x3 block around the index. An even count such as 4 still gives half =
            // 2, which is a 5x5 block. Cells outside the board are filtered by IsValidIndex.
            int half = count / 2;
            var temp = index.Clone();
            int ti = temp.i + half + 1;
            int tj = temp.j + half + 1;
            for (temp.i = index.i - half; temp.i < cols && temp.i < ti; temp.i++)
            {
                for (temp.j = index.j - half; temp.j < rows && temp.j < tj; temp.j++)
                {
                    if (IsValidIndex(temp))
                    {
                        var itr = IndexToItr(temp);
                        // A type of -1 means no type filter. Otherwise only cells whose type
                        // equals the given type are kept.
                        if (type == -1 || GetType(itr) == type)
                            list.Add(itr);
                    }
                }
            }

            return list;
        }

        public List<int> GetNextCross(Index index, int count, int type = -1, List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            // The loop builds a diamond: one column per pass, with the j span growing by one each
            // side until the middle column and then shrinking. For count = 3, half = 1 and columns
            // i-1, i, i+1 get j spans of 1, 3 and 1 cells, giving 5 in total. Cells off the board
            // are skipped, not clamped.
            int half = count / 2;
            var temp = index.Clone();
            temp.i -= half;
            int step = 0;
            for (int i = 0; i < count; i++)
            {
                temp.j = index.j;
                temp.j -= step;
                for (; temp.j < index.j + step + 1; temp.j++)
                {
                    if (IsValidIndex(temp))
                    {
                        var itr = IndexToItr(temp);
                        if (type == -1 || GetType(itr) == type)
                            list.Add(itr);
                    }
                }

                if (i < half)
                    step++;
                else
                    step--;

                temp.i++;
            }

            return list;
        }

        /// <summary>
        /// 지정된 인덱스로부터 상하좌우의 셀의 인덱스 값을 반환합니다.
        /// </summary>
        public List<int> GetNext(Index index, List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            // The order of the results is i+1, i-1, j-1, j+1. Each candidate passes through
            // IsNext, so neighbours off the board are dropped and the list can hold 2 to 4
            // entries.
            var temp = index.Clone();
            temp.CopyFrom(index);
            temp.i += 1;
            if (IsNext(index, temp))
                list.Add(IndexToItr(temp));

            temp.CopyFrom(index);
            temp.i -= 1;
            if (IsNext(index, temp))
                list.Add(IndexToItr(temp));

            temp.CopyFrom(index);
            temp.j -= 1;
            if (IsNext(index, temp))
                list.Add(IndexToItr(temp));

            temp.CopyFrom(index);
            temp.j += 1;
            if (IsNext(index, temp))
                list.Add(IndexToItr(temp));

            return list;
        }

        /// <summary>
        /// 1차원 배열의 셀 인덱스값을 2차원 배열의 인덱스 값으로 바꿉니다.
        /// </summary>
        /// <param name="itr">변환할 인덱스 값입니다.</param>
        /// <param name="result">출력할 변수입니다.</param>
        public Index ItrToIndex(int itr, Index result = null)
        {
            if (result == null)
                result = new Index();

            // The inverse of IndexToItr, dividing and taking the remainder by rows. With rows = 5,
            // itr 13 gives i = 2, j = 3. A new Index is allocated only when no result object is
            // passed in.
            result.i = itr / rows;
            result.j = itr % rows;
            return result;
        }

        /// <summary>
        /// 2차원 배열의 셀 인덱스 값을 1차원 배열의 인덱스 값으로 변환합니다.
        /// </summary>
        /// <param name="index">변환할 인덱스 값입니다.</param>
        public int IndexToItr(Index index)
        {
            // Column by column, as Init fills the array: i (the column) is scaled by rows. With
            // rows = 5, index (2, 3) gives 2 * 5 + 3 = 13. Callers here validate the index first;
            // the result is not range-checked.
            return index.i * rows + index.j;
        }

        public Cell SafeGetCell(Index index)
        {
            return IsValidIndex(index) ? GetCell(index) : null;
        }

        public Cell GetCell(Index index)
        {
            return GetCell(IndexToItr(index));
        }

        public Cell SafeGetCell(int itr)
        {
            return IsValidItr(itr) ? GetCell(itr) : null;
        }

        public Cell GetCell(int itr)
        {
            // There is no range check. An out-of-range itr throws, so SafeGetCell is the variant
            // that returns null instead.
            return cells[itr];
        }

        public int[] GetFillArray()
        {
            var result = new int[numCells];
            for (int i = 0; i < numCells; i++)
            {
                // 1 marks a blank cell and 0 marks every other cell, in itr order.
                result[i] = IsBlank(i) ? 1 : 0;
            }
            return result;
        }

        /// <summary>
        /// 비어있는 셀 인가?
        /// </summary>
        /// <param name="index">셀의 인덱스 값입니다.</param>
        public bool IsBlank(Index index)
        {
            return IsValidIndex(index) ? IsBlank(IndexToItr(index)) : false;
        }

        /// <summary>
        /// 비어있지 않은 셀 인가?
        /// </summary>
        /// <param name="index">셀의 인덱스 값입니다.</param>
        public bool IsNotBlank(Index index)
        {
            return IsValidIndex(index) && !IsBlank(IndexToItr(index));
        }

        /// <summary>
        /// 비어있는 셀 인가?
        /// </summary>
        /// <param name="itr">셀의 인덱스 값입니다.</param>
        public bool IsBlank(int itr)
        {
            // Blank, Block and SpecialBlank all count as blank.
            return IsState(itr, CellFlag.Blank) || IsState(itr, CellFlag.Block) || IsState(itr, CellFlag.SpecialBlank);
        }

        /// <summary>
        /// 파괴할 수 있는 셀인가?
        /// </summary>
        public bool CanDestroy(int itr)
        {
            // An out-of-range itr is not frozen or boxed, so it reports as destroyable.
            return !IsFreeze(itr) && !IsBox(itr);
        }

        /// <summary>
        /// 얼음상태의 셀 인가?
        /// </summary>
        public bool IsFreeze(int itr)
        {
            // Either freeze level counts as frozen.
            return IsState(itr, CellFlag.Freeze) || IsState(itr, CellFlag.Freeze2);
        }

        /// <summary>
        /// 얼음상태의 셀 인가?
        /// </summary>
        public bool IsFreeze(Index index)
        {
            return IsValidIndex(index) ? IsFreeze(IndexToItr(index)) : false;
        }

        /// <summary>
        /// 상자상태의 셀 인가?
        /// </summary>
        public bool IsBox(Index index)
        {
            return IsValidIndex(index) ? IsBox(IndexToItr(index)) : false;
        }

        /// <summary>
        /// 상자상태의 셀 인가?
        /// </summary>
        public bool IsBox(int itr)
        {
            // Box, Wood and Stone all count as a box.
            return IsState(itr, CellFlag.Box) || IsState(itr, CellFlag.Wood) || IsState(itr, CellFlag.Stone);
        }

        /// <summary>
        /// 유효한 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        /// <param name="list">리스트에 인덱스 값을 넣어줍니다.</param>
        public List<int> GetValidIndexes(List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (int itr = 0; itr < numCells; itr++)
            {
                if (IsValidCell(itr))
                    list.Add(itr);
            }
            return list;
        }

        /// <summary>
        /// 공격할 수 있는 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        /// <param name="list">리스트에 인덱스 값을 넣어줍니다.</param>
        public List<int> GetIndexesByAttack(List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (int itr = 0; itr < numCells; itr++)
            {
                // This takes swappable cells without the NoDamage flag.
                if (CanUseCell(itr) && !IsState(itr, CellFlag.NoDamage))
                    list.Add(itr);
            }
            return list;
        }

        /// <summary>
        /// 사용할 수 있는 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        /// <param name="list">리스트에 인덱스 값을 넣어줍니다.</param>
        public List<int> GetCanUseIndexes(List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (int itr = 0; itr < numCells; itr++)
            {
                if (CanUseCell(itr))
                    list.Add(itr);
            }
            return list;
        }

        /// <summary>
        /// 특정한 타입의 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        /// <param name="list">리스트에 인덱스 값을 넣어줍니다.</param>
        public List<int> GetIndexesByType(int type, List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (var itr = 0; itr < numCells; itr++)
            {
                // The type is compared directly, so type -1 returns emptied cells too. Boxed and
                // locked cells are excluded.
                if (cells[itr].type == type && !IsBox(itr) && !IsLock(itr))
                    list.Add(itr);
            }
            return list;
        }

        public int GetFirstItrByState(CellFlag flag)
        {
            for (int itr = 0; itr < numCells; itr++)
            {
                // Locked cells are skipped even when they carry the flag. The return is -1 when no
                // unlocked cell has it.
                if (IsLock(itr))
                    continue;
                if (IsState(itr, flag))
                    return itr;
            }
            return -1;
        }

        /// <summary>
        /// 특정한 상태값을 가진 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        /// <param name="list">리스트에 인덱스 값을 넣어줍니다.</param>
        public List<int> GetIndexesByState(CellFlag flag, List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (int itr = 0; itr < numCells; itr++)
            {
                // Locked cells are never listed.
                if (IsLock(itr))
                    continue;
                if (IsState(itr, flag))
                    list.Add(itr);
            }
            return list;
        }

        /// <summary>
        /// 비어있지 않은 셀들을 지정된 리스트에 넣어 반환합니다.
        /// </summary>
        public List<int> GetIndexesNotBlock(List<int> list = null)
        {
            if (list == null)
                list = new List<int>();
            else
                list.Clear();

            for (int itr = 0; itr < numCells; itr++)
            {
                // Only blank flags are tested here. Locked, boxed and frozen cells are all
                // included.
                if (!IsBlank(itr))
                    list.Add(itr);
            }
            return list;
        }
    }
}
