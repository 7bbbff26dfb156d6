/*
 * One reward row, with a type dropdown and a count input. Init selects the first option whose text
 * matches the type, and leaves the dropdown unchanged if none does. The delete button destroys the
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditRewardItem : MonoBehaviour {

    public InputField inputCount;
    public Dropdown dropdownType;

    public void Init(string type, int count)
    {
        for (int i = 0; i < dropdownType.options.Count; i++)
        {
            var op = dropdownType.options[i];
            if (op.text == type)
            {
                dropdownType.value = i;
                break;
            }
        }
        inputCount.text = count.ToString();
    }

    public string GetTypeReward()
    {
        return dropdownType.options[dropdownType.value].text;
    }

    public void OnDelClick()
    {
        Destroy(gameObject);
    }
}
