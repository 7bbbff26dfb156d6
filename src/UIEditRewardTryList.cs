/*
 * One reward try: a list of UIEditRewardItem rows cloned from a hidden Prefab, with child 0 of
 * List not counted as a row. Init replaces existing rows with one per reward, and AddItem adds a
 * "coins" row with count 0. Save appends each row's type and parsed count to the given list
 * without clearing it first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditRewardTryList : MonoBehaviour {

    public Transform List;
    public UIEditRewardItem Prefab;
    public Text numText;
    

    void Awake()
    {
        Prefab.gameObject.SetActive(false);
    }

    public void Init(LevelManager.RewardDataList list)
    {
        for (int i = 1; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        foreach (var elem in list.rewards)
        {
            var item = CreateItem();
            item.Init(elem.type, elem.count);
        }
    }

    public void AddItem()
    {
        var item = CreateItem();
        item.Init("coins", 0);
    }

    UIEditRewardItem CreateItem()
    {
        UIEditRewardItem item = Instantiate<UIEditRewardItem>(Prefab);
        item.gameObject.SetActive(true);
        item.transform.SetParent(List, false);
        return item;
    }

    public void OnDelClick()
    {
        Destroy(gameObject);
    }

    public void Save(LevelManager.RewardDataList list)
    {
        for (int i = 1; i < List.childCount; i++)
        {
            var child = List.GetChild(i);
            UIEditRewardItem item = child.GetComponent<UIEditRewardItem>();
            // The count text must parse as an int, or int.Parse throws and the rest of the rows
            // are not read.
            int count = int.Parse(item.inputCount.text);
            string type = item.GetTypeReward();
            list.rewards.Add(new LevelManager.RewardItemData { type = type, count = count });
        }
    }

}
