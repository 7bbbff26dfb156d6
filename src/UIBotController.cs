/*
 * Drives the bot scene's settings panel. Pass settings live in a PassData object stored as JSON in
 * PlayerPrefs. Start fills the version dropdown from BotStaistic's stored passes, restores the
 * saved settings into the widgets and shows the current level record. The start buttons read the
 * widgets back into PassData, save it and hand it to BotStaistic.StartPass, while picking a
 * version only previews that pass. Levels are shown one-based but kept zero-based, and comments
 * are kept Base64-encoded.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;

public class UIBotController : MonoBehaviour
{
    [System.Serializable]
    class PassData
    {
        /// <summary>
        /// -1 asks BotStaistic for a new pass; any other value names a stored one.
        /// </summary>
        public int version = -1;
        public int levelStart = 0;
        public int levelEnd = 79;
        public int mode = BotStaistic.PM_PASS;
        public string comment = string.Empty;
        public int count = 10;
        public float levelDiff = 0.5f;
        public float botDiff = 1.0f;
    }

    public Slider passBotDifSlider;
    public Slider timeSlider;
    public Text numLevelText;
    public Text recordText;
    public InputField passStart;
    public InputField passEnd;
    public InputField passCount;
    public Slider passLevelDiffSlider;
    public Toggle passIsDiffToggle;
    public InputField passComment;
    public Dropdown passVerDropdown;

    /// <summary>
    /// Each Awake overwrites it, so it points at the latest instance.
    /// </summary>
    public static UIBotController inst { get; private set; }

    public Match3.Match3Bot botLogic;

    PassData _passData = new PassData();

    void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// BuildOptionsVersion must run before InitPassUI, which selects the saved version in the
    /// dropdown. If that changes the dropdown value, it runs OnChengedValueDropdown, whose field
    /// values InitPassUI then overwrites; the last line replaces the statistic text it showed.
    /// </summary>
    void Start() {
        numLevelText.text = (LevelManager.inst.selectLevel + 1).ToString();
        timeSlider.minValue = 0.1f;
        timeSlider.maxValue = 20.0f;
        timeSlider.value = Time.timeScale;

        BuildOptionsVersion();

        Load();
        InitPassUI();

        RefreshStatisticText(BotStaistic.inst.currRecord);
    }

    /// <summary>
    /// Shows a stored pass's settings, but the bot difficulty slider keeps the saved setting, and
    /// an empty comment clears the field.
    /// </summary>
    private void InitPassUI(BotStaistic.PlayPass curPass)
    {
        passStart.text = (curPass.levelStart + 1).ToString();
        passEnd.text = (curPass.levelEnd + 1).ToString();
        passCount.text = curPass.passCount.ToString();
        passLevelDiffSlider.value = curPass.levelDiff;
        passIsDiffToggle.isOn = curPass.mode == BotStaistic.PM_PASS_DIFF;
        passBotDifSlider.value = _passData.botDiff;
        if (!string.IsNullOrEmpty(curPass.comment))
            passComment.text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(curPass.comment));
        else
            passComment.text = string.Empty;
    }

    /// <summary>
    /// The dropdown keeps its value when no option matches the saved version, and unlike the
    /// overload above, an empty comment leaves the field unchanged.
    /// </summary>
    private void InitPassUI()
    {
        string version = _passData.version.ToString();
        for(int i = 0; i < passVerDropdown.options.Count; i++)
        {
            if(passVerDropdown.options[i].text == version)
            {
                passVerDropdown.value = i;
                break;
            }
        }

        passStart.text = (_passData.levelStart + 1).ToString();
        passEnd.text = (_passData.levelEnd + 1).ToString();
        passCount.text = _passData.count.ToString();
        passLevelDiffSlider.value = _passData.levelDiff;
        passIsDiffToggle.isOn = _passData.mode == BotStaistic.PM_PASS_DIFF;
        passBotDifSlider.value = _passData.botDiff;

        if (!string.IsNullOrEmpty(_passData.comment))
            passComment.text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(_passData.comment));
    }

    /// <summary>
    /// Option 0 is off, and the rest list the stored versions in file order, so the version can be
    /// parsed back from the option text; the value is set to 0 before the listener is added, so
    /// building fires no change.
    /// </summary>
    private void BuildOptionsVersion()
    {
        var options = new System.Collections.Generic.List<Dropdown.OptionData>();
        options.Add(new Dropdown.OptionData { text = "off" });
        if(BotStaistic.inst.GetAllPasses().Count > 0)
        {
            foreach(var p in BotStaistic.inst.GetAllPasses())
            {
                options.Add(new Dropdown.OptionData { text = p.version.ToString() });
            }
        }
        passVerDropdown.ClearOptions();
        passVerDropdown.AddOptions(options);
        passVerDropdown.value = 0;
        passVerDropdown.onValueChanged.AddListener(OnChengedValueDropdown);
    }

    /// <summary>
    /// Ignored while the bot plays. off previews a blank pass over all levels, so the statistics
    /// show zeros; a version missing from storage changes nothing.
    /// </summary>
    private void OnChengedValueDropdown(int value)
    {
        if (BotStaistic.inst.isPlayBot)
            return;

        BotStaistic.PlayPass pass = null;
        if(value > 0)
        {
            int version = int.Parse(passVerDropdown.options[value].text);
            pass = BotStaistic.inst.GetPass(version);
        }
        else
        {
            pass = new BotStaistic.PlayPass();
            pass.Init(0, LevelManager.inst.countLevels - 1);
            pass.passCount = 10;
        }

        if(pass != null)
        {
            InitPassUI(pass);
            RefreshStatisticText(pass.GetRecord(pass.levelStart));
        }
    }

    /// <summary>
    /// Both rates are percentages, printed in the default float format.
    /// </summary>
    public void RefreshStatisticText(BotStaistic.LevelRecord record)
    {
        recordText.text = string.Format("Level: {0} \nPlay count: {1} \nWin: {2} \nWin by steps: {3} \nLose: {4} \nWin rate: {5} \nWin rate by steps: {6} \n", record.index + 1, 
            record.playCount, record.winCount, record.winCountBySteps, record.loseCount, record.winRate, record.winRateBySteps );
    }

    public void OnClickStartSimple()
    {
        BotStaistic.inst.StartSimple();
        botLogic.StartBot();      
        RefreshStatisticText(BotStaistic.inst.currRecord);
    }

    public void OnClickStop()
    {
        BotStaistic.inst.Stop();
        botLogic.StopBot();
    }

    /// <summary>
    /// The fields must hold integers for int.Parse, and start and end are typed one-based;
    /// InitPassUI runs again afterwards to show the saved settings until the scene reloads.
    /// </summary>
    public void OnClickStartPass()
    {
        _passData.version = passVerDropdown.value > 0 ? int.Parse(passVerDropdown.options[passVerDropdown.value].text) : -1;
        _passData.mode = passIsDiffToggle.isOn ? BotStaistic.PM_PASS_DIFF : BotStaistic.PM_PASS;
        _passData.comment = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(passComment.text));
        _passData.levelStart = int.Parse(passStart.text) - 1;
        _passData.levelEnd = int.Parse(passEnd.text) - 1;
        _passData.count = int.Parse(passCount.text);
        _passData.levelDiff = passLevelDiffSlider.value;
        _passData.botDiff = passBotDifSlider.value;
        PlayBot(_passData);

        InitPassUI();
    }

    /// <summary>
    /// Saves first so that the reloaded scene's Start restores these settings; StartPass then loads
    /// the Bot scene.
    /// </summary>
    private void PlayBot(PassData p)
    {
        Save();
        BotStaistic.inst.StartPass(p.levelStart, p.levelEnd, p.count, p.levelDiff, p.mode, p.comment, p.botDiff, p.version);
    }

    public void OnSpeedSliderChanged(float value)
    {
        Time.timeScale = value;
    }

    /// <summary>
    /// Applies the value to the bot at once and persists it.
    /// </summary>
    public void OnBotDifChanged(float value)
    {
        _passData.botDiff = value;
        botLogic.botDif = value;
        Save();
    }

    /// <summary>
    /// Same as OnClickStartPass, but the pass covers only the selected level.
    /// </summary>
    public void OnClickTestThis()
    {
        _passData.version = passVerDropdown.value > 0 ? int.Parse(passVerDropdown.options[passVerDropdown.value].text) : -1;
        _passData.mode = passIsDiffToggle.isOn ? BotStaistic.PM_PASS_DIFF : BotStaistic.PM_PASS;
        _passData.comment = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(passComment.text));
        _passData.levelStart = LevelManager.inst.selectLevel;
        _passData.levelEnd = LevelManager.inst.selectLevel;
        _passData.count = int.Parse(passCount.text);
        _passData.levelDiff = passLevelDiffSlider.value;
        _passData.botDiff = passBotDifSlider.value;
        PlayBot(_passData);
        InitPassUI();
    }

    public void EditCurLevel()
    {
        BotStaistic.inst.Stop();
        GotoScene("EditorScene");
    }

    /// <summary>
    /// The level changes before Stop, which in pass modes also files the pass, so the reloaded
    /// scene shows the new level.
    /// </summary>
    public void EditNextLevel()
    {
        LevelManager.inst.selectLevel++;
        BotStaistic.inst.Stop();
        GotoScene("Bot");
    }

    public void EditPrevLevel()
    {
        LevelManager.inst.selectLevel--;
        BotStaistic.inst.Stop();
        GotoScene("Bot");
    }

    public void GotoScene(string sceneName)
    {
        ProcessDelay.Clear();
        SceneManager.LoadScene(sceneName);
    }

    private void Load()
    {
        // A missing key returns an empty string, which keeps the default settings.
        string jsonString = PlayerPrefs.GetString("BotPassData");
        if(!string.IsNullOrEmpty(jsonString))
            _passData = JsonUtility.FromJson<PassData>(jsonString);
    }

    private void Save()
    {
        PlayerPrefs.SetString("BotPassData", JsonUtility.ToJson(_passData));
    }
}
