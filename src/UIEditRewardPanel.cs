/*
 * Edits a level's reward list. Every child of List after the first is a UIEditRewardTryList cloned
 * from the hidden Prefab. Init destroys those rows and builds one per entry of level.reward. Save
 * rebuilds level.reward from the rows and skips any row without items. LateUpdate restacks and
 * renumbers the rows every frame.
 */
using UnityEngine;

public class UIEditRewardPanel : MonoBehaviour {
    public UIEditRewardTryList Prefab;
    public Transform List;

    void Awake()
    {
        Prefab.gameObject.SetActive(false);
    }
    public void Init(LevelManager.LevelData level)
    {
        // Child 0 is skipped here and in the other loops, because the rows start at index 1.
        for (int i = 1; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }

        foreach (var elem in level.reward)
        {
            var list = CreateItem();
            list.Init(elem);
        }
    }

    public void AddTryItem()
    {
        var list = CreateItem();
        list.AddItem();
    }

    UIEditRewardTryList CreateItem()
    {
        // Clones are activated because the Prefab itself was hidden in Awake. The false argument
        // keeps their local layout values when parented.
        UIEditRewardTryList list = Instantiate<UIEditRewardTryList>(Prefab);
        list.gameObject.SetActive(true);
        list.transform.SetParent(List, false);
        return list;
    }

    /// <summary>
    /// Stacks rows top-down: each row's y is minus the summed heights above it, with each height
    /// taken from its ContentSizeFitter child and at least 32. For example, heights 20 and 50 put
    /// the first three rows at 0, -32 and -82. Rows are also numbered from 1.
    /// </summary>
    public void RefreshChild()
    {
        float val = 0;
        for (int i = 1; i < List.childCount; i++)
        {
            RectTransform child = List.GetChild(i) as RectTransform;
            Vector2 pos = child.anchoredPosition;
            pos.y = -val;
            child.anchoredPosition = pos;
            float h = (child.GetComponentInChildren<UnityEngine.UI.ContentSizeFitter>().transform as RectTransform).sizeDelta.y;
            val += h > 32 ? h : 32;

            child.GetComponent<UIEditRewardTryList>().numText.text = i.ToString();
        }
    }


    void LateUpdate()
    {
        RefreshChild();
    }

    public void Save(LevelManager.LevelData level)
    {
        level.reward.Clear();
        for (int i = 1; i < List.childCount; i++)
        {
            RectTransform child = List.GetChild(i) as RectTransform;
            LevelManager.RewardDataList li = new LevelManager.RewardDataList();
            child.GetComponent<UIEditRewardTryList>().Save(li);
            // Rows with no reward items are not added to the level.
            if (li.rewards.Count > 0)
                level.reward.Add(li);
        }
    }
}
