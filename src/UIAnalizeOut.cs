/*
 * Copies the analizator's short summary into a text label every frame, in LateUpdate.
 */
using Match3;
using UnityEngine;
using UnityEngine.UI;

public class UIAnalizeOut : MonoBehaviour {

    public Match3Analize analizator;
    public Text outText;
    private void LateUpdate()
    {
        outText.text = analizator.GetShortAnalizeStr();
    }
}
