using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of UIChangeUserPanel's list: the player's name and the toggle that selects it.
/// </summary>
public class UIUserNameItem : MonoBehaviour
{
    public Text textName;
    public Toggle toggle;

    void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    void OnToggle(bool isOn)
    {
        // Only the row whose toggle is on selects its player.
        if (isOn && toggle.isOn)
            GetComponentInParent<UIChangeUserPanel>().OnSelectUser(textName.text);
    }
}
