/*
 * Labels each child Text with its index in hierarchy order: the first reads 0, the second 1, and
 * so on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditNumCells : MonoBehaviour {

    void Awake()
    {
        var childs = GetComponentsInChildren<Text>();
        for (int i = 0; i < childs.Length; i++)
        {
            childs[i].text = i.ToString();
        }
    }
}
