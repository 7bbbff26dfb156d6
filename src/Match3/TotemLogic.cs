using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a Totem level; added by GameField.LoadLevel.
    /// </summary>
    public class TotemLogic : MonoBehaviour {
    }
}
