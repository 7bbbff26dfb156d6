using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's screens around the board: pause (quitting asks to lose a life), the end of the level (all goals
/// met: the win banner, then the win panel; moves out: an offer of more moves for coins, else the lose screen) and the
/// level's result in the save (a start when the level opens, a win or a lost try when it ends).
/// </summary>
public class GameUI : MonoBehaviour
{
	public static GameUI current { get; private set; }

	public UIBasePanel PausePanel;
	public SummaryPanel SummaryPanel;
	public UIBasePanel buyStepsPanel;		// moves ran out: more moves for coins
	public Text buyStepsText;
	public UILoseLifePanel loseLifePanel;
	public UIFinishSplash finishSplash;		// the win banner; the end of its animation shows the win panel

	int _level;

	void Awake()
	{
		current = this;
	}

	void Start()
	{
		_level = LevelManager.inst.selectLevel;
		GameSave.inst.OnLevelStart(_level);
	}

	/// <summary>The end sequence is over (Match3EndGame): the level is won, or its moves ran out.</summary>
	public void OnEndGame()
	{
		if (Level.current.isCompleteAllReq)
		{
			Win();
			return;
		}
		buyStepsText.text = string.Format("+{0} moves for {1} coins (you have {2})", Params.inst.stepsAddOfBuy,
			Params.inst.priceSteps, GameSave.inst.prem);
		buyStepsPanel.ShowSwap();
	}

	void Win()
	{
		var data = LevelManager.inst.selectLevelData;
		int stars = data.GetStarsByScore((int)GameStatistic.inst.GetStatValue("t_score"));
		GameSave.inst.OnLevelEnd(_level, true, stars);
		// The first-win reward, smaller for each earlier win; the win panel shows the same amount.
		int reward = data.GetFirstRewardCount(GameSave.inst.GetResultLevelData(_level).cc - 1);
		if (reward > 0)
			GameSave.inst.AddPrem(reward);
		AwardManager.AddAward((AwardManager.Type)data.award);
		Debug.Log(string.Format("GameUI: level {0} won, {1} stars, reward {2}", _level, stars, reward));
		EndGameSound.inst.OnLevelComplete();
		finishSplash.gameObject.SetActive(true);
	}

	void Lose()
	{
		GameSave.inst.OnLevelEnd(_level, false, 0);
		Debug.Log(string.Format("GameUI: level {0} lost", _level));
		EndGameSound.inst.OnLevelFail();
		SummaryPanel.losePanel.ShowSwap();
	}

	public void OnBuyStepsClick()
	{
		if (Level.current.TryAddSteps())
			buyStepsPanel.Hide();
		else
			Lose();
	}

	public void OnRefuseStepsClick()
	{
		Lose();
	}

	public void OnPauseClick()
	{
		// Once the level has ended the end screens take over.
		if (Level.current.isEndGame)
			return;
		Level.current.Pause(true);
		PausePanel.ShowSwap();
	}

	public void OnResumeClick()
	{
		PausePanel.Hide();
		Level.current.Pause(false);
	}

	public void OnQuitClick()
	{
		loseLifePanel.ShowConfirm(Quit);
	}

	// Quitting loses the life spent on the start: the try counts as lost.
	void Quit()
	{
		GameSave.inst.OnLevelEnd(_level, false, 0);
		Time.timeScale = 1f;
		GameController.GotoMap();
	}
}
