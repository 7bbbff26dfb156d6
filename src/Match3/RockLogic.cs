using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a Rock level; added by GameField.LoadLevel.
    /// </summary>
    public class RockLogic : MonoBehaviour {
    }
}
