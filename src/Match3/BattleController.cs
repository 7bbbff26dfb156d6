/*
 * Drives an enemy that may damage the board after a step event. Once Match3Logic reports that all
 * actions have finished, the controller may add an unfinished action and start the enemy
 * animation. When the animation reports completion, a target cell is picked and an effect flies to
 * it. Damage then completes the action and applies a damage kind drawn from a weighted generator:
 * destroy, freeze, or one of two brick types. The component's enabled flag gates the whole
 * sequence.
 */
using UnityEngine;
using System;
using Fx;
namespace Match3 {
    public class BattleController : MonoBehaviour {

        /// <summary>
        /// One instance, re-armed with isComplete false each turn; Match3Logic holds it as an
        /// action until Damage sets isComplete.
        /// </summary>
        CompleteAction stepAction;
        GameField gf;
        Match3Logic m3Logic;
        bool _canStep = false;
        UICharEnemyAnims UIEnemy;
        TypeGenerator stepGenerator = new TypeGenerator();
        /// <summary>
        /// Chance per turn from 0 to 1; Init sets it from a percentage, so 30 gives 0.3.
        /// </summary>
        float complexity = 0.3f;
        int selectItr = -1;

        /// <summary>
        /// The order matters: GetRandomStep casts the generator's index straight to this enum. So
        /// chance[0] weighs Brick, chance[1] Frezze, chance[2] Destroy and chance[3] Brick2.
        /// </summary>
        enum StepDamag {
            Brick, Frezze, Destroy,Brick2
        }
        public void Init(LevelManager.BattleData data) {
            complexity = data.complexity / 100f;
            stepAction = new CompleteAction(null);
            stepGenerator.Clear();
            // Only positive chances are added, so a zero chance leaves that damage kind out.
            for(int i = 0; i < data.chance.Length; ++i) {
                int chance = data.chance[i];
                if(chance>0) {
                    stepGenerator.Add(i,chance);
                }
            }
        }

        private void Awake() {
            gf = GetComponent<GameField>();
            m3Logic = GetComponent<Match3Logic>();
            stepGenerator.SetDefault( 3 );
        }
        // Use this for initialization
        void Start() {
            m3Logic.CompleteAllActionEvent.AddListener( OnCompleteAllAction, 40 );
            m3Logic.OnStepEvent += OnStepHandler;
            m3Logic.isDynamic = false;
            UIEnemy = FindObjectOfType<UICharEnemyAnims>();
            UIEnemy.OnStepCompleteEvent += OnStepComplete;
        }
        void EndGame() {
            enabled = false;
        }

        void Pause( bool pause ) {
            enabled = !pause;
        }
        void ResumeGame() {
            enabled = true;
        }
        void OnStepHandler() {
            _canStep = true;
        }
        /// <summary>
        /// _canStep is reset on every call, so the enemy acts at most once per step event.
        /// </summary>
        void OnCompleteAllAction() {
            if( enabled && _canStep
                && UnityEngine.Random.value <= complexity
                && gf.analize.comboCount > 0 ) {
                stepAction.isComplete = false;
                m3Logic.AddAction( stepAction );
                UIEnemy.Step();
            }
            _canStep = false;
        }
        void OnStepComplete() {
            // The target is stored here, so Damage hits the same cell the effect flew to.
            selectItr = m3Logic.GetRandomValidJewelItr( gf.analize.comboCount == 1, true );
            FxManager.EnemyStep( gameObject, UIEnemy.stickPick.position, gf.GetJewel(selectItr).transform.position );
        }
        void Damage() {
            stepAction.isComplete = true;
            switch( GetRandomStep() ) {
                case StepDamag.Destroy:
                    m3Logic.DestroyJewel( selectItr, 0.2f );
                    break;
                case StepDamag.Frezze:
                    gf.AddTile( selectItr, CellFlag.Freeze );
                    break;
                case StepDamag.Brick:
                    m3Logic.TurnJewelToJewel( selectItr, Algorithm.JEWEL_BRICK_TYPE );
                    break;
                case StepDamag.Brick2:
                    m3Logic.TurnJewelToJewel( selectItr, Algorithm.JEWEL_BRICK2_TYPE );
                    break;
            }
            gf.m3Logic.SendEventReleaseCell( selectItr );
        }

        StepDamag GetRandomStep() {
            int i = stepGenerator.Generate();
            // An index of -1 is logged and treated as Destroy.
            if(i == -1) {
                Debug.LogError( "BattleController.GetRandomStep - step == -1" );
                return StepDamag.Destroy;
            }
            return (StepDamag)i;
        }

    }
}
