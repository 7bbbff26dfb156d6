/*
 * Counter label with two modes. With a flag set, it shows how many tiles carry that flag and
 * updates when GameField raises OnRefreshTile. With flag None and typeJewel set, it polls the
 * analyser's count for that jewel type every LateUpdate.
 */
using Match3;
using UnityEngine;
using UnityEngine.UI;

public class UIElemCount : MonoBehaviour {

    Text text;
    GameField gf;
    public CellFlag flag;
    public int typeJewel = -1;

    void Awake()
    {
        gf = FindObjectOfType<GameField>();
        text = GetComponent<Text>();
        if (flag != CellFlag.None)
        {
            // Only flagged counters subscribe; OnDestroy takes the handler off the GameField.
            gf.OnRefreshTile += RefreshTextTile;
        }
    }

    void OnDestroy()
    {
        if (flag != CellFlag.None && gf)
            gf.OnRefreshTile -= RefreshTextTile;
    }

    public void Refresh()
    {
        RefreshTextTile(flag);
    }

    public void RefreshTextTile(CellFlag flag)
    {
        // The event fires for every flag; only events for this label's own flag change its text.
        if (flag == this.flag)
        {
            text.text = gf.GetTileCount(flag).ToString();
        }
    }

    private void LateUpdate()
    {
        if (typeJewel >= 0 && flag == CellFlag.None)
        {
            text.text = gf.analize.GetCountByType(typeJewel).ToString();
        }
    }
}
