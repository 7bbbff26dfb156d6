/*
 * Runs the visual side of a match-3 board. It keeps one Jewel object per cell and one tile object
 * per cell and flag, both indexed by the same iterator as the logical field reached through
 * Match3Logic's algorithm. LoadLevel reads the selected level data, builds the field and cells,
 * fills gaps with generated types and adds the components for the level's mode. It then sizes the
 * board for the screen and draws the background sprites by blitting mask textures pixel by pixel.
 * SetJewel writes each jewel's type back into the field so the two stay in step. Awake must run
 * before LoadLevel, which must call field.Init before InitArrays; Shrink sets the offset and scale
 * that GetMousePosition divides out.
 */
using UnityEngine;
using System.Collections.Generic;
using Match3;
using System;
using JewelID = System.Int32;
public class GameField : MonoBehaviour {
    /// <summary>
    /// Cell size in texture pixels; QUAD_SIZE below is the same cell in world units, and
    /// Sprite.Create's default of 100 pixels per unit makes the two agree.
    /// </summary>
    public const int QUAD_SIZE_INT = 76;
    public const float QUAD_SIZE = 0.76f;
    /// <summary> Event on refreh tile</summary>
    public event Action<CellFlag> OnRefreshTile = (CellFlag a) => { };
    public Transform jewelSelect = null;
    /// <summary>
    /// Taken in Awake from jewelSelect; SelectObject and OnUnselectJewel call into it to show or
    /// hide the selection marker.
    /// </summary>
    private JewelSelectFx jewelSelectFx = null;
    [HideInInspector]
    public List<int> canUseIters = new List<int>();
    private float _complexity = 1f;

    /// <summary>
    /// Reads and writes go to Level.current when one exists, otherwise to _complexity;
    /// GenerateTypeJewel compares it against Random.value, so it acts as a value from 0 to 1.
    /// </summary>
    public float complexity {
        get {
            if (Level.current)
                return Level.current.complexity;
            return _complexity;
        }
        set {
            _complexity = value;
            if (Level.current)
                Level.current.complexity = _complexity;
        }
    }
    /// <summary>
    /// Jewel types named in the level's typesChance, sorted; GenerateTypeJewel copies it as the
    /// candidate list when it rejects a type.
    /// </summary>
    private List<int> listTypes = new List<int>();
    public SpriteRenderer fieldBG = null;
    public SpriteRenderer fieldBG2 = null;
    public SpriteRenderer fieldBGSnake = null;
    public Assets assets = null;
    /// <summary>
    /// Set in Awake from the presence of an EditorField; it changes which flags get tile objects
    /// and which steps LoadLevel runs.
    /// </summary>
    public bool isEditor { get; private set; }    
    /// <summary> Logictik controller.</summary>
    public Match3Logic m3Logic { get; private set; }
    /// <summary> Analize controller</summary>
    public Match3Analize analize { get; private set; }
    /// <summary> Tile objects by flag.</summary>
    private Dictionary<CellFlag, GameObject[]> tileCells = new Dictionary<CellFlag, GameObject[]>();    

    /// <summary>
    /// Parallel to the field cells by iterator; a null entry means no jewel object in that cell.
    /// </summary>
    private Jewel[] _jewels = null;
    /// <summary>
    /// Half a cell right and down, so IndexToWorldPoint returns cell centres rather than corners.
    /// </summary>
    private Vector2 quadOffset = new Vector2(0.38f, -0.38f);
    /// <summary>
    /// Half the grid's size, set in InitArrays; subtracting it centres the grid on the transform's
    /// origin.
    /// </summary>
    private Vector2 worldOffset;
    /// <summary>
    /// World position of the board; GetMousePosition subtracts it, and Shrink keeps it equal to
    /// transform.position.
    /// </summary>
    private Vector2 fieldOffset;
    /// <summary>
    /// Field-local point of the last press; OnMouseDrag measures the drag direction from it.
    /// </summary>
    private Vector2 mouseDownPoint;
    private bool isMouseDown = false;
	private Transform thisTransform;
    /// <summary>
    /// Masks blitted by GetFieldSprite, GetFieldSprite2 and GetSnakeField to build the background
    /// and snake sprites.
    /// </summary>
    public Texture2D _frameMask, _tileMask, _tileMask2, _tileSnakeH, _tileSnakeC;

    /// <summary>
    /// Uniform board scale chosen by Shrink; GetMousePosition divides by it to get back to
    /// field-local units.
    /// </summary>
    private float fieldScale = 1f;

    /// <summary>
    /// Both properties go through m3Logic, so they work only after Awake has cached it.
    /// </summary>
    public Algorithm algorithm { get { return m3Logic.algorithm; } }
    public Field field { get { return algorithm.field; } }

    /// <summary>
    /// isEditor is set before the flag loop because IsValidFlag reads it to decide which flags get
    /// tile objects.
    /// </summary>
    void Awake () {
        isEditor = GetComponent<EditorField>() != null;
        // _flagsTypes is appended to and never cleared here; Awake runs once per component, so
        // each valid flag is added once.
        foreach(CellFlag flag in System.Enum.GetValues(typeof(CellFlag))) {
            if (IsValidFlag(flag)) {
                _flagsTypes.Add(flag);
            }
        }
		thisTransform = transform;
        m3Logic = GetComponent<Match3Logic>();
        analize = GetComponent<Match3Analize>();
        if (jewelSelect) {
            jewelSelectFx = jewelSelect.GetComponent<JewelSelectFx>();
        }
        // Starting board position; in play Shrink replaces it once the board has been resized.
        fieldOffset = thisTransform.position;
	}

    private void OnEnable() {
        // Only one touch is read while the board is enabled; OnDisable turns multitouch back on,
        // and Pause reaches it by toggling enabled.
        Input.multiTouchEnabled = false;
    }

    private void OnDisable() {
        Input.multiTouchEnabled = true;
    }

    void Start () {
        LoadLevel();
	}

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; the cells are cleared
    /// before the level is loaded again.
    /// </summary>
    void Reset() {
        ClearField();
        LoadLevel();
    }

    #region Get/Set

    public Jewel[] GetAllJewels() {
        return _jewels;
    }

    /// <summary>
    /// Out-of-range iterators are ignored. The field's type is written from the jewel, or -1 for
    /// null, so the object array and the logical field never disagree.
    /// </summary>
    public void SetJewel(int itr, Jewel jewel) {
        if (itr >= 0 && itr < _jewels.Length) {
            _jewels[itr] = jewel;
            field.SetType(itr, jewel ? jewel.type : -1);
        }
    }

    public void SetJewel(Index index, Jewel jewel) {
        SetJewel(field.IndexToItr(index), jewel);
    }

    /// <summary>
    /// Returns null for out-of-range iterators as well as for empty cells.
    /// </summary>
    public Jewel GetJewel(int itr) {
        if (itr >= 0 && itr < _jewels.Length)
            return _jewels[itr];
        return null;
    }

    public Jewel GetJewel(Index index) {
        return GetJewel(field.IndexToItr(index));
    }
    #endregion

    /// <summary>
    /// Fallback 9×9 board used when no level is selected or the level's cell strings don't match
    /// its size.
    /// </summary>
    private void SetDefaultField() {
        field.Init(9, 9);
        InitArrays();
    }

	/// <summary>
	/// Counts cells per jewel type and skips empty cells (type -1); for example types [0, 0, -1, 2]
	/// give {0: 2, 2: 1}.
	/// </summary>
	public Dictionary<int, int> GetTypesInField() {
		Dictionary<int, int> counts = new Dictionary<int, int>();
		for(int itr = 0, max = field.numCells; itr < max; itr++) {
			int t = field.GetType(itr);
            if (t == -1) {
                continue;
            }
			if (counts.ContainsKey(t)) {
				counts[t]++;
			} else {
				counts.Add(field.GetType(itr), 1);
			}
		}
		return counts;
	}

    /// <summary>
    /// Расчет сложности уровня
    /// </summary>
    /// <param name="tryCount">кол-во попыток</param>
    /// <returns></returns>
    public float CalcComplexityLevel(int tryCount) {
        // Keeps the level's full complexity for the first half of the allowed tries, then lowers
        // it by an equal step per try, never below min.
        var levelData = LevelManager.inst.selectLevelData;
        float complexity = 0f;

        int max_try = levelData.complexity.tryCount;
        float min_complexity = levelData.complexity.min;
        float max_complexity = levelData.complexity.value;
        float diff_complexity = max_complexity - min_complexity;
        // Example: tryCount 6, min 0.4, value 1.0 gives diff 0.6, try_half 3, try_delta 3, a step
        // of 0.2; tries 0–2 give 1.0, try 3 gives 0.8, try 4 gives 0.6, try 5 gives 0.4 and try 6
        // is clamped to 0.4.
        int try_half = Mathf.CeilToInt(max_try / 2f);
        int try_delta = max_try - try_half;
        float delta_complexity = diff_complexity / try_delta;

        // A level complexity of 0 skips the ramp, so the result is 0.
        if (tryCount >= try_half && max_complexity != 0f) {
            complexity = max_complexity - delta_complexity * (tryCount - try_half + 1);
            complexity = Mathf.Clamp(complexity, min_complexity, max_complexity);
        } else {
            complexity = max_complexity;
        }
        return complexity;
    }

    /// <summary>
    /// Set chance by selected level.
    /// </summary>
    public void RefreshChanceByLevel() {
        // With no level or an empty typesChance, the type generator, listTypes and complexity are
        // all left unchanged.
        var levelData = LevelManager.inst.selectLevelData;
        if (levelData == null || levelData.typesChance == string.Empty) {
            return;
        }

        // While enabled, complexity follows the saved try count through CalcComplexityLevel; a
        // disabled board takes the level's value as it is.
        if (enabled) {
            var levelResult = GameSave.inst.GetResultLevelData(levelData.index);
            int tryCount = levelResult.tc;
            complexity = CalcComplexityLevel(tryCount);
        } else {
            complexity = levelData.complexity.value;
        }

        listTypes.Clear();
        algorithm.typeGenerator.Clear();
        // Entries have the form "type:chance" and are joined by ';'. For example "0:30;2:50" adds
        // type 0 with weight 30 and type 2 with weight 50, and listTypes becomes [0, 2]. int.Parse
        // throws on an entry that lacks either part.
        string[] types_chance = levelData.typesChance.Split(';');
        for (int i = 0, n = types_chance.Length; i < n; i++) {
            string[] parts = types_chance[i].Split(':');
            int chance = int.Parse(parts[1]);
            int type = int.Parse(parts[0]);
            algorithm.typeGenerator.Add(type, chance);
            listTypes.Add(type);
        }
        listTypes.Sort();
    }

    /// <summary>
    /// Order matters. The type chances are set before any jewel is generated, and field.Init runs
    /// before InitArrays, which sizes the arrays from numCells. The cells are loaded before empty
    /// ones are filled, and the background is drawn after the field's final contents are known.
    /// </summary>
    public void LoadLevel() {
        var levelData = LevelManager.inst.selectLevelData;
        if (levelData == null) {
            SetDefaultField();
            return;
        }
        if (!isEditor) {
            // The stored mode is cast to Match3LevelMode; modes without a case here add no mode
            // component.
            switch ((Match3LevelMode)levelData.mode) {
                case Match3LevelMode.Pyramid:
                    // Pyramid and Pyramid2 add the same component and differ only in part, 0.5
                    // against 1.
                    gameObject.AddComponent<PyramidLogic>().part = 0.5f;
                    break;
                case Match3LevelMode.Pyramid2:
                    gameObject.AddComponent<PyramidLogic>().part = 1f;
                    break;
                case Match3LevelMode.Well:
                    gameObject.AddComponent<WellLogic>();
                    break;
                case Match3LevelMode.Sfinks:
                    gameObject.AddComponent<SfinksLogic>();
                    break;
                case Match3LevelMode.Totem:
                    gameObject.AddComponent<TotemLogic>();
                    break;
                case Match3LevelMode.Beam:
                    gameObject.AddComponent<BeamLogic>();
                    break;
                case Match3LevelMode.Rock:
                    gameObject.AddComponent<RockLogic>();
                    break;
                case Match3LevelMode.IndiaMan:
                    gameObject.AddComponent<IndiaManLogic>();
                    break;
            }
        }
        // Has to come before FillEmptyCells, which uses the generator and listTypes it fills.
        RefreshChanceByLevel();
        // field init
        field.Init(levelData.field.rows, levelData.field.cols);
        InitArrays();
        InitLevel(levelData);
        // emulate - for edit level in editor
        if (!isEditor) {
            // The editor skips filling, resizing and the gameplay controllers, so it shows only
            // what the level stores.
            FillEmptyCells();
            Shrink(ScreenOrientationsController.curScreenOrientation);
            gameObject.AddComponent<SnakeController>();
            // SpecialController is added when the level needs t_special or lists specials on its
            // field.
            if (levelData.GetRequirementNeed("t_special") != 0 || levelData.field.specials != string.Empty) {
                gameObject.AddComponent<SpecialController>().Init(this, levelData);
            }
            if (levelData.bee.IsValid()) {
                gameObject.AddComponent<BeeController>().Init(levelData.bee);
            }
            // Mode 1 is compared as a raw number here and adds the BattleController.
            if (levelData.mode == 1) {
                gameObject.AddComponent<BattleController>().Init(levelData.battle);
            }
            // Garbage jewels are enabled only when their chance is above 0.001.
            if (levelData.garbage.chance > 0.001f)
                m3Logic.garbageLogic = new GarbageJewelLogic(levelData.garbage);
        }
        // Added in play and in the editor alike.
        gameObject.AddComponent<LadybugController>().Init(levelData);
        if (!isEditor) {
            m3Logic.jdLogic.Init(levelData, this);
            GetComponent<DiggerLogic>().Init();
            TutorialMan.inst.Notify(TutorialMan.Event.StartLevel);
            // An exception from the start bonuses is caught and logged, so loading still goes on
            // to GenerateBG and the analysis.
            try {
                ItemManager.inst.UseStartBonuses();
            } catch {
                Debug.LogError("ItemManager.inst.UseStartBonuses()");
            }
        } else {
            // The editor reuses an existing SpecialController or adds a disabled one, and
            // initialises it either way.
            SpecialController sc = gameObject.GetComponent<SpecialController>();
            if (sc == null) {
                sc = gameObject.AddComponent<SpecialController>();
                sc.enabled = false;
            }
            sc.Init(this, levelData);
        }
        GenerateBG();
        analize.Analize();
    }

    /// <summary>
    /// Initiate level
    /// </summary>
    /// <param name="level">level data</param>
    private void InitLevel(LevelManager.LevelData level) {
        // types and flags hold one space-separated entry per cell in iterator order. Types are
        // stored one higher than jewel types, so "0" leaves a cell empty (-1) and "3" gives type
        // 2. If either count differs from numCells, the default field is used instead.
        string[] types = level.field.types.Split(' ');
        string[] flags = level.field.flags.Split(' ');
        if (types.Length == field.numCells && flags.Length == field.numCells) {
            for (int itr=0; itr < field.numCells; itr++) {
				//create cell
                Cell cell = field.cells[itr];
				// The stored number is cast to a CellFlag; a tile object is then made for every
				// flag in _flagsTypes that the field reports on this cell.
				cell.flag = (CellFlag)int.Parse(flags[itr]);
				cell.type = int.Parse(types[itr]) - 1;
                // instantiate bacground tiles
                Vector2 pos = IndexToWorldPoint(field.ItrToIndex(itr));
                if (cell.flag != CellFlag.None) {
                    foreach(CellFlag flag in _flagsTypes) {
                        if (field.IsState(itr, flag)) {
                            AddTile(itr, flag);
                        }
                    }
                }
                if (cell.type >= 0) {
                    //instantiate jewels
                    Jewel jewel = GetNewJewel(cell.type);
                    SetJewel(itr, jewel);
                    jewel.transform.localPosition = pos;
                }
            }
            // Bonuses use the form "itr:BonusName" joined by ';'; the name is parsed as a
            // BonusType and the jewel at that iterator is turned into it.
            if (!string.IsNullOrEmpty(level.field.bonuses)) {
                string[] _bonuses = level.field.bonuses.Split(';');
                for(int i=0, n=_bonuses.Length; i<n; i++) {
                    string[] b = _bonuses[i].Split(':');
                    int itr = int.Parse(b[0]);
                    BonusType type = (BonusType)System.Enum.Parse(typeof(BonusType), b[1]);
                    m3Logic.TurnJewelInBonus(itr, type, false);
                }
            }
        } else {
            SetDefaultField();
        }
    }

    /// <summary>
    /// Generate background.
    /// </summary>
    public void GenerateBG() {
        // The editor passes an array of zeros, which CheckFieldArr reads as every cell present, so
        // the whole rows×cols grid is framed; play uses the field's own fill array, so blank cells
        // are left out.
        bool isEdit = GetComponent<EditorField>() != null;
		if (isEdit) {
			int[] arr = new int[field.numCells];
			fieldBG.sprite = GetFieldSprite(arr, field.cols, field.rows);
            fieldBG2.sprite = GetFieldSprite2(arr, field.cols, field.rows);
        } else {
			int[] arr = field.GetFillArray(); 
			fieldBG.sprite = GetFieldSprite(arr, field.cols, field.rows);
            fieldBG2.sprite = GetFieldSprite2(arr, field.cols, field.rows);
        }
        // The snake layer is hidden when GetSnakeField returns null, which happens when there is
        // no SnakeController, as in the editor.
        if (fieldBGSnake != null) {
            Sprite spriteSnake = GetSnakeField();
            fieldBGSnake.gameObject.SetActive(spriteSnake != null);
            fieldBGSnake.sprite = spriteSnake;
        }
    }

    /// <summary>
    /// Trims blank outer columns and rows to size the board. Each fully blank column on the left
    /// shifts the board left by half a cell and each one on the right shifts it right, while the
    /// width shrinks by one. A scan stops at the first SpecialBlank or non-blank cell. Rows are
    /// counted the same way, but the vertical shift is zeroed below, so rows affect only size.
    /// </summary>
    public void Shrink(ScreenOrient orientation) {
        Index pos = new Index();
        Vector3 tr = Vector3.zero;
        Index size = new Index() { i = field.cols, j = field.rows };
        pos.i = 0; pos.j = 0;
        // Walks down one column at a time. When the last row is passed, j is set to -1 so that the
        // j++ below restarts at row 0 of the next column.
        while (pos.j < field.rows) {
            if (field.IsState(pos, CellFlag.SpecialBlank) || !algorithm.IsCellBlank(pos))
                break;
            if (pos.j == (field.rows-1)) {
                pos.i++;
                pos.j = -1;
                tr.x -= quadOffset.x;
                size.i--;
            }
            pos.j++;
        }
        pos.i = field.cols-1; pos.j = 0;
        while (pos.j < field.rows) {
            if (field.IsState(pos, CellFlag.SpecialBlank) || !algorithm.IsCellBlank(pos))
                break;
            if (pos.j == (field.rows - 1)) {
                pos.i--;
                pos.j = -1;
                tr.x += quadOffset.x;
                size.i--;
            }
            pos.j++;
        }

        pos.i = 0; pos.j = 0;
        while (pos.i < field.cols) {
            if (field.IsState(pos, CellFlag.SpecialBlank) || !algorithm.IsCellBlank(pos))
                break;
            if (pos.i == (field.cols - 1)) {
                pos.j++;
                pos.i = -1;
                tr.y -= quadOffset.y;
                size.j--;
            }
            pos.i++;
        }
        pos.i = 0; pos.j = field.rows-1;
        while (pos.i < field.cols) {
            if (field.IsState(pos, CellFlag.SpecialBlank) || !algorithm.IsCellBlank(pos))
                break;
            if (pos.i == (field.cols - 1)) {
                pos.j--;
                pos.i = -1;
                tr.y += quadOffset.y;
                size.j--;
            }
            pos.i++;
        }

        // Only horizontal recentring is kept; fewer rows still change position and scale through
        // size.j.
        tr.y = 0;

        // Example: a 9×9 board whose left column is blank ends with tr.x = -0.38 and size 8
        // columns by 9 rows; tr is multiplied by the scale because the whole transform is scaled.
        Vector3 fieldPos = CalcFieldPosition(size.j, size.i, orientation);
        fieldScale = CalcFieldScale(size.j, size.i, orientation);
        fieldPos += tr * fieldScale;
        // Kept equal to transform.position so GetMousePosition maps the pointer back to
        // field-local units.
        fieldOffset = fieldPos;

        transform.position = fieldPos;
        transform.localScale = Vector2.one * fieldScale;
    }

	/// <summary>
	/// Only the vertical position changes: 9-row boards sit higher, and each orientation group has
	/// its own values.
	/// </summary>
	private Vector3 CalcFieldPosition(int rows, int cols, ScreenOrient orientation) {
	    if (orientation == ScreenOrient.Portrait || orientation == ScreenOrient.iPadPortrait) {
            Vector3 pos = new Vector3(0, -1.4f, 0);
            if (rows == 9) {
                pos.y = -1f;
            }
            return pos;
		} else if (orientation == ScreenOrient.iPadLandscape) {
            if (rows == 9) {
                return new Vector3(0, -0.56f, 0);
            } else {
                return new Vector3(0, -1.1f, 0);
            }
		} else { // android landscape
            if (rows == 9) {
                return new Vector3(0, -0.4f, 0);
            } else {
                return new Vector3(0, -1.04f, 0);
            }
		}
	}

    /// <summary>
    /// Example: Landscape with 8 rows gives 1.6. Landscape with 9 columns starts at 0.9, becomes
    /// 1.44 and is then overridden to 1.48. iPadLandscape with 9 rows and 8 columns gives 0.9 ×
    /// 1.54 = 1.386. Portrait orientations stay at 1 or 0.9.
    /// </summary>
    private float CalcFieldScale(int rows, int cols, ScreenOrient orientation) {
        float scale = 1f;
        if (cols == 9 || rows == 9) {
            scale = 0.9f;
        }
        if (orientation == ScreenOrient.iPadLandscape) {
            scale *= 1.54f;
            if (cols == 9) {
                scale = 1.4f;
            }
        }
        else if (orientation == ScreenOrient.Landscape) {
            scale *= 1.6f;
            if (cols == 9) {
                scale = 1.48f;
            }
        }
        return scale;
    }

    /// <summary>
    /// Fill empty cells of random jewels.
    /// </summary>
    public void FillEmptyCells() {
        // Analize runs first, and GenerateTypeJewel reads its tempCountCombo. Empty cells get a
        // type from GenerateTypeJewel; a non-blank Box cell with no type gets a plain random type
        // instead.
        analize.Analize();
        for (int itr = 0; itr < field.numCells; itr++) {
            if (field.IsEmpty(itr)) {
                AddNewJewel(field.ItrToIndex(itr), GenerateTypeJewel(itr));
            } else if (field.GetType(itr) == -1 && !field.IsBlank(itr) && field.IsState(itr, CellFlag.Box)) {
                AddNewJewel(field.ItrToIndex(itr), algorithm.GenerateRandomTypeJewel(itr));
            }
        }        
    }

    /// <summary>
    /// Generate jewel type for combo.
    /// </summary>
    /// <param name="itr">Current position</param>
    /// <returns>Next jewel type</returns>
    private JewelID GenerateComboJewelType(int itr) {        
        // The candidate type is written into the field only to test for a match and then set back
        // to -1; a match raises tempCountCombo, which makes later fills use the complexity path.
        Index index = field.ItrToIndex(itr);
        JewelID type = algorithm.GenerateRandomTypeJewel(itr);
        field.SetType(itr, type);
        if (algorithm.SearchMatchCur(index)) {
            analize.tempCountCombo++;
        }
        field.SetType(itr, -1);
        return type;
    }

    /// <summary>
    /// Generate jewel type.
    /// </summary>
    /// <param name="itr">Current position</param>
    /// <returns>Next jewel type</returns>
    public JewelID GenerateTypeJewel(int itr) {
        // Generation is wrapped in LockFallJewels(false) and LockFallJewels(true).
        m3Logic.LockFallJewels(false);
        JewelID type = -1;
        // Until one combo is counted, each type is random and only tested. After that, a roll
        // decides between a plain random type and a search for a type that makes no match.
        if (analize.tempCountCombo == 0) {
            type = GenerateComboJewelType(itr);
        } else {
            //валидация тьюоов рандомных джевелов. Не слкдует этого делать часто, есил включится в программу найдет бесконечные циклы.
            if (UnityEngine.Random.value > complexity) { // for complexity level
                type = algorithm.GenerateRandomTypeJewel(itr);
            } else {
                List<int> randCrossItrs = new List<int>();
                // Starts from a weighted random type and keeps a copy of listTypes as the
                // candidates not yet rejected.
                type = algorithm.GetRandomTypeJewel();
                List<int> finalDestinationJewelTypes = new List<int>(listTypes);

                Index scrIndex = null;
                bool isNextType = false;
                do {
                    isNextType = false;
                    // The candidate is written into the field so the match tests can see it; it is
                    // reset to -1 after the loop, so the cell is empty when the caller places the
                    // jewel.
                    field.SetType(itr, type);
                    scrIndex = field.ItrToIndex(itr, scrIndex);
                    if (!isNextType) {
                        // inspect match-3
                        randCrossItrs = field.GetNextCross(scrIndex, 7, type, randCrossItrs);
                        randCrossItrs.Remove(itr);
                        // A type is rejected if the cell itself matches, if a match search from
                        // the cell finds one, or if any collected neighbour finds a match
                        // involving itr.
                        if (algorithm.IsMatch(itr)) {
                            isNextType = true;
                        } else if (algorithm.SearchMatchCur(scrIndex)) {
                            isNextType = true;
                        } else {
                            foreach (int crossItr in randCrossItrs) {
                                scrIndex = field.ItrToIndex(crossItr, scrIndex);
                                if (algorithm.SearchMatchCur(scrIndex, itr)) {
                                    isNextType = true;
                                    break;
                                }
                            }
                        }
                    }

                    //validate
                    if (isNextType) {
                        // Each rejected type leaves the candidate list and the next is drawn from
                        // what remains, so at most listTypes.Count + 1 types are tested. When none
                        // are left, a warning is logged and a plain random type ends the loop.
                        finalDestinationJewelTypes.Remove(type);

                        if (finalDestinationJewelTypes.Count > 0) {
                            type = finalDestinationJewelTypes[UnityEngine.Random.Range(0, finalDestinationJewelTypes.Count)];
                        } else {
                            Debug.LogWarning("GenerateTypeJewel - random jewel");
                            type = algorithm.GenerateRandomTypeJewel(itr);
                            break;
                        }
                    }
                } while (isNextType);
                field.SetType(itr, -1);
            }
        }
        m3Logic.LockFallJewels(true);
        return type;
    }

    /// <summary>
    /// Обработчик события соаздания нового камня типа jewelType.
    /// </summary>
    /// <param name="jewelType"></param>
    public Jewel GetNewJewel(JewelID jewelType) {
		// The prefab name is "Jewel" followed by the type, so type 3 loads "Jewel3", parented to
		// the board. OnNewJewel goes to every component on this object, and DontRequireReceiver
		// avoids an error when none handles it.
		GameObject o = Spawner.Instantiate("Jewel" + jewelType, thisTransform);
		Jewel j = o.GetComponent<Jewel>();
        SendMessage("OnNewJewel", j, SendMessageOptions.DontRequireReceiver);
        return j;
    }

    /// <summary>
    /// GetRandomNewJewe
    /// </summary>
    public Jewel GetRandomNewJewel() {
        // Creates the object only; the caller still has to place it with SetJewel.
        return GetNewJewel(algorithm.GetRandomTypeJewel());
    }

    /// <summary>
    /// Must follow field.Init because every array is sized from numCells. Example: a 9×9 field
    /// gives worldOffset (3.42, -3.42).
    /// </summary>
    private void InitArrays() {
        _jewels = new Jewel[field.numCells];
        tileCells.Clear();
        foreach (CellFlag flag in _flagsTypes) {
            tileCells.Add(flag, new GameObject[field.numCells]);
        }
        worldOffset = new Vector2(field.cols, -field.rows) * QUAD_SIZE * 0.5f;
    }

    /// <summary>
    /// Flags that get their own tile objects; filled once in Awake through IsValidFlag.
    /// </summary>
    private List<CellFlag> _flagsTypes = new List<CellFlag>();

    /// <summary>
    /// None, Brick, Bee and Brick2 never get tile objects. During play, Blank, Box, SpecialBlank,
    /// NoDamage, Box2 and Snake are also left out, so only the editor shows them as tiles.
    /// </summary>
    private bool IsValidFlag(CellFlag flag) {
        switch (flag) {
            case CellFlag.None:
            case CellFlag.Brick:
            case CellFlag.Bee:
            case CellFlag.Brick2:
                return false;
        }
        if (!isEditor) {
            switch (flag) {
                case CellFlag.Blank:
                case CellFlag.Box:
                case CellFlag.SpecialBlank:
                case CellFlag.NoDamage:
                case CellFlag.Box2:
                case CellFlag.Snake:
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Clear all cells of field.
    /// </summary>
    public void ClearField() {
        // Clears field state, tile objects and jewel objects cell by cell.
        for (int itr = 0, n=field.numCells; itr < n; itr++) {            
            ClearFieldCell(itr);
        }
    }

    /// <summary>
    /// CalcVisiblePos
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetVisiblePos(Index index) {
        // Walks down the column from row 0, adding one cell height per blank cell, and returns the
        // local y of the first non-blank cell's top edge. Example: 9 rows with two blank cells on
        // top gives 3.42 - 1.52 = 1.90. The loop ends only at a non-blank cell, so the column
        // needs one.
        float p = 0;
        Index cur = index.Clone();
        cur.j = 0;
        while(true) {
            if (!algorithm.IsCellBlank(cur)) {
                break;
            }
            cur.j++;
            p += QUAD_SIZE;
        }
        return worldOffset.y * -1f - p;
    }

    /// <summary>
    /// Смена камня в клетке itr на камень с типом jewelType.
    /// </summary>
    /// <returns>The random jewel.</returns>
    public Jewel ExchangeJewel(int itr, JewelID jewelType) {
        // Removes the old object first so the new jewel fills an empty slot.
        RemoveJewel(itr);
        return AddNewJewel(field.ItrToIndex(itr), jewelType);
    }

    /// <summary>
    /// Remove Game Object Jewel.
    /// </summary>
    /// <param name="itr">Element jewel position.</param>
    public void RemoveJewel(int itr) {
        // Type and lock are cleared in the field even when there is no object; the _jewels check
        // covers calls made before InitArrays.
        field.SetType(itr, -1);
        field.SetLock(itr, false);
        if (_jewels != null) {
            Jewel jewel = GetJewel(itr);
            if (jewel != null) {
                Spawner.Destroy(jewel.gameObject);
                SetJewel(itr, null);
            }
        }
    }

    /// <summary>
    /// Clear game object's in position (itr).
    /// </summary>
    /// <param name="itr">Element position.</param>
    public void ClearFieldCell(int itr) {
        // Tiles are removed without effects, so clearing the board plays nothing.
        field.ClearCell(itr);
        foreach (CellFlag flag in _flagsTypes) {
            RemoveTile(itr, flag, false);
        }
        RemoveJewel(itr);
    }

    /// <summary>
    /// Removes the tile with effects and plays the matching sound.
    /// </summary>
    private void OnDestroyTile(int itr, CellFlag flag) {
        RemoveTile(itr, flag);
        GameSfx.DestroyTile(flag);
    }

    /// <summary>
    /// Обработчик события, когда произошел мэтч тайла.
    /// </summary>
    /// <param name="itr"></param>
    /// <param name="matchType"></param>
    public void OnMatchJewel(int itr, MatchType matchType) {        
        // Handles a match on one cell. A Bee is always scored and removed. After that only one of
        // these applies, in this order: a bonus on Stone; Box2 or Box on a non-blank cell without
        // Stone; Wood; Freeze; Freeze2; otherwise a brick jewel or the backing under the cell.
        // Freeze and Freeze2 return early, so they never damage neighbours.
        bool isSelectBonus = matchType == MatchType.Bonus;
        if (field.IsState(itr, CellFlag.Bee)) {
            GameStatistic.SendScore(20);
            field.RemoveState(itr, CellFlag.Bee);
        }
        if (isSelectBonus && field.IsState(itr, CellFlag.Stone)) {
            DamageTile(itr, CellFlag.Stone, true);
        } else if (field.IsState(itr, CellFlag.Box2)) {
            if (!field.IsBlank(itr) && !field.IsState(itr, CellFlag.Stone)) {                
                DamageTile(itr, CellFlag.Box2, true);
            }            
        } else if (field.IsState(itr, CellFlag.Box)) {
            if (!field.IsBlank(itr) && !field.IsState(itr, CellFlag.Stone)) {                
                DamageTile(itr, CellFlag.Box, true);
            }
        } else if (field.IsState(itr, CellFlag.Wood)) {
            DamageTile(itr, CellFlag.Wood, true);
        } else if (field.IsState(itr, CellFlag.Freeze)) {
            DamageTile(itr, CellFlag.Freeze, true);
            return;
        } else if (field.IsState(itr, CellFlag.Freeze2)) {
            GameStatistic.SendScore(20);
            // Freeze2 goes through DamageTile's HPTile path, so the freeze stat counts only the
            // hit that removes the tile.
            if (DamageTile(itr, CellFlag.Freeze2, true)) {
                GameStatistic.SendVar(StatID.MatchFreeze);
            }
            return;
        } else {
            // select brick
            if (algorithm.IsJewelBrick(itr)) {
                DamageJewel(itr);
            } else {
                // matches
                if (field.IsState(itr, CellFlag.Backing2)) {
                    GameStatistic.SendScore(20);
                    GameStatistic.SendVar(StatID.MatchUnder);
                    RemoveTile(itr, CellFlag.Backing2, true);
                } else if (field.IsState(itr, CellFlag.Backing)) {
                    GameStatistic.SendScore(20);
                    if (DamageTile(itr, CellFlag.Backing, false)) {
                        GameStatistic.SendVar(StatID.MatchUnder);
                    }
                }                
            }
        }
        // Only ordinary matches damage adjacent Box2, Box, Wood and brick jewels; bonus matches
        // leave neighbours alone.
        if (!isSelectBonus) { // for strong bonus
            List<int> nextItrs = field.GetNext(itr);
            foreach(int next_itr in nextItrs) {
                if (field.IsState(next_itr, CellFlag.Box2)) {
                    if (!field.IsBlank(next_itr) && !field.IsState(next_itr, CellFlag.Stone)) {                        
                        DamageTile(next_itr, CellFlag.Box2, true);
                    }
                } else if (field.IsState(next_itr, CellFlag.Box)) {
                    if (!field.IsBlank(next_itr) && !field.IsState(next_itr, CellFlag.Stone)) {
                        DamageTile(next_itr, CellFlag.Box, true);
                    }
                } else if (field.IsState(next_itr, CellFlag.Wood)) {
                    DamageTile(next_itr, CellFlag.Wood, true);
                } else if (algorithm.IsJewelBrick(next_itr)) {
                    DamageJewel(next_itr);
                }
            }
        }
    }

    /// <summary>
    /// Toggling enabled stops the input handlers and, through OnDisable, turns multitouch back on.
    /// </summary>
    public void Pause(bool pause) {
        enabled = !pause;
    }
    
    /// <summary>
    /// Example: with canUseIters [10, 11], only those two iterators pass; with an empty list every
    /// cell passes.
    /// </summary>
    private bool CanUseIndex (Index index) {
        JewelID itr = field.IndexToItr(index);
        if (canUseIters.Count > 0 && canUseIters.IndexOf(itr) == -1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs once per frame after Update to move the item-selection marker with the pointer.
    /// </summary>
    private void LateUpdate () {
        OnMouseMove();
    }

    /// <summary>
    /// Called from LateUpdate. While an item is being chosen and no press is active, the marker
    /// follows the cell under the pointer.
    /// </summary>
    private void OnMouseMove () {
        if (isMouseDown) {
            return;
        }
        if (!enabled) {
            return;
        }
        if (ItemManager.inst.isSelectItem) {
            Vector2 mp = GetMousePosition();
            Index index = WorldPointToIndex(mp);
            SelectObject(index);
        }
    }

    /// <summary>
    /// Unity sends the OnMouse messages when this object has a collider. Once the drag passes half
    /// a cell (0.38 units), the point one cell from the press in the drag direction picks the
    /// target. For example, a delta of (0.5, 0.1) reaches about (0.745, 0.149), one cell to the
    /// right.
    /// </summary>
    public void OnMouseDrag() {
        if (!isMouseDown) {
            return;
        }
        if (!enabled) {
            return;
        }

        Vector2 mp = GetMousePosition();
        Vector2 delta = mp - mouseDownPoint;
        if (delta.magnitude > QUAD_SIZE * 0.5f) {
            Index index = WorldPointToIndex(mouseDownPoint + delta.normalized * QUAD_SIZE);
            if (!CanUseIndex(index)) {
                return;
            }
            if (field.IsValidIndex(index)) {
                // Only a cell that Match3Logic accepts as the next selection is selected, which
                // lets the drag complete a swap.
                if (m3Logic.IsNextSelectIndex(index)) {
                    m3Logic.SelectJewel(index);
				}
            }
        }
    }

    public void OnMouseUp() {
        // Ends the drag and lets OnMouseMove track the pointer again.
        isMouseDown = false;        
    }

    /// <summary>
    /// Stores the press point in field-local units and selects the cell only if it is on the board
    /// and allowed.
    /// </summary>
    public void OnMouseDown() {
        if (!enabled) {
            return;
        }
        mouseDownPoint = GetMousePosition();
        Index index = WorldPointToIndex(mouseDownPoint);
        if (field.IsValidIndex(index)) {
            if (!CanUseIndex(index)) {
                return;
            }
            isMouseDown = true;
            m3Logic.SelectJewel(index);
        }
    }
    
    /// <summary>
    /// Off-board or blocked cells are refused; Match3Logic decides first, and the field's own cell
    /// check is the fallback.
    /// </summary>
    public bool CanUseItem(Index index, ItemManager.ItemType itemType) {
        if (!field.IsValidIndex(index) || !CanUseIndex(index)) {
            return false;
        }
        if (m3Logic.CanUseItem(index, itemType))            
            return true;
        return field.CanUseCell(index);
    }

    /// <summary>
    /// Runs the same checks as CanUseItem before handing the item to Match3Logic.
    /// </summary>
    public bool TryUseItem(Index index, ItemManager.ItemType itemType) {
        if (CanUseItem(index, itemType)) {
            return m3Logic.TryUseItem(index, itemType);
        }
        return false;
    }

    /// <summary>
    /// Editor painting under the pointer. A jewel type places a jewel, first clearing blank or
    /// Bailer cells, and clicking the same type again removes it. A flag adds its tile or removes
    /// it if present; neither clears the cell.
    /// </summary>
    public void EditorSetData(JewelID jewelType, CellFlag flag) {
        mouseDownPoint = GetMousePosition();
        Index index = WorldPointToIndex(mouseDownPoint);
        JewelID itr = field.IndexToItr(index);
        if (jewelType >= 0) {
            if (field.IsBlank(itr) || field.IsState(itr, CellFlag.Bailer)) {
                ClearFieldCell(itr);
            } else if (GetJewel(itr) != null) {
                bool isSameType = GetJewel(itr).type == jewelType;
                RemoveJewel(itr);
                if (isSameType) {
                    return;
                }
            }
            AddNewJewel(index, jewelType);
        } else if (flag != CellFlag.None) {
            if (!field.IsState(itr, flag)) {
                // Freeze and Backing tiles need a playable cell, so blank or Bailer cells are
                // cleared first; Blank, Bailer, Block and SpecialBlank always clear the cell.
                switch (flag) {
                    case CellFlag.Freeze:
                    case CellFlag.Backing:
                    case CellFlag.Backing2:
                    case CellFlag.Freeze2:
                        if (field.IsBlank(itr) || field.IsState(itr, CellFlag.Bailer)) {
                            ClearFieldCell(itr);
                        }
                        break;
                    case CellFlag.Blank:
                    case CellFlag.Bailer:
                    case CellFlag.Block:
                    case CellFlag.SpecialBlank:
                        ClearFieldCell(itr);
                        break;
                }
                // Freeze and Freeze2 exclude each other, as do Backing and Backing2; Box2 always
                // gets a fresh Box tile beneath it.
                if (flag == CellFlag.Freeze2) {
                    RemoveTile(itr, CellFlag.Freeze, false);
                } else if (flag == CellFlag.Freeze) {
                    RemoveTile(itr, CellFlag.Freeze2, false);
                }
                if (flag == CellFlag.Backing2) {
                    RemoveTile(itr, CellFlag.Backing, false);
                }
                if (flag == CellFlag.Backing) {
                    RemoveTile(itr, CellFlag.Backing2, false);
                }
                if (flag == CellFlag.Box2) {
                    RemoveTile(itr, CellFlag.Box, false);
                    AddTile(itr, CellFlag.Box);
                }
                AddTile(itr, flag);
            } else {
                RemoveTile(itr, flag, false);
                // Removing Box2 also removes the Box tile that was added with it.
                if (flag == CellFlag.Box2) {
                    RemoveTile(itr, CellFlag.Box, false);
                }
            }
        } else {
            ClearFieldCell(itr);
        }
    }

    /// <summary>
    /// Adds the new jewel.
    /// </summary>
    /// <returns>The new jewel.</returns>
    /// <param name="index">Index in field.</param>
    /// <param name="jewelType">Jewel type.</param>
    public Jewel AddNewJewel(Index index, JewelID jewelType) {
        // Creates the jewel, records it in the array and the field, and places it at the cell
        // centre.
        Jewel jewel = GetNewJewel(jewelType);
        SetJewel(index, jewel);
        jewel.transform.localPosition = IndexToWorldPoint(index);
        return jewel;
    }

    /// <summary>
    /// Возвращает тайл по координате.
    /// </summary>
    /// <param name="itr"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public GameObject GetTile(int itr, CellFlag flag) {
        // The dictionary indexer throws for a flag that has no array, that is, one that failed
        // IsValidFlag.
        GameObject[] arr = tileCells[flag];
        if (arr[itr] != null) {
            return arr[itr];
        }
        return null;
    }

    /// <summary>
    /// Only Freeze, Backing, Stone, Wood, Backing2 and Freeze2 tiles are gathered, in dictionary
    /// order.
    /// </summary>
    public List<GameObject> GetAllTiles() {
        List<GameObject> list = new List<GameObject>();
        foreach(var pair in tileCells) {
            switch (pair.Key) {
                case CellFlag.Freeze:
                case CellFlag.Backing:
                case CellFlag.Stone:
                case CellFlag.Wood:
                case CellFlag.Backing2:
                case CellFlag.Freeze2:
                    foreach(GameObject go in pair.Value) {
                        if (go != null) {
                            list.Add(go);
                        }
                    }
                    break;
            }
        }
        return list;
    }

    /// <summary>
    /// Freeze, Stone, Wood, Box and Box2 break in one hit: they score 20, lock the jewel and return
    /// true. Box and Box2 also queue the cell in DiggerLogic's destroyIters or damageIters. Other
    /// flags go through HPTile and return false while the tile survives. canLock matters only
    /// there.
    /// </summary>
    private bool DamageTile(int itr, CellFlag flag, bool canLock) {        
        switch (flag) {
            case CellFlag.Freeze:
                GameStatistic.SendScore(20);
                GameStatistic.SendVar(StatID.MatchFreeze);
                RemoveTile(itr, CellFlag.Freeze);
                m3Logic.LockJewel(itr, 0f);
                return true;
            case CellFlag.Stone:
                GameStatistic.SendScore(20);
                RemoveTile(itr, CellFlag.Stone);
                m3Logic.LockJewel(itr, 0f);
                return true;
            case CellFlag.Wood:
                GameStatistic.SendScore(20);
                RemoveTile(itr, CellFlag.Wood);
                m3Logic.LockJewel(itr, 0f);
                return true;
            case CellFlag.Box:
                GameStatistic.SendScore(20);
                GameStatistic.SendVar(StatID.MatchBox);
                RemoveTile(itr, CellFlag.Box);
                GetComponent<DiggerLogic>().destroyIters.Add(itr);
                m3Logic.LockJewel(itr, 0f);
                return true;
            case CellFlag.Box2:
                GameStatistic.SendScore(20);
                RemoveTile(itr, CellFlag.Box2);
                GetComponent<DiggerLogic>().damageIters.Add(itr);
                m3Logic.LockJewel(itr, 0f);
                return true;
            default:
                GameObject[] objs = null;
                // An array with no object in this cell still returns true; a flag with no array
                // falls through and returns false.
                if (tileCells.TryGetValue(flag, out objs)) {
                    GameObject o = objs[itr];
                    if (o != null) {
                        HPTile hp = o.GetComponent<HPTile>();
                        // A tile without HPTile, or one whose Damage returns true, is removed;
                        // otherwise it stays, shows damage and returns false.
                        if (hp && !hp.Damage()) {
                            if (canLock) {
                                m3Logic.LockJewel(itr, 0.0f);
                            }
                            Fx.FxManager.DamageTile(o, flag);
                            return false;
                        }
                        RemoveTile(itr, flag);
                    }
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when a brick jewel's HPTile breaks. Missing jewels, jewels already being
    /// destroyed and non-brick cells return false.
    /// </summary>
    private bool DamageJewel (int itr) {
        Jewel jewel = GetJewel(itr);
        if (jewel == null || jewel.isDestroy) { // destroing
            return false;
        }
        if (algorithm.IsJewelBrick(itr)) {
            GameStatistic.SendScore(30);
            m3Logic.SendEventReleaseCell(itr);
            Fx.FxManager.DamageBrick(jewel);
            HPTile hp = jewel.GetComponent<HPTile>();
            // The broken brick is hidden, marked and locked at once, and its object is removed
            // after 0.2 s through Match3Logic.
            if (hp && hp.Damage()) {
                GameStatistic.SendVar(StatID.MatchBrick);
                jewel.GetGraphics().SetActive(false);
                jewel.isDestroy = true;
                field.SetLock(itr, true);
                m3Logic.AddDestroyJewelAction(jewel, itr, 0.2f);
                return true;
            }
            m3Logic.LockJewel(itr, 0f);                
        }
        return false;
    }

    /// <summary>
    /// Возвращает кол-во тайлов запрошенного типа
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public int GetTileCount(CellFlag flag) {
        // Counts live tile objects for the flag and gives 0 for flags without an array.
        GameObject[] objs = null;
        if (tileCells.TryGetValue(flag, out objs)) {
            int i = 0;
            foreach(GameObject o in objs) {
                if (o != null)
                    i++;
            }
            return i;
        }
        return 0;
    }

    /// <summary>
    /// Removes the game object tile.
    /// </summary>
    /// <param name="itr">Element position.</param>
    /// <param name="flag">Type flag of tile.</param>
    public void RemoveTile(int itr, CellFlag flag, bool canFx = true) {
        // The field state is cleared and the event raised even when no object exists; canFx picks
        // between the effect-driven removal and an immediate Destroy.
        field.RemoveState(itr, flag);
        GameObject[] objs = null;
        if (tileCells.TryGetValue(flag, out objs)) {
            if (objs[itr] != null) {
                GameObject o = objs[itr].gameObject;
                objs[itr] = null;
                if (canFx) {
                    Fx.FxManager.DestroyTile(o, flag);
                } else {
                    Destroy(o);
                }
            }
        }
        OnRefreshTile(flag);
    }

    /// <summary>
    /// The prefab is looked up by the flag's name unless one is passed in. SetParent with false
    /// keeps localPosition in board units, so the tile sits at the cell centre.
    /// </summary>
    public GameObject AddTile(int itr, CellFlag flag, GameObject Prefab = null) {
        if (Prefab == null) {
            Prefab = assets.GetPrefab(flag.ToString());
        }
        field.AddState(itr, flag);

        GameObject obj = Instantiate(Prefab) as GameObject;
        tileCells[flag][itr] = obj;
        obj.transform.SetParent(thisTransform, false);
        obj.transform.localPosition = IndexToWorldPoint(field.ItrToIndex(itr));
        OnRefreshTile(flag);

        // In the editor, Box, Stone, Wood and Box2 tiles are drawn at alpha 0.5.
        if (isEditor) {
            switch (flag) {                
                case CellFlag.Box:
                case CellFlag.Stone:
                case CellFlag.Wood:
                case CellFlag.Box2:
                    EditorSetAlpha(obj);
                    break;
            }
        }

        return obj;
    }

    /// <summary>
    /// Also ends any drag in progress, because isMouseDown is reset.
    /// </summary>
    public void OnUnselectJewel() {
        isMouseDown = false;        
        jewelSelectFx.Unselect();
    }

    /// <summary>
    /// The effect plays only when the cell has a jewel; the marker is then shown or hidden through
    /// SelectObject.
    /// </summary>
    public void OnSelectJewel(Index index) {
        JewelID itr = field.IndexToItr(index);
        Jewel jewel = GetJewel(itr);
        if (jewel) {
            Fx.FxManager.SelectJewel(itr, this);            
        }
        SelectObject(index);
    }

    /// <summary>
    /// The marker is shown only where the currently selected item type could be used; otherwise the
    /// selection is cleared.
    /// </summary>
    public void SelectObject(Index index) {
        if (CanUseItem(index, ItemManager.inst.selectItemType)) {
            jewelSelectFx.SelectJewel(index);
        } else {
            OnUnselectJewel();
        }
    }

    /// <summary>
    /// Swap jewels.
    /// </summary>
    /// <param name="itr0">First position jewel.</param>
    /// <param name="itr1">Second position jewel.</param>
    public void SwapJawels(int itr0, int itr1) {        
        // SetJewel writes each moved jewel's type back into the field, so after the swap the field
        // types match the objects.
        field.Swap(itr0, itr1);
        Jewel j0 = GetJewel(itr0);
        Jewel j1 = GetJewel(itr1);
        SetJewel(itr0, j1);
        SetJewel(itr1, j0);
    }

    /// <summary>
    /// Swap jewels by field index.
    /// </summary>
    /// <param name="index0">Index field position.</param>
    /// <param name="index1">Index field position.</param>
    public void SwapJawels(Index index0, Index index1) {
        SwapJawels(field.IndexToItr(index0), field.IndexToItr(index1));
    }

    #region misc
    /// <summary>
    /// Get the mouse position in wolrd.
    /// </summary>
    /// <returns>The mouse position.</returns>
    public Vector2 GetMousePosition() {
        // Screen to world through the main camera, then into board-local units by removing the
        // board's offset and scale, which matches IndexToWorldPoint.
        Vector2 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        v -= fieldOffset;
        return v / fieldScale;
    }

    /// <summary>
    /// Indexes to world point.
    /// </summary>
    /// <returns>The to world point.</returns>
    /// <param name="index">Index.</param>
    public Vector2 IndexToWorldPoint(Index index) {
        // Example on a 9×9 board: index (0,0) gives (-3.04, 3.04) and index (8,8) gives (3.04,
        // -3.04), so the grid is centred with j growing downward.
        return new Vector2(index.i * QUAD_SIZE, -index.j * QUAD_SIZE) + quadOffset - worldOffset;
    }

    /// <summary>
    /// Indexes to global point.
    /// </summary>
    /// <returns>The to global point.</returns>
    /// <param name="index">Index.</param>
    public Vector3 IndexToGlobalPoint(Index index) {
        // Uses localScale.x and position only; rotation and parent transforms are not applied.
        float scale = transform.localScale.x;
        Vector3 rez = IndexToWorldPoint(index) * scale;
        return rez + transform.position;
    }

    /// <summary>
    /// Worlds the point to index.
    /// </summary>
    /// <returns>The point to index.</returns>
    /// <param name="point">Point.</param>
    public Index WorldPointToIndex(Vector2 point) {
        // Inverse of IndexToWorldPoint: (-3.04, 3.04) on a 9×9 board becomes (0.38, -0.38), which
        // gives i = 0 and j = 0 because the int cast truncates.
        point += worldOffset;
        return new Index() { i = (int)(point.x / QUAD_SIZE), j = -(int)(point.y / QUAD_SIZE) };
    }

    /// <summary>
    /// Mouses the position to index.
    /// </summary>
    /// <returns>The position to index.</returns>
    public Index MousePointToIndex() {
        return WorldPointToIndex(GetMousePosition());
    }
    #endregion

    #region Editor procedures
    /// <summary>
    /// Changes only the alpha of the first SpriteRenderer found in the tile or its children.
    /// </summary>
    private static void EditorSetAlpha(GameObject tile, float alpha = 0.5f) {
        SpriteRenderer r = tile.GetComponentInChildren<SpriteRenderer>();
        if (null != r) {
            Color c = r.color;
            c.a = alpha;
            r.color = c;
        }
    }
    #endregion

    /// <summary>
    /// Pixel blit modes. 0 copies, 1 adds colours, 2 and 3 keep whichever pixel has the higher
    /// alpha, and 4 blends RGB over the destination by source alpha, leaving destination alpha
    /// unchanged. Modes 0, 3 and 4 add srcX and srcY to the destination too, so a piece cut from a
    /// sheet lands at the same relative spot.
    /// </summary>
    private void CopyPixels(Texture2D src, Texture2D dst, int srcX, int srcY, int dstX, int dstY, int width, int height, int mode, int rotation = 0) {
        switch (mode) {
            case 0:
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        Color v = src.GetPixel(srcX + x, srcY + y);
                        dst.SetPixel(dstX + srcX + x, dstY + srcY + y, v);
                    }
                }
                break;
            case 1:
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        Color v0 = src.GetPixel(srcX + x, srcY + y);
                        Color v1 = dst.GetPixel(dstX + x, dstY + y);
                        dst.SetPixel(dstX + x, dstY + y, v0 + v1);
                    }
                }
                break;
            case 2:
                // Rotation counts quarter turns. 1 maps (x, y) to (y, height-x-1), 2 turns by 180°
                // and 3 maps to (height-y-1, x). Since 1 and 3 use height on both axes, rotated
                // sources are expected to be square.
                if (rotation == 0) {
                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            Color v = src.GetPixel(srcX + x, srcY + y);
                            if (dst.GetPixel(dstX + x, dstY + y).a < v.a) {
                                dst.SetPixel(dstX + x, dstY + y, v);
                            }
                        }
                    }
                } else if (rotation == 1) {
                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            Color v = src.GetPixel(srcX + x, srcY + y);
                            if (dst.GetPixel(dstX + y, dstY + height - x - 1).a < v.a) {
                                dst.SetPixel(dstX + y, dstY + height - x - 1, v);
                            }
                        }
                    }
                } else if (rotation == 2) {
                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            Color v = src.GetPixel(srcX + x, srcY + y);
                            if (dst.GetPixel(dstX + width - x - 1, dstY + height - y - 1).a < v.a) {
                                dst.SetPixel(dstX + width - x - 1, dstY + height - y - 1, v);
                            }
                        }
                    }
                } else if (rotation == 3) {
                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            Color v = src.GetPixel(srcX + x, srcY + y);
                            if (dst.GetPixel(dstX + height - y - 1, dstY + x).a < v.a) {
                                dst.SetPixel(dstX + height - y - 1, dstY + x, v);
                            }
                        }
                    }
                }
                break;
            case 3:
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        Color v = src.GetPixel(srcX + x, srcY + y);
                        if (dst.GetPixel(dstX + srcX + x, dstY + srcY + y).a < v.a) {
                            dst.SetPixel(dstX + srcX + x, dstY + srcY + y, v);
                        }
                    }
                }
                break;
            case 4:
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        Color v0 = src.GetPixel(srcX + x, srcY + y);
                        Color v1 = dst.GetPixel(dstX + srcX + x, dstY + srcY + y);

                        // Standard alpha-over on RGB: a source alpha of 0.25 keeps 75% of the
                        // destination colour.
                        v1.r = v1.r * (1 - v0.a) + v0.r * v0.a;
                        v1.g = v1.g * (1 - v0.a) + v0.g * v0.a;
                        v1.b = v1.b * (1 - v0.a) + v0.b * v0.a;
                        dst.SetPixel(dstX + srcX + x, dstY + srcY + y, v1);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Treats the frame texture as a 4×4 grid of quarter-width blocks and copies only the pieces
    /// whose bits are set. Bits 1, 4, 16 and 64 are the bottom-left, bottom-right, top-right and
    /// top-left corners; 2, 8, 32 and 128 are the bottom, right, top and left edges. The centre is
    /// never copied. Example: width 96 makes quarters of 24, and part 7 copies the whole bottom
    /// strip.
    /// </summary>
    private void CopyPixelsFramed(Texture2D src, Texture2D dst, int dstX, int dstY, int part, int mode = 3) {
        int quaterSize = src.width / 4;
        int halfSize = quaterSize * 2;
        int fourSize = quaterSize * 3;
        if ((part & 1) == 1) {
            CopyPixels(src, dst, 0, 0, dstX, dstY, quaterSize, quaterSize, mode);
        }
        if ((part & 2) == 2) {
            CopyPixels(src, dst, quaterSize, 0, dstX, dstY, halfSize, quaterSize, mode);
        }
        if ((part & 4) == 4) {
            CopyPixels(src, dst, fourSize, 0, dstX, dstY, quaterSize, quaterSize, mode);
        }
        if ((part & 8) == 8) {
            CopyPixels(src, dst, fourSize, quaterSize, dstX, dstY, quaterSize, halfSize, mode);
        }
        if ((part & 16) == 16) {
            CopyPixels(src, dst, fourSize, fourSize, dstX, dstY, quaterSize, quaterSize, mode);
        }
        if ((part & 32) == 32) {
            CopyPixels(src, dst, quaterSize, fourSize, dstX, dstY, halfSize, quaterSize, mode);
        }
        if ((part & 64) == 64) {
            CopyPixels(src, dst, 0, fourSize, dstX, dstY, quaterSize, quaterSize, mode);
        }
        if ((part & 128) == 128) {
            CopyPixels(src, dst, 0, quaterSize, dstX, dstY, quaterSize, halfSize, mode);
        }
    }

    /// <summary>
    /// Older frame builder: a frame is stamped on each present cell, extra stamps half a cell back
    /// fill gaps along columns and rows, and then tileMask is added on every second cell by a
    /// running counter.
    /// </summary>
    private Sprite GetFieldSprite_old(int[] array, int cols, int rows) {
        Texture2D frame = assets.GetTexture2D("frameMask");
        Texture2D tile = assets.GetTexture2D("tileMask");

        int border = 20;
        int texWidth = cols * QUAD_SIZE_INT + border * 2;
        int texHeigth = rows * QUAD_SIZE_INT + border * 2;

        Texture2D tex = new Texture2D(texWidth, texHeigth);
        Color clear = new Color(0f, 0f, 0f, 0f);
        for (int x = 0; x < texWidth; x++) {
            for (int y = 0; y < texHeigth; y++) {
                tex.SetPixel(x, y, clear);
            }
        }

        bool fillGaps = true;
        // frame by columns
        for (int cx = 0; cx < cols; cx++) {
            int count = 0;
            for (int cy = 0; cy < rows; cy++) {
                // Same indexing as CheckFieldArr: column-major, with y flipped so texture row 0 is
                // the bottom grid row.
                if (array[rows * cx + (rows - cy - 1)] != 0) {
                    count = 0;
                } else {
                    int x = cx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - frame.width / 2;
                    int y = cy * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - frame.height / 2;
                    CopyPixels(frame, tex, 0, 0, border + x, border + y, frame.width, frame.height, 2);
                    if (fillGaps && count++ > 0) {
                        CopyPixels(frame, tex, 0, 0, border + x, border + y - QUAD_SIZE_INT / 2, frame.width, frame.height, 2);
                    }
                }
            }
        }
        // frame by rows
        if (fillGaps) {
            for (int cy = 0; cy < rows; cy++) {
                int count = 0;
                for (int cx = 0; cx < cols; cx++) {
                    if (array[rows * cx + (rows - cy - 1)] != 0) {
                        count = 0;
                    } else {
                        int x = cx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - frame.width / 2;
                        int y = cy * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - frame.height / 2;
                        if (count++ > 0) {
                            CopyPixels(frame, tex, 0, 0, border + x - QUAD_SIZE_INT / 2, border + y, frame.width, frame.height, 2);
                        }
                    }
                }
            }
        }
        // checkered tiles
        int cellCounter = 0;
        for (int cy = 0; cy < rows; cy++) {
            for (int cx = 0; cx < cols; cx++) {
                if (cellCounter++ % 2 == 0) {
                    continue;
                }
                if (array[rows * cx + (rows - cy - 1)] == 0) {
                    int x = cx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - tile.width / 2;
                    int y = cy * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - tile.height / 2;
                    CopyPixels(tile, tex, 0, 0, border + x, border + y, tile.width, tile.height, 1);
                }
            }
        }
        tex.Apply();
        return Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(texWidth, texHeigth)), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// True only for a cell inside the grid whose fill value is 0; anything off the grid counts as
    /// not filled, so border cells see their outside neighbours as empty. The array is read as
    /// rows*x + (rows-y-1), which flips y so that texture row 0 is the bottom grid row.
    /// </summary>
    private bool CheckFieldArr (int[] array, int cols, int rows, int x, int y) {
        if (x < 0 || y < 0 || x >= cols || y >= rows) {
            return false;
        }
        return (array[rows * x + (rows - y - 1)] == 0);
    }

    /// <summary>
    /// Draws the cell fill. Each present cell gets _tileMask2 added and _tileMask laid over by
    /// alpha, both centred on the cell. Where three neighbours around a corner are absent, a right
    /// triangle with 12-pixel legs is cleared so outer corners look cut.
    /// </summary>
    private Sprite GetFieldSprite2(int[] array, int cols, int rows) {
        int border = 20;
        int texWidth = cols * QUAD_SIZE_INT + border * 2;
        int texHeigth = rows * QUAD_SIZE_INT + border * 2;
        
        Texture2D tex = new Texture2D(texWidth, texHeigth);
        Color clear = new Color(0f, 0f, 0f, 0f);
        for (int x = 0; x < texWidth; x++) {
            for (int y = 0; y < texHeigth; y++) {
                tex.SetPixel(x, y, clear);
            }
        }

        // cells
        for (int cx = 0; cx < cols; cx++) {
            for (int cy = 0; cy < rows; cy++) {
                bool cur = CheckFieldArr(array, cols, rows, cx, cy);

                if (cur) {
                    // asphalt
                    {
                        int x2 = cx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileMask2.width / 2;
                        int y2 = cy * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileMask2.height / 2;
                        CopyPixels(_tileMask2, tex, 0, 0, border + x2, border + y2, _tileMask2.width, _tileMask2.height, 1);
                    }

                    // texture
                    {
                        int x2 = cx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileMask.width / 2;
                        int y2 = cy * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileMask.height / 2;
                        CopyPixels(_tileMask, tex, 0, 0, border + x2, border + y2, _tileMask.width, _tileMask.height, 2);

                        // lb tests the cells left, below and below-left and clears the bottom-left
                        // corner. rt tests right, above and above-right and clears the top-right.
                        // rb tests left, above and above-left and clears the top-left. lt tests
                        // right, below and below-right and clears the bottom-right.
                        bool lb = cur && !CheckFieldArr(array, cols, rows, cx - 1, cy - 1) && !CheckFieldArr(array, cols, rows, cx, cy - 1) && !CheckFieldArr(array, cols, rows, cx - 1, cy);
                        bool rt = cur && !CheckFieldArr(array, cols, rows, cx + 1, cy + 1) && !CheckFieldArr(array, cols, rows, cx, cy + 1) && !CheckFieldArr(array, cols, rows, cx + 1, cy);
                        bool rb = cur && !CheckFieldArr(array, cols, rows, cx - 1, cy + 1) && !CheckFieldArr(array, cols, rows, cx, cy + 1) && !CheckFieldArr(array, cols, rows, cx - 1, cy);
                        bool lt = cur && !CheckFieldArr(array, cols, rows, cx + 1, cy - 1) && !CheckFieldArr(array, cols, rows, cx, cy - 1) && !CheckFieldArr(array, cols, rows, cx + 1, cy);
                        int outcorner = 12;

                        if (lb) {
                            int i = 0;
                            // Column i from the left edge gets 12 - i pixels cleared from the
                            // bottom, which forms the triangle.
                            for (int _x = outcorner; _x > 0; _x--) {
                                for (int _y = 0; _y < _x; _y++) {
                                    tex.SetPixel(border + x2 + i, border + y2 + _y, new Color(0f, 0f, 0f, 0f));
                                }
                                i++;
                            }
                        }
                        if (rt) {
                            int _X = outcorner;
                            for (int _x = 0; _x < outcorner; _x++) {
                                for (int _y = 0; _y < _X; _y++) {
                                    tex.SetPixel(border + x2 - _x + _tileMask.width, border + y2 - _y + _tileMask.height, new Color(0f, 0f, 0f, 0f));
                                }
                                _X--;
                            }
                        }
                        if (rb) {
                            int _Y = outcorner, i = 0;
                            for (int _y = 0; _y < outcorner; _y++) {
                                for (int _x = 0; _x < _Y; _x++) {
                                    tex.SetPixel(border + x2 + i, border + y2 - _x + _tileMask.height, new Color(0f, 0f, 0f, 0f));
                                }
                                i++;
                                _Y--;
                            }
                        }
                        if (lt) {
                            int _Y = outcorner, i = 0;
                            for (int _y = 0; _y < outcorner; _y++) {
                                for (int _x = 0; _x < _Y; _x++) {
                                    tex.SetPixel(border + x2 - i + _tileMask.height, border + y2 + _x, new Color(0f, 0f, 0f, 0f));
                                }
                                i++;
                                _Y--;
                            }
                        }
                    }
                }
            }
        }
        tex.Apply();
        return Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(texWidth, texHeigth)), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Generatees the field texture.
    /// </summary>
    /// <returns>The field texture.</returns>
    /// <param name="array">Array.</param>
    public Texture2D GenerateFieldTexture(int[] array, int cols, int rows, int quadSizeInt, 
            Texture2D texFrame, Texture2D texIn, int mode = 3) {

        Texture2D frame = texFrame;
        int border = texIn == null ? 20 : 0;

        int texWidth = cols * quadSizeInt + border * 2;
        int texHeigth = rows * quadSizeInt + border * 2;
        
        Texture2D tex = texIn != null ? texIn : new Texture2D(texWidth, texHeigth);
        
        Color clear = new Color(0f, 0f, 0f, 0f);
        if (texIn == null) {
            for (int x = 0; x < texWidth; x++) {
                for (int y = 0; y < texHeigth; y++) {
                    tex.SetPixel(x, y, clear);
                }
            }
        }

        // cells
        for (int cx = 0; cx < cols; cx++) {
            for (int cy = 0; cy < rows; cy++) {
                bool cur = CheckFieldArr(array, cols, rows, cx, cy);
                // Texture y grows upward, so u is the cell above and d the cell below; dl and dr
                // are up-left and up-right, while ul and ur are down-left and down-right.
                bool u = CheckFieldArr(array, cols, rows, cx, cy + 1);
                bool d = CheckFieldArr(array, cols, rows, cx, cy - 1);
                bool r = CheckFieldArr(array, cols, rows, cx + 1, cy);
                bool l = CheckFieldArr(array, cols, rows, cx - 1, cy);
                bool dl = CheckFieldArr(array, cols, rows, cx - 1, cy + 1);
                bool ul = CheckFieldArr(array, cols, rows, cx - 1, cy - 1);
                bool dr = CheckFieldArr(array, cols, rows, cx + 1, cy + 1);
                bool ur = CheckFieldArr(array, cols, rows, cx + 1, cy - 1);

                // Centres the frame on the cell: with a 76-pixel cell, a frame 96 pixels wide at
                // column 2 starts at 152 + 38 - 48 = 142, plus the border.
                int x = cx * quadSizeInt + quadSizeInt / 2 - frame.width / 2;
                int y = cy * quadSizeInt + quadSizeInt / 2 - frame.height / 2;

                if (cur) {
                    // Each absent neighbour opens an edge, and a corner is drawn where both of its
                    // edges and the diagonal are absent. A lone cell gets 255, the full ring.
                    int value = 0;
                    if (!u) {
                        value = 32;
                    }
                    if (!d) {
                        value |= 2;
                    }
                    if (!l) {
                        value |= 128;
                    }
                    if (!r) {
                        value |= 8;
                    }
                    if (!dl && !u && !l) {
                        value |= 64;
                    }
                    if (!ul && !d && !l) {
                        value |= 1;
                    }
                    if (!dr && !u && !r) {
                        value |= 16;
                    }
                    if (!ur && !d && !r) {
                        value |= 4;
                    }

                    CopyPixelsFramed(frame, tex, border + x, border + y, value, mode);

                    // Repeats an edge half a frame width further along when the neighbouring cell
                    // continues it, closing the gap between the two cells' edge pieces.
                    if (!u && !dr && r) {
                        CopyPixelsFramed(frame, tex, border + x + frame.width / 2, border + y, 32, mode);
                    }
                    if (!d && !ur && r) {
                        CopyPixelsFramed(frame, tex, border + x + frame.width / 2, border + y, 2, mode);
                    }
                    if (!l && !ul && d) {
                        CopyPixelsFramed(frame, tex, border + x, border + y - frame.width / 2, 128, mode);
                    }
                    if (!r && !ur && d) {
                        CopyPixelsFramed(frame, tex, border + x, border + y - frame.width / 2, 8, mode);
                    }                    
                } else {
                    // An absent cell with two present sides meeting at a corner gets that corner
                    // piece, which draws the inner bend of the frame.
                    if (r && d) {
                        CopyPixelsFramed(frame, tex, border + x, border + y, 4, mode);
                    }
                    if (l && d) {
                        CopyPixelsFramed(frame, tex, border + x, border + y, 1, mode);
                    }
                    if (l && u) {
                        CopyPixelsFramed(frame, tex, border + x, border + y, 64, mode);
                    }
                    if (r && u) {
                        CopyPixelsFramed(frame, tex, border + x, border + y, 16, mode);
                    }
                }
            }
        }

        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Uses mode 3 and a fresh bordered texture; the sprite pivot is the centre, so it lines up
    /// with the centred grid.
    /// </summary>
    private Sprite GetFieldSprite(int[] array, int cols, int rows) {
        Texture2D tex = GenerateFieldTexture(array, cols, rows, QUAD_SIZE_INT, _frameMask, null);
        return Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Draws the snake path from SnakeController's indices and returns null when there is no
    /// controller or no first index. Segment 0 only provides the first previous cell. When the last
    /// segment has no successor, segment 1 is used as its next, so the path is drawn as a closed
    /// loop.
    /// </summary>
    private Sprite GetSnakeField() {
        int cols = field.cols;
        int rows = field.rows;
        
        int border = 20;
        int texWidth = cols * QUAD_SIZE_INT + border * 2;
        int texHeigth = rows * QUAD_SIZE_INT + border * 2;
        
        Texture2D tex = new Texture2D(texWidth, texHeigth);
        Color clear = new Color(0f, 0f, 0f, 0f);
        for (int x = 0; x < texWidth; x++) {
            for (int y = 0; y < texHeigth; y++) {
                tex.SetPixel(x, y, clear);
            }
        }

        // snake
        SnakeController sc = GetComponent<SnakeController>();
        if (sc == null || sc.GetSnakeIndex(0) == null) {
            return null;
        }
        int prevX = sc.GetSnakeIndex(0).i;
        int prevY = sc.GetSnakeIndex(0).j;
        int iter = 1;
        while (true) {
            Index index = sc.GetSnakeIndex(iter);
            Index next = sc.GetSnakeIndex(iter + 1);
            if (next == null) {
                next = sc.GetSnakeIndex(1);
            }
            if (index == null) {
                break;
            }

            int sx = index.i;
            int sy = index.j;
            int nx = next.i;
            int ny = next.j;
            // A segment is a corner when its previous and next cells differ in both x and y;
            // otherwise it is a straight piece, turned a quarter when vertical.
            bool horz = Mathf.Abs(nx - sx) > 0;
            bool vert = Mathf.Abs(ny - sy) > 0;
            int dir1 = nx - prevX; int dir2 = ny - prevY;
            bool corner = (dir1 != 0 && dir2 != 0);
            
            int snx = sx;
            // Flips the row so grid row 0 lands at the top of the texture.
            int sny = field.rows - sy - 1;
            if (corner) {
                // The three checks run in order, so a later match overrides an earlier one; when
                // none matches, rotFlag stays 0.
                int rotFlag = 0;
                // left
                if ((dir1 < 0 && dir2 > 0) || (dir1 > 0 && dir2 < 0 && horz)) {
                    rotFlag = 1;
                }
                // up
                if ((dir1 > 0 && dir2 < 0 && vert) || (dir1 < 0 && dir2 > 0 && horz)) {
                    rotFlag = 3;
                }
                // right
                if ((dir1 < 0 && dir2 < 0 && horz) || (dir1 > 0 && dir2 > 0 && vert)) {                    
                    rotFlag = 2;
                }

                int x = snx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileSnakeC.width / 2;
                int y = sny * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileSnakeC.height / 2;
                CopyPixels(_tileSnakeC, tex, 0, 0, border + x, border + y, _tileSnakeC.width, _tileSnakeC.height, 2, rotFlag);
            } else {
                int x = snx * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileSnakeH.width / 2;
                int y = sny * QUAD_SIZE_INT + QUAD_SIZE_INT / 2 - _tileSnakeH.height / 2;
                CopyPixels(_tileSnakeH, tex, 0, 0, border + x, border + y, _tileSnakeH.width, _tileSnakeH.height, 2, vert ? 1 : 0);
            }
            // The current cell becomes the previous one for the next segment's corner test.
            prevX = sx;
            prevY = sy;
            iter++;
        }
        
        tex.Apply();
        return Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(texWidth, texHeigth)), new Vector2(0.5f, 0.5f));
    }
}
