using UnityEngine;
using System.Collections.Generic;
using Fx;

namespace Match3 {
    /// <summary>
    /// Shows the box cells in play, where GameField makes no tile objects for Box and Box2.
    /// GameField lists the box cells a hit destroyed (destroyIters) or took the top layer of
    /// (damageIters); the covers follow at the end of the frame.
    /// </summary>
    public class DiggerLogic : MonoBehaviour {
        public List<int> destroyIters = new List<int>();
        public List<int> damageIters = new List<int>();
        GameField gf;
        Dictionary<int, GameObject> _covers = new Dictionary<int, GameObject>();

        void Awake() {
            gf = GetComponent<GameField>();
        }

        /// <summary>
        /// Covers the box cells of the loaded level.
        /// </summary>
        public void Init() {
            foreach (GameObject o in _covers.Values) {
                Destroy(o);
            }
            _covers.Clear();
            destroyIters.Clear();
            damageIters.Clear();
            for (int itr = 0; itr < gf.field.numCells; itr++) {
                if (gf.field.IsState(itr, CellFlag.Box2)) {
                    AddCover(itr, CellFlag.Box2);
                } else if (gf.field.IsState(itr, CellFlag.Box)) {
                    AddCover(itr, CellFlag.Box);
                }
            }
        }

        void LateUpdate() {
            // Box2 lies on a Box: its cell shows the Box under it.
            foreach (int itr in damageIters) {
                RemoveCover(itr, CellFlag.Box2);
                AddCover(itr, CellFlag.Box);
            }
            foreach (int itr in destroyIters) {
                RemoveCover(itr, CellFlag.Box);
            }
            damageIters.Clear();
            destroyIters.Clear();
        }

        void AddCover(int itr, CellFlag flag) {
            GameObject o = Instantiate(gf.assets.GetPrefab(flag.ToString()));
            o.transform.SetParent(transform, false);
            o.transform.localPosition = gf.IndexToWorldPoint(gf.field.ItrToIndex(itr));
            _covers[itr] = o;
        }

        void RemoveCover(int itr, CellFlag flag) {
            GameObject o;
            if (_covers.TryGetValue(itr, out o)) {
                _covers.Remove(itr);
                FxManager.DestroyTile(o, flag);
            }
        }

        /// <summary>
        /// End of the level: the covers fall off with the rest of the board.
        /// </summary>
        public void SpillField() {
            foreach (GameObject o in _covers.Values) {
                FxManager.Spill(o, 2);
            }
        }
    }
}
