/*
 * Runs a level editor on top of a GameField. Palette buttons pick one brush: a jewel type, a bug,
 * a cell flag, the special marker, a bonus, or erase. A mouse press then applies that brush to the
 * cell under the cursor. ResetField loads the selected level into the field and pushes its
 * settings into UISettingLevelPanel. Save writes every cell back into the level data as delimited
 * strings and passes it to LevelManager. PlayGame, GotoMap and StartBot clear ProcessDelay before
 * loading a scene, and PlayGame and StartBot save first.
 */
using Match3;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EditorField : MonoBehaviour {

    public GameField gf;
    /// <summary>
    /// Set in Start and nulled in OnDestroy. UILevelPanel and UISettingLevelPanel reach the editor
    /// through it, so it is null until this component has started.
    /// </summary>
    public static EditorField inst { get; private set; }

    // Use this for initialization
    void Start () {
        inst = this;
        gf = GetComponent<GameField>();
        // A press before any palette choice paints jewel type 0.
        selectJewelType = 0;

        ResetField();
    }

    public void OnDestroy()
    {
        inst = null;
    }

    /// <summary>
    /// Brush state: each OnSelect method sets its own field and resets every other one, so only one
    /// brush is active at a time. -1, CellFlag.None and BonusType.None mean unused.
    /// </summary>
    int selectJewelType = -1;
    int selectBugType = -1;
    CellFlag selectFlag;
    bool selectSpecial;
    BonusType selectBonusType;

    public void OnSelectJewel(int jewelType)
    {
        selectSpecial = false;
        selectJewelType = jewelType;
        selectFlag = CellFlag.None;
        selectBugType = -1;
        selectBonusType = BonusType.None;
    }

    public void OnSelectBug(int jewelType)
    {
        selectSpecial = false;
        selectJewelType = -1;
        selectFlag = CellFlag.None;
        selectBugType = jewelType;
        selectBonusType = BonusType.None;
    }

    /// <summary>
    /// With every selection cleared, a press falls through to EditorSetData with jewel type -1 and
    /// CellFlag.None.
    /// </summary>
    public void OnDelSelect()
    {
        selectSpecial = false;
        selectJewelType = -1;
        selectFlag = CellFlag.None;
        selectBugType = -1;
        selectBonusType = BonusType.None;
    }

    public void OnSelectFlag(int flag)
    {
        selectSpecial = false;
        selectJewelType = -1;
        selectFlag = (CellFlag)flag;
        selectBugType = -1;
        selectBonusType = BonusType.None;
    }

    public void OnSelectSpecial()
    {
        selectSpecial = true;
        selectJewelType = -1;
        selectFlag = CellFlag.None;
        selectBugType = -1;
        selectBonusType = BonusType.None;
    }

    public void OnSelectBonus(int bonusType)
    {
        selectSpecial = false;
        selectJewelType = -1;
        selectFlag = CellFlag.None;
        selectBugType = -1;
        selectBonusType = (BonusType)bonusType;
    }
    
    public void OnClearDown()
    {
        gf.ClearField();
    }
    /// <summary>
    /// Presses outside the grid are ignored. The branch order decides priority: the special marker
    /// first, then a bonus, then a bug, and otherwise the jewel type and flag pair.
    /// </summary>
    public void OnMouseDown()
    {
        var mPos = gf.GetMousePosition();
        var index = gf.WorldPointToIndex(mPos);
        if (!gf.field.IsValidIndex(index)) return; 
        if (selectSpecial)
        {
            int idx = gf.field.IndexToItr(index);
            GetComponent<SpecialController>().SetSpecial(idx, true);
        }
        else if (selectBonusType != BonusType.None)
        {
            int idx = gf.field.IndexToItr(index);
            Jewel jewel = gf.GetJewel(idx);
            // Pressing a jewel that already has the selected bonus toggles it off. The bonus is
            // reset to None, the jewel is released, and the world position saved before Release is
            // written back.
            if (jewel != null && jewel.bonusType == selectBonusType)
            {
                Vector3 pos = jewel.transform.position;
                jewel.bonusType = BonusType.None;
                jewel.Release();
                jewel.transform.position = pos;
            }
            else
                gf.m3Logic.TurnJewelInBonus(idx, selectBonusType, false);
        }
        else
        {
            if (selectBugType != -1)
            {
                CreateBug();
                gf.analize.Analize();
            }
            else
            {
                // Cell data is only written while the GameField component is disabled, as
                // ResetField leaves it. The tick marks and the analysis are refreshed either way.
                if (!gf.enabled)
                {
                    gf.EditorSetData(selectJewelType, selectFlag);
                }
                UISettingLevelPanel.inst.RefreshTickChance();
                gf.analize.Analize();
            }
        }
    }

    /// <summary>
    /// Clears the clicked cell, creates a bug of the selected type through LadybugController,
    /// registers it in that cell and moves it to the cell's position.
    /// </summary>
    void CreateBug()
    {
        Vector2 mPos = gf.GetMousePosition();
        var index = gf.WorldPointToIndex(mPos);
        int idx = gf.field.IndexToItr(index);
        gf.ClearFieldCell(idx);
        var jewel = GetComponent<LadybugController>().CreateBug(selectBugType);
        gf.SetJewel(idx, jewel);
        jewel.transform.localPosition = gf.IndexToWorldPoint(index);
    }

    public Text numLevelLabel;


    public void ResetField()
    {
        // Disabling the GameField is what lets OnMouseDown write cell data afterwards.
        gf.enabled = false;

        gf.ClearField();

        gf.analize.Reset();
        gf.LoadLevel();

        // Shown one-based: selectLevel 0 displays as 1.
        numLevelLabel.text = (LevelManager.inst.selectLevel + 1).ToString();

        UISettingLevelPanel.inst.SetSettings();

        foreach (var elemCount in FindObjectsOfType<UIElemCount>())
            elemCount.Refresh();
    }

    public void PlayGame()
    {
        Save();
        ProcessDelay.Clear();
        SceneManager.LoadSceneAsync("Game");
    }

    /// <summary>
    /// The panel's values go into the level data before the chances are refreshed. If no cell is
    /// empty, every jewel is removed so the fill regenerates the whole board; otherwise only the
    /// empty cells are filled and painted cells stay.
    /// </summary>
    public void FillField()
    {
        UISettingLevelPanel.inst.ApplySettings();
        gf.RefreshChanceByLevel();
        bool hasEmptyCell = false;
        for (int i = 0; i < gf.field.numCells; i++)
        {
            if (gf.field.IsEmpty(i))
            {
                hasEmptyCell = true;
                break;
            }
        }
        if (!hasEmptyCell)
        {
            for (int i = 0; i < gf.field.numCells; i++)
            {
                gf.RemoveJewel(i);
            }
        }

        gf.FillEmptyCells();

        gf.analize.Analize();
        UISettingLevelPanel.inst.RefreshTickChance();
    }

    public void ClearSave()
    {
        GameSave.inst.ResetSave();
    }

    public void GotoMap()
    {
        ProcessDelay.Clear();
        SceneManager.LoadScene("Map");
    }

    public void StartBot()
    {
        ProcessDelay.Clear();
        Save();
        SceneManager.LoadScene("Bot");
    }

    public void Save()
    {
        var level = LevelManager.inst.selectLevelData;
        level.field.cols = gf.field.cols;
        level.field.rows = gf.field.rows;

        var usedTypes = new HashSet<int>();
        var fieldTypes = new string[gf.field.numCells];
        var fieldFlags = new string[gf.field.numCells];
        var bonusIndexes = new List<string>();
        var specialIndexesList = new List<string>();
        var bugIndexesList = new List<string>();
        for (int i = 0, max = gf.field.numCells; i < max; i++)
        {
            var cell = gf.field.GetCell(i);
            // Types are stored shifted by one, so type -1 becomes 0. For example, cells of type 0,
            // -1, 3 and 2 are stored as "1 0 4 3". Flags are written as integers in the same cell
            // order.
            fieldTypes[i] = (cell.type + 1).ToString();
            fieldFlags[i] = ((int)cell.flag).ToString();
            // Only cells with a type are checked for a jewel. Specials and bugs record the cell
            // index. Bonuses record "index:bonusName" pairs joined by ';', and Super is left out.
            if (cell.type >= 0)
            {
                var jewel = gf.GetJewel(i);
                usedTypes.Add(cell.type);
                if (jewel.isSpecial) specialIndexesList.Add(i.ToString());
                if (jewel.GetComponent<Bug>() != null) bugIndexesList.Add(i.ToString());
                if (jewel.bonusType != BonusType.None && jewel.bonusType != BonusType.Super)
                    bonusIndexes.Add(string.Format("{0}:{1}", i, jewel.bonusType));
            }
        }
        level.field.types = string.Join(" ", fieldTypes);
        level.field.flags = string.Join(" ", fieldFlags);
        level.field.bonuses = string.Join(";", bonusIndexes.ToArray());
        level.field.specials = string.Join(" ", specialIndexesList.ToArray());
        level.bugs.indexes = string.Join(" ", bugIndexesList.ToArray());

        // The panel's settings are copied into the same level object before LevelManager saves it
        // by index.
        UISettingLevelPanel.inst.ApplySettings();
        LevelManager.inst.SaveLevel(level.index);
    }

    /// <summary>
    /// Non-numeric input does nothing. After a move the label is refreshed from selectLevel,
    /// one-based.
    /// </summary>
    public void SubmitMoveLevel(InputField input)
    {
        int moveLevel = -1;
        if (int.TryParse(input.text, out moveLevel))
        {
            LevelManager.inst.MoveToSelectLevel(moveLevel);
            numLevelLabel.text = (LevelManager.inst.selectLevel + 1).ToString();
        }
    }

    public void EditNextLevel()
    {
        LevelManager.inst.selectLevel++;
        ResetField();
    }
    public void EditPrevLevel()
    {
        LevelManager.inst.selectLevel--;
        ResetField();
    }
}
