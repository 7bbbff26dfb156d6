/*
 * Shows one jewel kind with saw assets and reacts to jdLogic's down event. On that event it plays
 * a sound, shows an effect at the jewel's column, hides the jewel by scaling it to zero, and adds
 * a 0.25 s timed action to Match3Logic.
 */
using UnityEngine;
using Match3;
using Fx;
namespace Match3 {
    public class BeamLogic : MonoBehaviour {
        Match3Logic logic;
        UIBeamLogic ui;
        void Awake() {
            Spawner.inst.assets.SwapData( "Jewel7", "JewelSaw" );

            logic = GetComponent<Match3Logic>();
            logic.jdLogic.OnDownEvent += OnDownJewel;
            logic.jdLogic.needArrow = false;

            ChangeIcon();
        }
        /// <summary>
        /// Runs in both Awake and OnDestroy, and is skipped when no GameController exists.
        /// </summary>
        void ChangeIcon() {
            if( GameController.inst ) {
                GameController.inst.GetComponent<Assets>().SwapData( "SawIcon", "t_downElem" );
            }
        }
        void OnDestroy() {
            ChangeIcon();
        }
        void Start() {
            ui = FindObjectOfType<UIBeamLogic>();
        }
        void OnDownJewel( Jewel jewel ) {
            GameSfx.SawWork();
            var index = logic.gf.WorldPointToIndex( jewel.transform.localPosition );
            ui.ShowFx( index.i, jewel.transform.position );
            jewel.transform.localScale = Vector3.zero;
            logic.AddAction( new TimeJewelAction( null, 0.25f ) );
        }
    }
}
