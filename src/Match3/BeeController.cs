/*
 * Manages bees that sit on cells belonging to a possible move and marks those cells with
 * CellFlag.Bee. After each step, once Match3Logic has no actions left, it may move one bee and
 * spawn another while under _maxCount, choosing from the moves in gf.analize.matchResults. A bee
 * leaves when its cell is released or the field is mixed. A bee also leaves when its jewel moves
 * and at most one move remains; otherwise it hops to another move. Each departure lowers _maxCount
 * by one and schedules it to rise again three steps later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fx;
using System.Linq;

namespace Match3 {
    public class BeeController : MonoBehaviour {
        /// <summary>
        /// Bees now in play; each bee's itr is its cell, or -1 when it has none.
        /// </summary>
        List<Bee> _beeList = new List<Bee>();
        int _maxCount = 4;
        const float flyAwayDistance = 12f;
        const float timeFx = 2f;
        const float reFlyChance = 0.5f;
        GameField gf;
        bool _canStep;
        int _stepNum;
        const int stepsRespawnBee = 3;
        /// <summary>
        /// Step numbers at which one lost slot of _maxCount comes back.
        /// </summary>
        List<int> _respawnStep = new List<int>();

        void Start() {
            gf = GetComponent<GameField>();
            gf.m3Logic.CompleteAllActionEvent.AddListener( OnCompleteAllActionHandler, 30 );
            gf.m3Logic.ReleaseCellEvent += OnReleaseCellHandler;
            gf.m3Logic.SwapJewelEvent += OnSwapJewelsHandler;
            gf.m3Logic.OnStepEvent += OnStepHandler;
            gf.m3Logic.PreMixFieldEvent += OnMixFieldHandler;
            gf.m3Logic.FallJewelEvent += OnFallJewelHandler;
            gf.m3Logic.isDynamic = false;
        }
        public void Init(LevelManager.BeeData data) {
            _maxCount = data.max;
        }
        void EndGame() {
            enabled = false;
            FlyAwayAll();
        }
        void OnStepHandler() {
            _canStep = true;
            _stepNum++;
            // Runs backwards so RemoveAt does not skip entries. Example: a bee leaving at step 5
            // adds 8, and at step 8 _maxCount grows by one.
            for(int i = _respawnStep.Count - 1; i >= 0; --i) {
                if(_stepNum >= _respawnStep[i]) {
                    _respawnStep.RemoveAt( i );
                    _maxCount++;
                }
            }
        }

        void Pause( bool pause ) {
            enabled = !pause;
        }
        void OnSwapJewelsHandler( int itr1, int itr2 ) {
            OnFallJewelHandler( itr1 );
            OnFallJewelHandler( itr2 );
        }
        /// <summary>
        /// When the jewel under a bee moves, the bee leaves if SearchMatchAll finds one move or
        /// none, and otherwise hops to one of them. The break also matters after FlyAway, which
        /// removes the bee from _beeList, so the foreach must not go on over the changed list.
        /// </summary>
        void OnFallJewelHandler( int itr ) {
            foreach( var bee in _beeList ) {
                if( bee.itr == itr ) {
                    var list = gf.algorithm.SearchMatchAll();
                    if( list.Count <= 1 ) {
                        FlyAway( bee );
                    }
                    else {
                        GameSfx.BeeHop();
                        ReFlyBee( bee, list );
                    }
                    break;
                }
            }
        }
        void OnMixFieldHandler() {
            FlyAwayAll();
        }

        void OnReleaseCellHandler( int itr ) {
            // As above, the break is needed because FlyAway removes the bee from the list being
            // enumerated.
            foreach( var bee in _beeList ) {
                if( bee.itr == itr ) {
                    FlyAway( bee );
                    break;
                }
            }
        }
        void OnCompleteAllActionHandler() {
            if(!enabled || !_canStep || gf.m3Logic.haveActions) {
                return;
            }
            // The first possible move is dropped. A copy of the list is then used up by ReFlyBee,
            // which removes entries while picking.
            var list = new List<MatchResult>(gf.analize.matchResults);
            if( list.Count <= 1 ) {
                return;
            }
            _canStep = false;
            list.RemoveAt( 0 );
            // About half the time, given reFlyChance, one random bee hops first and consumes moves
            // from the same list, so a new bee can not land on a move it took.
            if( _beeList.Count > 0 && UnityEngine.Random.value > reFlyChance ) {
                int index = UnityEngine.Random.Range( 0, _beeList.Count );
                GameSfx.BeeHop();
                ReFlyBee( _beeList[index], list );
            }
            if( _beeList.Count < _maxCount && list.Count > 0 ) {
                var beeGO = Spawner.Instantiate( "Bee", transform );
                var bee = beeGO.GetComponent<Bee>();
                _beeList.Add( bee );
                // Spawn point on the circle of radius flyAwayDistance, redrawn until x is not
                // negative, so new bees come in from the right.
                do {
                    bee.transform.position = UnityEngine.Random.insideUnitCircle.normalized * flyAwayDistance;
                } while( bee.transform.position.x < 0 );
                GameSfx.BeeAppear();
                ReFlyBee( bee, list );
            }
        }
        void FreeCell( Bee bee ) {
            if( bee.itr >= 0 ) {
                gf.field.RemoveState( bee.itr, CellFlag.Bee );
                bee.itr = -1;
            }
        }

        /// <summary>
        /// Draws moves at random and removes each from list, then picks one of the move's two cells
        /// at random. If that cell holds a ladybug, the other cell is tried, and a move with two
        /// ladybugs is skipped. If nothing usable is left the bee flies away; otherwise its old
        /// cell is freed before it takes the new one.
        /// </summary>
        void ReFlyBee( Bee bee, List<MatchResult> list ) {
            if( list.Count == 0 ) {
                FlyAway( bee );
                return;
            }
            int itr = -1;
            while( list.Count > 0 ) {
                int i = UnityEngine.Random.Range( 0, list.Count );
                var result = list[i];
                list.RemoveAt( i );
                bool isCheck = UnityEngine.Random.value > 0.5f;
                itr = isCheck ? result.checkItr : result.pairItr;
                if( gf.GetJewel( itr ).isLadybug ) {
                    itr = isCheck == false ? result.checkItr : result.pairItr;
                    if( gf.GetJewel( itr ).isLadybug ) {
                        itr = -1;
                        continue;
                    }
                }
                break;
            }
            if( itr == -1 ) {
                FlyAway( bee );
            }
            else {
                FreeCell( bee );
                Fly( bee, itr );
            }
        }

        void Fly( Bee bee, int itr ) {
            bee.itr = itr;
            gf.field.AddState( itr, CellFlag.Bee );
            AddFlyFx( bee.gameObject, gf.GetJewel( itr ).transform.localPosition );
        }
        /// <summary>
        /// Every departure, FlyAwayAll included, costs a slot until stepsRespawnBee steps later.
        /// The exit point is redrawn until x is not positive, so bees leave to the left.
        /// </summary>
        void FlyAway( Bee bee ) {
            GameSfx.BeeFlyAway();
            _maxCount--;
            _respawnStep.Add( _stepNum + stepsRespawnBee );
            FreeCell( bee );
            Vector2 offset;
            do {
                offset = UnityEngine.Random.insideUnitCircle.normalized * flyAwayDistance;
            } while( offset.x > 0 );
            AddFlyAwayFx( bee.gameObject, offset );

            _beeList.Remove( bee );
        }

        /// <summary>
        /// Always takes index 0, since FlyAway removes that bee; the loop ends when the list is
        /// empty.
        /// </summary>
        void FlyAwayAll() {
            while( _beeList.Count > 0 ) {
                FlyAway( _beeList[0] );
            }
        }

        /// <summary>
        /// Clears queued effects, so a departure replaces a flight in progress. It then plays fly,
        /// moves 1.2 s along a spline and destroys the object through the spawner.
        /// </summary>
        void AddFlyAwayFx( GameObject go, Vector2 to ) {
            var proc = FxManager.GetEffectProc( go );
            proc.ClearEffects();
            proc.AddEffect( new FxPlayAnim( go, 0f, "fly" ) {
                targetName = "core",
            } );
            proc.AddEffect( new FxMoveSpline( go, 1.2f ) {
                to = to,
                transitionFunction = Transitions.easeOut,
                bendOffset = UnityEngine.Random.value
            } );
            proc.AddEffect( new FxDestroySpawner( go, 0f ) );

        }

        /// <summary>
        /// Moves in local space to the jewel's local position over timeFx, then switches the core
        /// animation to idle.
        /// </summary>
        void AddFlyFx( GameObject go, Vector2 to ) {
            var proc = FxManager.GetEffectProc( go );
            proc.ClearEffects();
            proc.AddEffect( new FxPlayAnim( go, 0f, "fly" ) {
                targetName = "core",
            } ); ;
            proc.AddEffect( new FxMoveSpline( go, timeFx ) {
                to = to,
                transitionFunction = Transitions.easeOut,
                bendOffset = UnityEngine.Random.value,
                isLocal = true
            } );
            proc.AddEffect( new FxPlayAnim( go, 0f, "idle" ) {
                targetName = "core",
            } );
        }
    }

}
