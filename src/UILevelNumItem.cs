/*
 * Selects the level whose zero-based index is this GameObject's name.
 */
using UnityEngine;

public class UILevelNumItem : MonoBehaviour {

    public void OnClick()
    {
        int index = int.Parse(this.name);
        UILevelPanel.inst.OnSelectLevel(index);
    }
}
