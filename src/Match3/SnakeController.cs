using UnityEngine;
using System.Collections.Generic;

namespace Match3 {
    /// <summary>
    /// The path of the CellFlag.Snake cells, built in Awake from the loaded field. It starts at an
    /// end of the chain (a cell with one snake neighbour) and follows the neighbours; a closed loop
    /// starts at its first cell and ends with that cell again, which GameField's snake drawing
    /// expects.
    /// </summary>
    public class SnakeController : MonoBehaviour {
        List<Index> _path = new List<Index>();

        void Awake() {
            Field field = GetComponent<GameField>().field;
            List<int> cells = new List<int>();
            for (int itr = 0; itr < field.numCells; itr++) {
                if (field.IsState(itr, CellFlag.Snake)) {
                    cells.Add(itr);
                }
            }
            if (cells.Count == 0) {
                return;
            }
            int start = cells[0];
            foreach (int itr in cells) {
                if (SnakeNext(field, itr, cells).Count == 1) {
                    start = itr;
                    break;
                }
            }
            List<int> visited = new List<int>();
            int cur = start;
            while (cur >= 0) {
                visited.Add(cur);
                _path.Add(field.ItrToIndex(cur));
                int next = -1;
                foreach (int n in SnakeNext(field, cur, cells)) {
                    if (!visited.Contains(n)) {
                        next = n;
                        break;
                    }
                }
                cur = next;
            }
            // closed loop
            int last = visited[visited.Count - 1];
            if (visited.Count > 2 && field.IsNext(last, start)) {
                _path.Add(field.ItrToIndex(start));
            }
        }

        static List<int> SnakeNext(Field field, int itr, List<int> cells) {
            List<int> list = field.GetNext(itr);
            list.RemoveAll(n => !cells.Contains(n));
            return list;
        }

        /// <summary>
        /// The i-th cell of the path, or null past its end.
        /// </summary>
        public Index GetSnakeIndex(int i) {
            if (i < 0 || i >= _path.Count) {
                return null;
            }
            return _path[i];
        }
    }
}
