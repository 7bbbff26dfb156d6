/*
 * Fills a container with one task item per level requirement, rebuilding it on Start and on every
 * later enable. During play, when Level.current is set, unfinished requirements come first and
 * completed ones follow. Otherwise it shows the selected level's requirements from LevelManager.
 * When that gives exactly three items, it moves the third one sideways once layout has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITaskBar : MonoBehaviour
{
    [SerializeField]
    private UITaskItem TaskPrefab;
    [SerializeField]
    private Transform container;

    private Assets assets;

    private bool isStart;

    private void Awake()
    {
        // With no container assigned, items are parented to this object's own transform.
        if (container == null)
            container = transform;

        assets = GameController.inst.GetComponent<Assets>();
    }

    private void Start()
    {
        isStart = true;
        Init();
    }

    private void OnEnable()
    {
        // The first enable comes before Start and is skipped here, because Start does that first
        // build; each later enable rebuilds.
        if (isStart)
            Init();
    }

    private void Init()
    {
        ClearContainer();

        Level curLevel = Level.current;
        if (curLevel != null)
        {
            var list = new List<Requirement>();

            // Inserting at index 0 reverses the unfinished ones. With unfinished A then B and
            // completed C, the list becomes B, A, C.
            foreach (var req in curLevel.requirements)
            {
                if (req.isComplete)
                    list.Add(req);
                else
                    list.Insert(0, req);
            }

            foreach (var req in list)
            {
                // The score requirement is shown only when it is the level's sole requirement.
                if (req.statName == "t_score" && curLevel.requirements.Count > 1)
                    continue;

                AddItem(req.statName, (int)req.needVal, req.isComplete);
            }
        }
        else
        {
            container.GetComponent<GridLayoutGroup>().enabled = true;
            var level = LevelManager.inst.selectLevelData;
            foreach (var req in level.requirements)
            {
                if (req.stat == "t_steps")
                    continue;
                // With steps, stars and one more requirement (count 3), stars is skipped. With
                // only steps and stars (count 2), stars stays, and steps is always skipped.
                if (req.stat == "t_stars" && level.requirements.Count > 2)
                    continue;
                AddItem(req.stat, req.need, false);
            }
            StartCoroutine(ShiftThirdItem());
        }
    }

    private IEnumerator ShiftThirdItem()
    {
        // Waiting until the end of the frame lets the grid place the new children before they are
        // counted and moved.
        yield return new WaitForEndOfFrame();
        if (container.childCount == 3)
        {
            // Turning the grid off stops it from driving child positions, so the added offset
            // stays.
            container.GetComponent<GridLayoutGroup>().enabled = false;
            (container.GetChild(2) as RectTransform).anchoredPosition += Vector2.right * 65f;
        }
    }

    private UITaskItem AddItem(string statName, int need, bool isDone)
    {
        var item = Instantiate(TaskPrefab);

        item.transform.SetParent(container, false);
        
        item.icon.sprite = assets.GetSprite(statName);
        item.Init(statName, need, isDone);

        if (statName == "t_bag")
            UIRequirement.AddBugIcons(item.icon);

        return item;
    }

    private void ClearContainer()
    {
        // Destroy is deferred, so childCount does not change during this loop and every old child
        // gets removed.
        for (var i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
}
