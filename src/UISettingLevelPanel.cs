/*
 * Level settings panel of the editor. SetSettings fills its inputs, sliders, toggles and dropdowns
 * from LevelManager's selected level, and ApplySettings parses them back into that same level
 * object, which EditorField.Save then stores. Awake collects the child controls once from the
 * container transforms. Their GameObject names carry meaning: requirement inputs are named after a
 * stat, chance sliders after a jewel type number, and bug toggles after a bug type. Several values
 * are stored as delimited strings, so both methods must keep the same format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UISettingLevelPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. EditorField calls the panel through it.
    /// </summary>
    public static UISettingLevelPanel inst;
    public Transform ReqInputs;
    public Transform StartsInputs;
    public Transform ChanceSliders;
    public Transform BugTypes;

    InputField[] startsInputs;
    InputField[] reqInputs;
    Slider[] sliders;

    public InputField numDJBySJВ;
    public InputField minNumJewelDown;
    public InputField specialChance;
    public InputField beeMinCount;
    public InputField beeMaxCount;
    public InputField bugsNumNext;
    public InputField bugsMaxCount;
    public Slider battleComplexity;
    public InputField[] battleStepChance;
    public Dropdown awardDropdown;
    public Dropdown levelModeDropdown;

    public Slider complexity;
    public Slider complexityMin;
    public InputField inputNumTry;

    public InputField inputComment;

    public Slider garbageChance;
    public Slider garbageRandTwo;
    public Slider garbageMinCh;
    public Slider garbageMaxPercent;


    public UIEditRewardPanel rewardPanel;
    public UIEditRewardExPanel rewardExPanel;

    void Awake()
    {
        // The order returned here decides which star input matches which ';' position in
        // starsScore.
        startsInputs = StartsInputs.GetComponentsInChildren<InputField>();
        reqInputs = ReqInputs.GetComponentsInChildren<InputField>();
        sliders = ChanceSliders.GetComponentsInChildren<Slider>();

        inst = this;
        awardDropdown.ClearOptions();
        var options = new List<string>();
        // level.award stores the dropdown index, so it follows the order of
        // AwardManager.typeItems.
        foreach (var awardType in AwardManager.typeItems)
        {
            options.Add(awardType);
        }
        awardDropdown.AddOptions(options);


        levelModeDropdown.ClearOptions();
        options.Clear();
        // OnChangedLevelMode compares the dropdown index with the enum's integer value, so this
        // name order has to line up with those values.
        foreach (var modeName in Enum.GetNames(typeof(Match3LevelMode)))
        {
            options.Add(modeName);
        }
        levelModeDropdown.AddOptions(options);



        rewardExPanel.gameObject.SetActive(true);
        rewardPanel.gameObject.SetActive(false);

        
    }
    void OnDestroy()
    {
        inst = null;
    }

    /// <summary>
    /// Shows the tick beside each chance slider only when a jewel of that slider's type, parsed
    /// from its name, is on the field.
    /// </summary>
    public void RefreshTickChance()
    {
        var gf = EditorField.inst.gf;

        var dict = gf.GetTypesInField();

        foreach (var slider in sliders)
        {
            var contains = dict.ContainsKey(int.Parse(slider.name));
            GetChildByName("tick", slider.transform.parent).gameObject.SetActive(contains);
        }
    }

    public void SetSettings()
    {
        var level = LevelManager.inst.selectLevelData;

        rewardExPanel.Init(level);

        // The comment is kept as Base64 of its UTF-8 bytes; an empty stored comment clears the
        // input.
        if (string.IsNullOrEmpty(level.comment)) inputComment.text = string.Empty;
        else inputComment.text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(level.comment));

        awardDropdown.value = level.award;
        levelModeDropdown.value = level.mode;
        // Called directly so the battle row's visibility matches the loaded mode.
        OnChangedLevelMode(levelModeDropdown.value);

        // Stored as a percentage: 75 becomes slider value 0.75.
        battleComplexity.value = (float)level.battle.complexity / 100;
        // The stored array sets the loop bound, so it may not hold more entries than there are
        // battleStepChance inputs.
        for (int i = 0; i < level.battle.chance.Length; i++)
        {
            battleStepChance[i].text = level.battle.chance[i].ToString();
        }

        complexity.value = level.complexity.value;
        complexityMin.value = level.complexity.min;
        inputNumTry.text = level.complexity.tryCount.ToString();


        numDJBySJВ.text = level.JDNumD.ToString();
        minNumJewelDown.text = level.JDMax.ToString();

        specialChance.text = level.special.chance.ToString();

        beeMinCount.text = level.bee.min.ToString();
        beeMaxCount.text = level.bee.max.ToString();

        garbageChance.value = level.garbage.chance;
        garbageRandTwo.value = level.garbage.randTwo;
        garbageMinCh.value = level.garbage.min_ch;
        garbageMaxPercent.value = level.garbage.max_per;
        

        bugsMaxCount.text = level.bugs.max.ToString();
        bugsNumNext.text = level.bugs.next.ToString();

        var bugTypes = new HashSet<string>();
        // Bug types are toggle names joined by ';'. For example, "a;b" turns on the toggles named
        // a and b, and all others turn off.
        if (level.bugs.types != string.Empty)
        {
            var strs = level.bugs.types.Split(';');
            foreach (var s in strs)
                bugTypes.Add(s);
        }

        var bugc = BugTypes.transform;
        for (int i = 0; i < bugc.childCount; i++)
        {
            var tg = bugc.GetChild(i).GetComponent<Toggle>();
            tg.isOn = bugTypes.Contains(tg.name);
        }

        // Every requirement input starts at 0 and takes the need of any requirement whose stat
        // equals its name; with duplicates, the last one wins.
        foreach (var input in reqInputs)
        {
            input.text = "0";
            foreach (var req in level.requirements)
            {
                if (input.name == req.stat)
                    input.text = req.need.ToString();
            }
        }

        // starsScore needs at least as many ';' parts as there are star inputs, and extra parts
        // are ignored.
        if (level.starsScore != string.Empty)
        {
            var strs = level.starsScore.Split(';');
            for (int i = 0; i < startsInputs.Length; i++)
            {
                startsInputs[i].text = strs[i];
            }
        }

        if (level.typesChance != string.Empty)
        {
            // typesChance holds "type:chance" pairs joined by ';', such as "0:100;3:40". A slider
            // missing from it gets 0 and its toggle turned off.
            var dict = new Dictionary<string, float>();
            var strs = level.typesChance.Split(';');
            for (int i = 0, max = strs.Length; i < max; i++)
            {
                var parts = strs[i].Split(':');
                dict.Add(parts[0], float.Parse(parts[1]));
            }

            foreach (var slider in sliders)
            {
                float val;
                var isFound = dict.TryGetValue(slider.name, out val);

                slider.value = val;
                slider.transform.parent.GetComponentInChildren<Toggle>().isOn = isFound;
            }
        }
        else
		{
			foreach (var slider in sliders)
			{
                // With no saved chances, slider names 0 to 4 get 100 with their toggles on, and
                // higher types get 0 with toggles off.
                bool isDefaultType = int.Parse(slider.name) < 5;

				slider.value =  isDefaultType ? 100 : 0;
				slider.transform.parent.GetComponentInChildren<Toggle>().isOn = isDefaultType;
			}
		}

        RefreshTickChance();
    }

    /// <summary>
    /// Fields are written in order, so if a parse throws on empty or non-numeric text, the fields
    /// before it are already changed.
    /// </summary>
    public void ApplySettings()
    {
        var level = LevelManager.inst.selectLevelData;

        rewardExPanel.Save(level);

        level.award = awardDropdown.value;
        level.mode = levelModeDropdown.value;

        level.special.chance = int.Parse(specialChance.text);

        level.JDNumD = int.Parse(numDJBySJВ.text);
        level.JDMax = int.Parse(minNumJewelDown.text);

        level.complexity.value = complexity.value;
        level.complexity.min = complexityMin.value;
        level.complexity.tryCount = int.Parse(inputNumTry.text);

        // Base64 lets any text fit the level format, and an empty comment encodes to an empty
        // string.
        level.comment = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(inputComment.text));


        level.garbage.chance = garbageChance.value;
        level.garbage.randTwo = garbageRandTwo.value;
        level.garbage.max_per = garbageMaxPercent.value;
        level.garbage.min_ch = garbageMinCh.value;

        if (level.battle.chance.Length != battleStepChance.Length)
        {
            // Array.Resize keeps the existing entries and makes the array match the inputs, so the
            // loop below can write each one.
            Array.Resize(ref level.battle.chance, battleStepChance.Length);
        }
        // The value is truncated: slider 0.756 is stored as 75.
        level.battle.complexity = (int)(battleComplexity.value * 100);
        for (int i = 0; i < battleStepChance.Length; i++)
        {
            level.battle.chance[i] = int.Parse(battleStepChance[i].text);
        }

        level.bee.min = int.Parse(beeMinCount.text);
        level.bee.max = int.Parse(beeMaxCount.text);

        level.bugs.max = int.Parse(bugsMaxCount.text);
        level.bugs.next = int.Parse(bugsNumNext.text);

        // Only toggles that are on are saved, joined by ';', the same form SetSettings splits.
        var bugTypes = new List<string>();
        var bugc = BugTypes.transform;
        for (int i = 0; i < bugc.childCount; i++)
        {
            var tg = bugc.GetChild(i).GetComponent<Toggle>();
            if (tg.isOn) bugTypes.Add(tg.name);
        }
        level.bugs.types = string.Join(";", bugTypes.ToArray());

        level.requirements.Clear();
        foreach (var input in reqInputs)
        {
            // Empty or "0" inputs are dropped, so the level lists only needed requirements;
            // SetSettings shows the missing ones as 0.
            if (input.text != string.Empty && input.text != "0")
            {
                level.requirements.Add(new LevelManager.RequirementData()
                {
                    stat = input.name,
                    need = int.Parse(input.text)
                });
            }
        }

        var starsStrs = new string[startsInputs.Length];
        for (int i = 0; i < startsInputs.Length; i++)
        {
            starsStrs[i] = startsInputs[i].text;
        }
        level.starsScore = string.Join(";", starsStrs);

        // Only interactable sliders are written, as name:value pairs. For example, sliders 0 and 2
        // at 100 and 50 give "0:100;2:50".
        var strs = new List<string>();
        float sumJChance = 0;
        foreach (var slider in sliders)
        {
            if (slider.interactable)
            {
                strs.Add(slider.name + ":" + slider.value);
                sumJChance += slider.value;
            }
        }
        level.typesChance = string.Join(";", strs.ToArray());
    }

    /// <summary>
    /// Depth-first search over descendants only; unlike Effect.FindChild, it never matches the
    /// container itself.
    /// </summary>
    public static Transform GetChildByName(string name, Transform container)
    {
        for (int i = 0; i < container.childCount; i++)
        {
            var child = container.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            else
            {
                child = GetChildByName(name, child);
                if (child != null)
                    return child;
            }
        }
        return null;
    }


    public void OnChangedLevelMode(int mode)
    {
        // Shows the battle complexity slider's parent row only in the Batle mode.
        battleComplexity.transform.parent.gameObject.SetActive(mode == (int)Match3LevelMode.Batle);
    }
}
