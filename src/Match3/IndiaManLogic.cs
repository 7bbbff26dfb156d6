using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Marks a IndiaMan level; added by GameField.LoadLevel.
    /// </summary>
    public class IndiaManLogic : MonoBehaviour {
    }
}
