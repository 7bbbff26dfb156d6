using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a Pyramid level (part 0.5) or a Pyramid2 level (part 1); added by GameField.LoadLevel.
    /// </summary>
    public class PyramidLogic : MonoBehaviour {
        public float part;
    }
}
