/*
 * Runs one match-3 level: Start reads the selected level data from LevelManager.inst and builds
 * Requirement objects, with one for the step limit, one per goal and one per star score threshold.
 * Goal completions call OnCompleteReq, and once every goal is done it raises OnCompleteAllReq and
 * ends the game. Running out of steps ends it through OnStepsEnded. EndGame, ResumeGame and Pause
 * pass Unity messages to a Match3Logic that is found lazily. OnEnable and OnDisable keep the
 * static current pointing at the enabled instance, and OnDestroy releases every Requirement.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Уровень
/// Сбор всех данных уровня из LevelManager
/// Очистка кеша
/// Отслеживание завершения уровня
/// </summary>
public class Level : MonoBehaviour
{
	/// <summary>
	/// Starts as an empty delegate, so it is never null.
	/// </summary>
	public event System.Action OnCompleteAllReq = delegate {};
	
	
	/// <summary>
	/// Filled in Start with every level requirement except "t_steps" and "t_stars"; the totals,
	/// percentages and isCompleteAllReq all read this list.
	/// </summary>
	public List<Requirement> requirements = new List<Requirement>(); // список требований уровня
	/// <summary>
	/// Built in Start before the level data is read, so OnStepsEnded is subscribed even when the
	/// level has no "t_steps" entry; in that case needVal stays 0 and Init is not called.
	/// </summary>
	public Requirement stepsReq; // количество положенных шагов
	public float complexity;

	/// <summary>
	/// One Requirement per starsScore threshold, all tracking "t_score"; each one that completes
	/// reports a star.
	/// </summary>
	[HideInInspector]
	List<Requirement> starsReq = new List<Requirement>(); // баллы за прохождение по условию!

	
	public Match3LevelMode levelMode;

	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null while no Level is enabled.
	/// </summary>
	public static Level current { get; private set; }
	public int index { get; private set; }
	/// <summary>
	/// Grows by Params.inst.stepsAddOfBuy on each AddAdditionalSteps call and is sent to analytics
	/// on a purchase.
	/// </summary>
	public int buyStepsCount { get; private set; }

	private Match3.Match3Logic _m3Logic;

	public int LeftGoalsTotal 
	{
		get
		{
			// Each leftVal is truncated to int before it is added, so leftVal values of 2.7 and
			// 3.2 give 5.
			int sum = 0;
			foreach (var req in requirements)
			{
				sum += (int)req.leftVal;
			}
			return sum;
		}
	}

	public int GoalsTotal 
	{
		get
		{
			int sum = 0;
			foreach (var req in requirements)
			{
				sum += (int)req.needVal;
			}
			return sum;
		}
	}

	/// <summary>
	/// For example, 5 left of 20 needed gives 0.25 here and 0.75 from PercentCompleteGoals; with no
	/// requirements both totals are 0 and the float division gives NaN.
	/// </summary>
	public float PercentLeftGoals { get { return (float)LeftGoalsTotal / (float)GoalsTotal; } }
	public float PercentCompleteGoals { get { return 1f - PercentLeftGoals; } }

	// закончился ли уровень
	public bool isEndGame { get; private set; }
	
	public bool isBattle { get { return levelMode == Match3LevelMode.Batle;  } }

	// проверяем все ли потребления были завершены
	public bool isCompleteAllReq 
	{ 
		// An empty requirements list counts as all complete.
		get 
		{
			for (int i = 0; i < requirements.Count; i++) 
			{
				if (!requirements[i].isComplete) 
					return false;
			}
			return true;
		}
	}
	
	// количество оставшихся шагов
	public int leftSteps { get { return (int)stepsReq.leftVal; } }
	// закончились ли шаги
	public bool isOutSteps  { get { return stepsReq.isComplete; } }


	// процент выполнения задания
	public float percentComplete
	{
		get
		{
			// Sums raw float values, unlike GoalsTotal, so val 5 and 10 against needVal 10 and 10
			// gives 15 / 20 = 0.75.
			float val = 0f;
			float need = 0f;
			
			foreach (var req in requirements)
			{
				val +=  req.val;
				need += req.needVal;
			}
			
			return val / need;
		}
	}

	void OnDisable ()
	{
		ScreenOrientationsController.OnChangeOrientation -= OnChangeOrientation;
		current = null;
	}

	void OnEnable ()
	{
		current = this;
		ScreenOrientationsController.OnChangeOrientation += OnChangeOrientation;
	}

	void OnChangeOrientation (ScreenOrient orientation)
	{
		m3Logic.gf.Shrink (orientation);
	}

	void Start () 									    
	{
		// Statistics are reset before any Requirement is built or initialized.
		GameStatistic.inst.Reset ();

		// создаем параметр шагов
		stepsReq = new Requirement();
		stepsReq.needVal = 0;
		stepsReq.statName = "t_steps";
		stepsReq.OnComplete += OnStepsEnded;
		
		LevelManager.LevelData lData = LevelManager.inst.selectLevelData;
		index = lData.index;
		
		// создаем требования
		foreach (var reqM in lData.requirements)
		{
			// "t_steps" sets the step limit rather than adding a goal, "t_stars" is skipped, and
			// every other stat becomes a goal.
			if (reqM.stat == "t_steps")
			{
				stepsReq.needVal = reqM.need;
				stepsReq.Init();
			}
			else if (reqM.stat == "t_stars")
				continue;
			else 
			{
				Requirement req = new Requirement();
				req.needVal = reqM.need;
				req.statName = reqM.stat;
				req.OnComplete += OnCompleteReq;
				// Init runs only after needVal is set and OnCompleteReq is subscribed.
				req.Init();
				requirements.Add(req);
				
				if (req.statName == "t_score" && lData.requirements.Count > 2)
					continue;
			}
		}

		levelMode = (Match3LevelMode)lData.mode;
		
		// создаем звезды
		CreateStarsReqs(lData);
	}

	void Update ()
	{
		// While paused, Time.timeScale is 0, so deltaTime adds nothing to the level time.
		if (!isCompleteAllReq) {
			GameStatistic.SendVar (StatID.LevelTime, Time.deltaTime);
		}
	}

	void OnDestroy ()
	{
		// The null check covers an OnDestroy that runs without Start having run.
		if (stepsReq != null) {
			stepsReq.Release ();
		}

		foreach (var req in requirements) {
			req.Release ();
		}

		foreach (var st in starsReq) {
			st.Release ();
		}
	}

	/// <summary>
	/// Called by each goal Requirement as it completes, and proceeds only when none is left open;
	/// the event is raised before EndGame.
	/// </summary>
	void OnCompleteReq (Requirement req)										// проверяем все ли требования выполнены 
	{
		// посылаем сообшение, возможно кто-то его ждет
		for (int i = 0; i < requirements.Count; i++)
		{
			if (!requirements[i].isComplete)
				return;
		}

		OnCompleteAllReq?.Invoke ();
		
		EndGame();
	}

	// закончились шаги
	void OnStepsEnded(Requirement req)
	{
		// Running out of steps ends the game even when goals remain open.
		GameSfx.TurnsOver();
		EndGame();
	}

	void SendGameMessage(string msg)
	{
		m3Logic.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
	}

	// завершаем игру
	public void EndGame()
	{
		// The flag is set before the message goes out, so receivers already see the game as ended.
		isEndGame = true;

		SendGameMessage("EndGame");
	}

	public bool TryAddSteps()
	{
		// Spends Params.inst.priceSteps premium currency; when that fails, no steps are added and
		// false is returned.
		if (GameSave.inst.TrySpendPrem(Params.inst.priceSteps))
		{
			AddAdditionalSteps();
			// The level number sent to analytics is 1-based (index + 1).
			GameAnalytics.SendBuyMoves(index+1, GameSave.inst.GetLevelTryCount(index), (int)stepsReq.val, buyStepsCount, Params.inst.priceSteps);
			return true;
		}

		return false;
	}

	// добавляем дополнительные шаги (за донат или бесплатно)
	public void AddAdditionalSteps()
	{
		buyStepsCount += Params.inst.stepsAddOfBuy;
		// Hands ProcessDelay.Cell the steps Reset, a 0.2 value and the new target, for example
		// needVal 20 with stepsAddOfBuy 5 gives 25.
		ProcessDelay.Cell(stepsReq.Reset, 0.2f, stepsReq.needVal + Params.inst.stepsAddOfBuy);
		ResumeGame();
	}

	// возобновляем игру
	private void ResumeGame()
	{
		Pause(false);
		SendGameMessage("ResumeGame");
		isEndGame = false;
	}

	public void Pause(bool pause)
	{
		// A time scale of 0 freezes scaled time for the whole game, not only for this level.
		Time.timeScale = pause ? 0f : 1f;
		m3Logic.SendMessage("Pause", pause, SendMessageOptions.DontRequireReceiver);
	}

	public Match3.Match3Logic m3Logic
	{
		get 
		{
			// The search runs only while the object is active, and its result is cached once
			// found.
			if (_m3Logic == null && gameObject.activeSelf) 
				_m3Logic = FindObjectOfType<Match3.Match3Logic>();
			return _m3Logic;
		}
	}
	
	public bool isBot { get { return m3Logic.GetComponent<Match3.Match3Bot>() != null; } }

	// создаем требования для замеда звезд(баллы) по очкам
	void CreateStarsReqs(LevelManager.LevelData levelData)
	{
		// Each ';'-separated part is parsed with float.Parse, so the default "2000;3000;4000"
		// yields three requirements needing 2000, 3000 and 4000.
		string[] pScores = levelData.starsScore.Split(';');
		for (int i = 0; i < pScores.Length; i++)
		{
			float score = float.Parse(pScores[i]);
			Requirement req = new Requirement();
			req.needVal = score;
			req.statName = "t_score";
			req.OnComplete += OnStarComplete;
			req.Init();
			starsReq.Add(req);
		}
	}

	// вычисляем сколько звезд
	void OnStarComplete(Requirement req)
	{
		// Sends one star per threshold reached, so a score of 3000 against the default thresholds
		// sends two.
		GameStatistic.SendVar(StatID.Stars, 1);
	}
}
