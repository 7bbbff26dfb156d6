/*
 * Runs the board rules of a match-3 game on a Field. It finds matches along rows and columns,
 * searches for swaps that would make one, and plays a turn in discrete Step calls. A swap is
 * started with StartSwapElements. Each Step then confirms the swap or swaps it back, checks queued
 * cells for matches, drops elements into empty cells below, and fills the remaining holes with
 * types chosen so they make no match. Matched cells are released, and a bonus held by a released
 * cell destroys a row, a column or an area in turn, which can chain into further bonuses. The four
 * events report each swap, fall, destruction and new element as it happens in the field.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Match3 {
    public class Algorithm {
        /// <summary>
        /// Type ids below JEWEL_DOWN_TYPE, that is 0 to 6, are ordinary jewels that can match (see
        /// IsValidType). The ids from here on are special: 9 to 11 are the brick kinds, and
        /// COUNT_TYPES is one past the last id.
        /// </summary>
        public const int JEWEL_DOWN_TYPE = 7;
        public const int SUPER_BONUS_TYPE = 8;
        public const int JEWEL_BRICK_TYPE = 9;
        public const int JEWEL_BRICK2_TYPE = 10;
        public const int JEWEL_BRICK3_TYPE = 11;
        public const int COUNT_TYPES = 12;


        /// <summary>
        /// Each event starts with an empty handler, so the code raises it without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event System.Action<int, int> OnFallElementEvent = (a, b) => { };
        public event System.Action<int, int> OnSwapElementsEvent = (a, b) => { };
        public event System.Action<int> OnDestroyElementEvent = a => { };
        public event System.Action<int> OnNewElementEvent = a => { };


        /// <summary>
        /// The swap waiting for the next Step: the two cells, whether it is a swap back, and isProc
        /// while it is pending.
        /// </summary>
        private class StepSwapElems {
            public int itr1;
            public int itr2;
            public bool isBack;
            public bool isProc = false;
        }
        public TypeGenerator typeGenerator { get; private set; }
        public Field field { get; private set; }
        /// <summary>
        /// Reused by every _CheckMatchLine walk so a match check allocates no Index; after a walk
        /// it holds the last cell visited.
        /// </summary>
        Index _indexCheckHelper = new Index();
        StepSwapElems swapElems = new StepSwapElems();
        /// <summary>
        /// Cells to test for a match on the next CheckMatchElems: both cells of a confirmed swap
        /// and the landing cell of every fall.
        /// </summary>
        List<int> checkMatchElems = new List<int>();

        /// <summary>
        /// Builds the field and generator, then applies SetDefault, so a new instance is usable
        /// without further setup.
        /// </summary>
        public Algorithm() {
            field = new Field();
            typeGenerator = new TypeGenerator();
            SetDefault();
        }
        public void SetDefault() {
            field.Init( 9, 9 );
            typeGenerator.SetDefault( 5 );
        }

        public int GetRandomTypeJewel() {
            return typeGenerator.Generate();
        }
        /// <summary>
        /// Draws types until one placed at itr would not form a match, then returns that type; the
        /// caller writes it. Example: if drawing 3 would line up with neighbours of type 3 and make
        /// a match, 3 is rejected and another type is drawn.
        /// </summary>
        public int GenerateRandomTypeJewel( int itr ) {
            int t = -1;
            do {
                t = GetRandomTypeJewel();
                field.SetType( itr, t );
            } while ( IsMatch( itr ) );
            // The trial type is removed so the cell stays empty until the caller sets it.
            field.SetType( itr, -1 );
            return t;
        }
        public bool IsJewelDownOrSuperBonus( int itr ) {
            int t = field.GetType( itr );
            return IsJewelDownType( t ) || t == SUPER_BONUS_TYPE;
        }
        public bool IsJewelDown( int itr ) {
            return IsJewelDownType( field.GetType( itr ) );
        }
        public bool IsJewelDownOrBrick( int itr ) {
            int type = field.GetType( itr );
            return IsJewelDownType( type ) || IsJewelBrickType( type );
        }
        public static bool IsJewelDownType( int typeJewel ) {
            return typeJewel == JEWEL_DOWN_TYPE;
        }
        /// <summary>
        /// The Index overloads here and below return false for indexes outside the field instead of
        /// converting them.
        /// </summary>
        public bool IsJewelDown( Index index ) {
            if( field.IsValidIndex( index ) ) {
                return IsJewelDown( field.IndexToItr( index ) );
            }
            return false;
        }
        /// <summary>
        /// True only for the three brick ids: 9 &gt; 8 and 11 &lt; 12 pass, while 8 and 12 fail.
        /// </summary>
        public static bool IsJewelBrickType( int typeJewel ) {
            return typeJewel > JEWEL_BRICK_TYPE - 1 && typeJewel < JEWEL_BRICK3_TYPE +1;
        }
        public bool IsJewelBrick( int itr ) {
            return IsJewelBrickType( field.GetType( itr ) );
        }
        public bool IsJewelBrick( Index index ) {
            if( field.IsValidIndex( index ) ) {
                return IsJewelBrick( field.IndexToItr( index ) );
            }
            return false;
        }

        /// <summary>
        /// Scans the row of cur from column 0 towards cur and stops at the first cell that is not
        /// blank. The result is therefore the leftmost non-blank cell up to cur, or cur itself.
        /// Example: columns 0 and 1 blank, column 2 filled and cur at column 5 gives column 2.
        /// </summary>
        public Index GetExtLeftIndex( Index cur ) {
            Index index = cur.Clone();
            index.i = 0;
            while( index.i != cur.i ) {
                if( !IsCellBlank( index ) ) {
                    break;
                }
                index.i++;
            }
            return index;
        }
        /// <summary>
        /// Mirrors GetExtLeftIndex from the last column leftward. GetExtUpIndex and GetExtDownIndex
        /// do the same in the column of cur.
        /// </summary>
        public Index GetExtRightIndex( Index cur ) {
            Index index = cur.Clone();
            index.i = field.cols - 1;
            while( index.i != cur.i ) {
                if( !IsCellBlank( index ) ) {
                    break;
                }
                index.i--;
            }
            return index;
        }
        public Index GetExtUpIndex( Index cur ) {
            Index index = cur.Clone();
            index.j = 0;
            while( index.j != cur.j ) {
                if( !IsCellBlank( index ) ) {
                    break;
                }
                index.j++;
            }
            return index;
        }
        public Index GetExtDownIndex( Index cur ) {
            Index index = cur.Clone();
            index.j = field.rows - 1;
            while( index.j != cur.j ) {
                if( !IsCellBlank( index ) ) {
                    break;
                }
                index.j--;
            }
            return index;
        }


        /// <summary>
        /// True on the last row, or when every cell below it in the column is blank.
        /// </summary>
        public bool IsBottomCell( Index index ) {
            if( index.j >= field.rows - 1 ) {
                return true;
            }
            Index cur = index.Clone();
            while( ( ++cur.j ) < field.rows ) {
                if( !IsCellBlank( cur ) ) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Walks up from the last row and returns the lowest non-blank cell of column i. If the
        /// column is all blank, the loop ends with j at -1 and that index is returned.
        /// </summary>
        public Index GetBottomCell( int i ) {

            Index cur = new Index();
            {
                cur.i = i;
                cur.j = field.rows - 1;
            }
            while( cur.j >= 0 ) {
                if( !IsCellBlank( cur ) ) {
                    return cur;
                }
                cur.j--;
            }
            return cur;
        }
        /// <summary>
        /// Walks down from row 0 and returns the first non-blank cell of column i; GetLeftCell does
        /// the same along row j from column 0.
        /// </summary>
        public Index GetTopCell( int i ) {

            Index cur = new Index();
            {
                cur.i = i;
                cur.j = 0;
            }
            while( cur.j <= field.rows ) {
                if( !IsCellBlank( cur ) ) {
                    return cur;
                }
                cur.j++;
            }
            return cur;
        }
        public Index GetLeftCell( int j ) {

            Index cur = new Index();
            {
                cur.i = 0;
                cur.j = j;
            }
            while( cur.i <= field.cols ) {
                if( !IsCellBlank( cur ) ) {
                    return cur;
                }
                cur.i++;
            }
            return cur;
        }
        /// <summary>
        /// Returns the rightmost non-blank cell of row j, or column -1 when the whole row is blank.
        /// </summary>
        public Index GetRightCell( int j ) {

            Index cur = new Index();
            {
                cur.i = field.cols - 1;
                cur.j = j;
            }
            while( cur.i >= 0 ) {
                if( !IsCellBlank( cur ) ) {
                    return cur;
                }
                cur.i--;
            }
            return cur;
        }
        /// <summary>
        /// True on row 0, or when every cell above it in the column is blank.
        /// </summary>
        public bool IsTopCell( Index index ) {
            if( index.j == 0 ) {
                return true;
            }
            Index cur = index.Clone();
            while( ( --cur.j ) >= 0 ) {
                if( !IsCellBlank( cur ) ) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Both blank flags count here; IsSkipCell narrows this to blank cells that are not boxes.
        /// </summary>
        public bool IsCellBlank( Index index ) {
            return field.IsState( index, CellFlag.Blank ) || field.IsState( index, CellFlag.SpecialBlank );
        }

        /// <summary>
        /// Finds where an element at srcIndex would fall to. It moves down, passes over skip cells
        /// and records each empty cell it reaches. It stops at a filled cell, or at an empty cell
        /// flagged Bailer, which is not taken. It returns srcIndex when nothing below is free.
        /// Example: from row 3, with row 4 empty, row 5 a skip cell, row 6 empty and row 7 filled,
        /// the result is row 6.
        /// </summary>
        public Index GetDownEmptyCell( Index srcIndex ) {
            Index index = srcIndex.Clone();
            var resultIndex = index.Clone();
            index.j++;
            while( true ) {
                if( IsSkipCell( index ) ) {
                    index.j++;
                }
                else {
                    if( field.IsEmpty( index ) ) {
                        if( field.IsState( index, CellFlag.Bailer ) ) {
                            break;
                        }
                        resultIndex.CopyFrom( index );
                        index.j++;
                    }
                    else {
                        break;
                    }
                }
            }
            return resultIndex;
        }


        public bool IsBlockCell( int itr ) {
            return field.IsState( itr, CellFlag.Block )|| field.IsBox( itr )||field.IsFreeze(itr);
        }
        public bool IsSkipCell( Index index ) {
            return IsCellBlank( index ) && !field.IsState( index, CellFlag.Box );
        }
        /// <summary>
        /// True only when the cell can match, the cell right below carries the Bailer flag and the
        /// cell below that is empty.
        /// </summary>
        public bool CanBailerDown( Index index ) {
            if( field.CanMatchCell( index ) ) {
                Index down = index.Clone();
                ++down.j;
                if( field.IsState( down, CellFlag.Bailer ) ) {
                    ++down.j;
                    return field.IsEmpty( down );
                }
            }
            return false;
        }
        public bool IsValidTypeCell( int itr ) {
            return IsValidType( field.GetType( itr ) );
        }
        public bool IsValidTypeCell( Index index ) {
            return IsValidType( field.GetType( index ) );
        }
        /// <summary>
        /// Only 0 to 6 are ordinary matchable types; -1, written into cleared cells, and the
        /// special ids 7 and up are excluded.
        /// </summary>
        public static bool IsValidType( int typeJewel ) {
            return typeJewel >= 0 && typeJewel < JEWEL_DOWN_TYPE;
        }
        
        public bool CanDestroyJewel( Index index ) {
            if( field.IsValidIndex( index ) ) {
                return CanDestroyJewel( field.IndexToItr( index ) );
            }
            return false;
        }
        public bool CanDestroyJewel( int itr ) {
            return field.CanDestroy( itr ) && IsValidTypeCell( itr );
        }
        /// <summary>
        /// Looks for a match already on the board by testing every cell; no swap is tried here.
        /// </summary>
        public bool HasMatch() {
            var index = new Index();
            for( int k = 0; k < field.numCells; k++ ) {
                field.ItrToIndex( k, index );
                if( IsMatch( index ) ) {
                    return true;
                }
            }
            return false;
        }
        public bool IsMatch( int itr ) {
            return IsMatch( field.ItrToIndex( itr, null ) );
        }
        public bool IsMatch( Index index ) {
            MatchResult result = _CheckMatch( index, true );
            return result.isMatch;
        }
        public MatchResult _CheckMatch( int itr ) {
            return _CheckMatch( field.ItrToIndex( itr, null ) );
        }
        /// <summary>
        /// A cell is checked only if the field allows matching there and it holds an ordinary type,
        /// so bricks, special types and empty cells never start a match.
        /// </summary>
        public bool CanCheckMatch( Index srcIndex ) {
            return field.CanMatchCell( srcIndex ) && IsValidTypeCell( srcIndex );
        }

        /// <summary>
        /// Collects same-type runs in four directions: left and right go into horizontal, down and
        /// up into vertical. Each line starts one step away, so the source cell is never added by
        /// the lines. MatchResult.isMatch decides whether the runs make a match. A match comes back
        /// as a clone of the helper, and anything else as MatchResult.Empty.
        /// </summary>
        public MatchResult _CheckMatch( Index srcIndex, bool checkLock = true ) {
            if( !CanCheckMatch( srcIndex ) ) {
                return MatchResult.Empty;
            }
            MatchResult res = MatchResult.Helper;
            res.checkItr = field.IndexToItr( srcIndex );
            Index offset = new Index();
            _CheckMatchLine( srcIndex, res.horizontal, offset.Set( 1, 0 ), checkLock );
            _CheckMatchLine( srcIndex, res.horizontal, offset.Set( -1, 0 ), checkLock );
            _CheckMatchLine( srcIndex, res.vertical, offset.Set( 0, 1 ), checkLock );
            _CheckMatchLine( srcIndex, res.vertical, offset.Set( 0, -1 ), checkLock );
            return res.isMatch ? ( res.Clone() ) : MatchResult.Empty;
        }
        /// <summary>
        /// Walks from srcIndex by offset one cell at a time and adds each cell that field.CheckType
        /// accepts against srcIndex. It stops at the field edge, at the first rejected cell, or at
        /// a locked cell when checkLock is set. Example: cells at columns 0 and 1 pass and the one
        /// at column 3 fails; checking column 2 adds columns 1 and 0 on the left walk and nothing
        /// on the right.
        /// </summary>
        void _CheckMatchLine( Index srcIndex, List<int> iters, Index offset, bool checkLock ) {
            Index _index = this._indexCheckHelper;
            srcIndex.CopyTo( _index, offset.i, offset.j );


            while( field.IsValidIndex( _index ) ) {
                if( checkLock && field.IsLock( _index ) ) {
                    break;
                }
                if( field.CheckType( srcIndex, _index ) ) {
                    iters.Add( field.IndexToItr( _index ) );
                }
                else {
                    break;
                }
                _index.Offset( offset );
            }
        }

        /// <summary>
        /// Tries a move without keeping it. It swaps cur and next, checks cur, checks next only if
        /// cur gives nothing, then swaps back so the field is unchanged. On a match, indexes[0] and
        /// pairItr are set to the other cell of the pair, where the matching jewel started, while
        /// checkItr stays the checked cell. Returns Empty when the cells are not adjacent or next
        /// is not usable.
        /// </summary>
        MatchResult SwapAndCheckIndexes( Index cur, Index next ) {
            MatchResult result = MatchResult.Empty;
            if( field.IsNext( cur, next ) && field.CanUseCell( next ) ) {
                field.Swap( cur, next );
                result = _CheckMatch( cur, true );
                if( result.isMatch ) {
                    result.indexes[0] = field.IndexToItr( next );
                    result.pairItr = field.IndexToItr( next );
                }
                else {
                    result = _CheckMatch( next, true );
                    if( result.isMatch ) {
                        result.indexes[0] = field.IndexToItr( cur );
                        result.pairItr = field.IndexToItr( cur );
                    }
                }
                field.Swap( cur, next );
            }
            return result;
        }

        /// <summary>
        /// Like SwapAndCheckIndexes, but only tests next, where cur's jewel lands, and leaves the
        /// result as _CheckMatch built it. Here next must be unlocked, and CanUseCell is not
        /// checked.
        /// </summary>
        public MatchResult SwapAndCheckIndexesCur( Index cur, Index next ) {
            if( !field.IsLock(next) && field.IsNext(cur, next)) {
                field.Swap( cur, next );
                MatchResult result = _CheckMatch( next, true );
                field.Swap( cur, next );
                return result;
            }
            return MatchResult.Empty;
        }
        /// <summary>
        /// Tries moving the jewel at curIndex right, left, down and up, in that order, and is true
        /// for the first swap that makes a match at the landing cell. With checkItr other than -1,
        /// that match must also contain checkItr in its indexes. A locked curIndex gives false at
        /// once.
        /// </summary>
        public bool SearchMatchCur(Index curIndex, int checkItr = -1) {
            if(field.IsLock(curIndex)) {
                return false;
            }
            var index = new Index();
            index.CopyFrom(curIndex);
            ++index.i;
            var res = SwapAndCheckIndexesCur(curIndex, index);
            if(res.isMatch) {
                if(checkItr == -1 || res.indexes.IndexOf(checkItr) >= 0) {
                    return true;
                }
            }
            index.CopyFrom(curIndex);
            --index.i;
            res = SwapAndCheckIndexesCur(curIndex, index);
            if(res.isMatch) {
                if(checkItr == -1 || res.indexes.IndexOf(checkItr) >= 0) {
                    return true;
                }
            }
            index.CopyFrom(curIndex);
            ++index.j;
            res = SwapAndCheckIndexesCur(curIndex, index);
            if(res.isMatch) {
                if(checkItr == -1 || res.indexes.IndexOf(checkItr) >= 0) {
                    return true;
                }
            }
            index.CopyFrom(curIndex);
            --index.j;
            res = SwapAndCheckIndexesCur(curIndex, index);
            if(res.isMatch) {
                if(checkItr == -1 || res.indexes.IndexOf(checkItr) >= 0) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Visits every cell once, starting at a random one and wrapping from the last cell to 0,
        /// and returns the first move found. When there is none it returns null, not Empty.
        /// Example: with 81 cells and a start of 79, the order is 79, 80, 0, 1 and on up to 78.
        /// </summary>
        public MatchResult SearchMatchRandom() {
            int startItr = UnityEngine.Random.Range( 0, field.numCells );
            MatchResult result = MatchResult.Empty;
            Index cur = new Index();
            Index next = new Index();
            for( int itr = startItr, i = 0; i < field.numCells; ++i, itr = ( itr == field.numCells - 1 ? 0 : itr + 1 ) ) {
                field.ItrToIndex( itr, cur );
                if( field.CanUseCell( cur ) ) {
                    next.CopyFrom( cur );
                    // Only right and down are tried: a pair with a left or upper neighbour is
                    // tried from that neighbour, and the check covers both cells, so each adjacent
                    // pair is covered once.
                    ++next.i;
                    result = SwapAndCheckIndexes( cur, next );
                    if( !result.isMatch ) {
                        next.CopyFrom( cur );
                        ++next.j;
                        result = SwapAndCheckIndexes( cur, next );
                    }
                    if( result.isMatch ) {
                        return result.Clone();
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Lists every move on the board. Both the right and the down swap of each usable cell are
        /// tried, so one cell can appear in two results.
        /// </summary>
        public List<MatchResult> SearchMatchList() {
            List<MatchResult> results = new List<MatchResult>();
            MatchResult result;
            Index cur = new Index();
            Index next = new Index();
            for( int itr = 0; itr < field.numCells; ++itr ) {
                field.ItrToIndex( itr, cur );
                if( field.CanUseCell( cur ) ) {
                    next.CopyFrom( cur );
                    ++next.i;
                    result = SwapAndCheckIndexes( cur, next );
                    if( result.isMatch ) {
                        results.Add( result.Clone() );
                    }
                    next.CopyFrom( cur );
                    ++next.j;
                    result = SwapAndCheckIndexes( cur, next );
                    if( result.isMatch ) {
                        results.Add( result.Clone() );
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Lists at most one move per starting cell, trying right first and down only if right
        /// fails. Both cells of each found move are marked, so a later cell already marked is not
        /// used as a start.
        /// </summary>
        public List<MatchResult> SearchMatchAll() {
            HashSet<int> _checkedItrs = new HashSet<int>();
            List<MatchResult> results = new List<MatchResult>();
            MatchResult result;
            Index cur = new Index();
            Index next = new Index();
            for( int itr = 0; itr < field.numCells; ++itr ) {
                field.ItrToIndex( itr, cur );
                if( field.CanUseCell( cur ) && _checkedItrs.Add( itr ) ) {
                    next.CopyFrom( cur );
                    ++next.i;
                    result = SwapAndCheckIndexes( cur, next );
                    if( !result.isMatch ) {
                        next.CopyFrom( cur );
                        ++next.j;
                        result = SwapAndCheckIndexes( cur, next );
                    }
                    if( result.isMatch ) {
                        results.Add( result.Clone() );
                        _checkedItrs.Add( result.checkItr );
                        _checkedItrs.Add( result.pairItr );
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Drops a pending swap and any queued match checks without finishing them.
        /// </summary>
        public void Reset() {
            swapElems.isProc = false;
            checkMatchElems.Clear();
        }

        /// <summary>
        /// One tick of the turn, in a fixed order: finish a pending swap, resolve queued matches,
        /// let elements fall, then fill what is still empty. Falls queue their landing cells, so
        /// the next tick checks them. It returns true only when nothing is queued and no swap is
        /// pending. Example: an unmatched swap of a and b takes two ticks, one that starts the swap
        /// back and one that ends it.
        /// </summary>
        public bool Step() {
            if( swapElems.isProc ) {
                // Cleared first: a swap back started here sets it again.
                swapElems.isProc = false;
                SwapElements( swapElems.itr1, swapElems.itr2, !swapElems.isBack );
            }
            CheckMatchElems();
            CheckFall();
            CheckNew();
            return checkMatchElems.Count == 0 && !swapElems.isProc;
        }
        /// <summary>
        /// Swaps at once in the field and raises the swap event; the match test waits for the next
        /// Step. A swap with isBack set is not tested again.
        /// </summary>
        public void StartSwapElements( int itr1, int itr2, bool isBack ) {
            swapElems.isProc = true;
            swapElems.itr1 = itr1;
            swapElems.itr2 = itr2;
            swapElems.isBack = isBack;
            field.Swap( itr1, itr2 );
            OnSwapElementsEvent( itr1, itr2 );
        }
        /// <summary>
        /// For a forward swap, keeps it and queues both cells if either cell now matches; otherwise
        /// starts the swap back.
        /// </summary>
        void SwapElements( int itr1, int itr2, bool isCheck ) {
            if( !isCheck ) {
                return;
            }
            var res1 = _CheckMatch( itr1 );
            var res2 = _CheckMatch( itr2 );
            if( !res1.isMatch && !res2.isMatch ) {
                StartSwapElements( itr1, itr2, true );
            }
            else {
                checkMatchElems.Add( itr1 );
                checkMatchElems.Add( itr2 );
            }
        }


        /// <summary>
        /// With a bonus, the first cell in indexes is given bonusType and spared, and only the rest
        /// are destroyed. Without one, every listed cell is destroyed.
        /// </summary>
        void ProcMatchResult( MatchResult result ) {
            if( result.isBonus ) {
                field.SetBonus( result.indexes[0], result.bonusType );
                for( int i = 1; i < result.indexes.Count; ++i ) {
                    MatchElement( result.indexes[i] );
                }
            }
            else {
                foreach( var itr in result.indexes ) {
                    MatchElement( itr );
                }
            }
        }

        /// <summary>
        /// The bonus is read before DestroyElement releases the cell and is then set off from the
        /// same cell. Since ApplyBonus calls back into MatchElement, bonuses caught in a blast go
        /// off as well.
        /// </summary>
        void MatchElement( int itr ) {
            var bonus = field.GetBonus( itr );
            DestroyElement( itr );
            if( bonus != BonusType.None ) {
                ApplyBonus( itr, bonus );
            }
        }

        /// <summary>
        /// The event is raised before ReleaseCell, so listeners see the cell before it is released.
        /// </summary>
        void DestroyElement( int itr ) {
            OnDestroyElementEvent( itr );
            field.ReleaseCell( itr );
        }


        /// <summary>
        /// Scans columns from right to left and each column from the bottom row up, so lower
        /// elements fall first. Example: with rows 7 and 8 empty under elements at rows 5 and 6,
        /// row 6 moves to 8 first, and row 5 then falls to 7.
        /// </summary>
        public void CheckFall() {
            Index index = new Index();
            index.i = field.cols - 1;
            while( index.i >= 0 ) {
                index.j = field.rows - 1;
                while( index.j >= 0 ) {
                    CheckFall( index );
                    index.j--;
                }
                index.i--;
            }
        }
        /// <summary>
        /// Only cells that can match are moved. The element is swapped with the empty cell found
        /// below, the fall event gets source and target, and the target is queued for a match
        /// check.
        /// </summary>
        void CheckFall( Index index ) {
            if( !field.CanMatchCell( index ) ) {
                return;
            }
            Index emptyCell = GetDownEmptyCell( index );
            if( !index.Equals( emptyCell ) ) {
                OnFallElementEvent( field.IndexToItr( index ), field.IndexToItr( emptyCell ) );
                field.Swap( index, emptyCell );
                checkMatchElems.Add( field.IndexToItr( emptyCell ) );
            }
        }

        /// <summary>
        /// Each queued cell is checked against the board as it stands at its turn, including
        /// changes made by earlier results in the same pass.
        /// </summary>
        public void CheckMatchElems() {
            if( checkMatchElems.Count > 0 ) {
                for( int i = 0; i < checkMatchElems.Count; ++i ) {
                    var res = _CheckMatch( checkMatchElems[i] );
                    if( res.isMatch ) {
                        ProcMatchResult( res );
                    }
                }
                checkMatchElems.Clear();
            }
        }

        /// <summary>
        /// Uses the same scan order as CheckFall and gives every cell still empty a type from
        /// GenerateRandomTypeJewel, which avoids creating a match.
        /// </summary>
        public void CheckNew() {
            Index index = new Index();
            index.i = field.cols - 1;
            while( index.i >= 0 ) {
                index.j = field.rows - 1;
                while( index.j >= 0 ) {
                    int itr = field.IndexToItr( index );
                    if( field.IsEmpty( itr ) ) {
                        field.SetType( itr, GenerateRandomTypeJewel( itr ) );
                        OnNewElementEvent( itr );
                    }
                    index.j--;
                }
                index.i--;
            }
        }
        /// <summary>
        /// Each destroy gets a clone because the line loops overwrite the column or row of the
        /// index they are given.
        /// </summary>
        void ApplyBonus( int itr, BonusType bonusType ) {

            Index index = field.ItrToIndex( itr, null );
            switch( bonusType ) {
                case BonusType.HLine:
                    DestroyHorizontalLine( index.Clone() );
                    break;
                case BonusType.VLine:
                    DestroyVerticalLine( index.Clone() );
                    break;
                case BonusType.Cross:
                    DestroyHorizontalLine( index.Clone() );
                    DestroyVerticalLine( index.Clone() );
                    break;
                case BonusType.Bomb:
                    DestroyQuad( index.Clone(), 3 );
                    break;
                case BonusType.Bomb2:
                    DestroyQuad( index.Clone(), 5 );
                    break;
            }
        }
        /// <summary>
        /// Destroys the cells that field.GetNextQuad returns around index for count (3 for Bomb, 5
        /// for Bomb2) through MatchElement, so bonuses among them go off too.
        /// </summary>
        void DestroyQuad( Index index, int count ) {
            var list = field.GetNextQuad( index, count, -1 );
            for( int i = 0; i < list.Count; ++i ) {
                MatchElement( list[i] );
            }
        }
        /// <summary>
        /// Moves index.i across every column of the row, so the whole row is destroyed;
        /// DestroyVerticalLine does the same with index.j.
        /// </summary>
        void DestroyHorizontalLine( Index index ) {
            for( index.i = 0; index.i < field.cols; ++index.i ) {
                MatchElement( field.IndexToItr( index ) );
            }
        }
        void DestroyVerticalLine( Index index ) {
            for( index.j = 0; index.j < field.rows; ++index.j ) {
                MatchElement( field.IndexToItr( index ) );
            }
        }

    }
}
