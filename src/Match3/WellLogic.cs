using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a Well level; added by GameField.LoadLevel.
    /// </summary>
    public class WellLogic : MonoBehaviour {
    }
}
