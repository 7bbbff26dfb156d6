using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a Sfinks level; added by GameField.LoadLevel.
    /// </summary>
    public class SfinksLogic : MonoBehaviour {
    }
}
