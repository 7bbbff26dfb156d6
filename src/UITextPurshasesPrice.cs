/*
 * Writes one jewel pack's text into the attached label once at Start: the case value when isCase
 * is set, otherwise the pack's price string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextPurshasesPrice : MonoBehaviour
{
    private Text text;
    public bool isCase;
    public int pack;

    void Start()
    {
        text = GetComponent<Text>();
        if (isCase)
        {
            text.text = InAppPurchase.inst.GetCaseJewelsPack(pack).ToString();
        }
        else
        {
            text.text = InAppPurchase.inst.GetPriceJewelsPack(pack);
        }
    }

}
