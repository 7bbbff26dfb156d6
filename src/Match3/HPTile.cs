using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Hit points of a multi-hit tile or brick jewel. Each state object shows one hp value:
    /// states[0] for 1 hp, states[1] for 2 hp, and so on.
    /// </summary>
    public class HPTile : MonoBehaviour {
        public int hp = 1;
        public GameObject[] states;
        int _startHp;

        void Awake() {
            _startHp = hp;
        }

        /// <summary>
        /// Spawner sends Reset when it reuses a pooled brick: it comes back whole.
        /// </summary>
        void Reset() {
            hp = _startHp;
            TurnCurr(hp);
        }

        /// <summary>
        /// Takes one hit; true when no hp is left.
        /// </summary>
        public bool Damage() {
            hp--;
            TurnCurr(hp);
            return hp <= 0;
        }

        /// <summary>
        /// Shows the state of the given hp and hides the others.
        /// </summary>
        public void TurnCurr(int hp) {
            for (int i = 0; i < states.Length; i++) {
                states[i].SetActive(i == hp - 1);
            }
        }
    }
}
