/*
 * Level picker. It holds one button per level, named by zero-based index and labelled one-based,
 * plus a plus button kept last. Choosing a level hides the panel, sets it as selected and reloads
 * the editor field. The plus button adds a level to LevelManager and appends its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelPanel : MonoBehaviour {

    public static UILevelPanel inst { get; private set; }

    public RectTransform container;
    public GameObject ItemPrefab;
    RectTransform plusBtn;
    

    void Awake()
    {
        inst = this;
    }

    void Start () {
        // The plus button must be the container's first child when Start runs.
        plusBtn = container.GetChild(0) as RectTransform;
        int n = LevelManager.inst.countLevels;
        for (int i = 0; i < n; i++)
        {
            AddItem(i);
        }
        Refresh();
    }
    void OnDestroy()
    {
        inst = null;
    }

    public void OnSelectLevel(int index)
    {
        gameObject.SetActive(false);
        LevelManager.inst.selectLevel = index;
        EditorField.inst.ResetField();
    }

    public void OnPlusClick()
    {
        LevelManager.inst.AddLevel();
        // childCount - 1 leaves out the plus button, so the new index equals the number of level
        // buttons already present.
        AddItem(container.childCount - 1);
        Refresh();
    }

    /// <summary>
    /// Detaching and re-attaching moves the plus button to the end of the container, after every
    /// level button.
    /// </summary>
    void Refresh()
    {
        plusBtn.SetParent(null);
        plusBtn.SetParent(container);
    }

    void AddItem(int index)
    {
        var go = Instantiate(ItemPrefab);
        go.transform.SetParent(container);
        go.name = index.ToString();
        go.GetComponentInChildren<Text>().text = (index + 1).ToString();
        go.transform.localScale = Vector3.one;
    }
}
