using System;
using UnityEngine;
using Exp;

/// <summary>
/// The game's statistics: an Exp.Statistic holding every stat the levels name. Level stats are temporary (Reset
/// at level start); the chests opened (t_openBox) are kept in Exp.PlayerData.
/// </summary>
public class GameStatistic : MonoBehaviour
{
	public const int ElemTypes = 7;					// jewel colours 0..6: t_matchElem0..t_matchElem6

	public static GameStatistic inst { get; private set; }

	Statistic _statistic = new Statistic();

	void Awake()
	{
		inst = this;

		Add(StatID.Steps, "t_steps");
		Add(StatID.LevelTime, "t_time");
		Add(StatID.Stars, "t_stars");
		Add(StatID.MatchFreeze, "t_matchFreeze");
		Add(StatID.MatchUnder, "t_matchUnder");
		Add(StatID.MatchBox, "t_box");
		Add(StatID.MatchBrick, "t_matchBrick");
		Add(StatID.MatchBag, "t_bag");
		Add(StatID.MatchSpecial, "t_special");
		Add(StatID.DownElem, "t_downElem");
		_statistic.AddStat(StatID.OpenBox.ToString(), new Stat("t_openBox", Stat.Summ, false));
		_statistic.AddStat("score", new Stat("t_score", Stat.Summ));
		for (int i = 0; i < ElemTypes; i++)
			_statistic.AddStat(MatchElemID(i), new Stat("t_matchElem" + i, Stat.Summ));
		_statistic.AddStat("matchElems", new Stat("t_matchElems", Stat.Summ));

		_statistic.Load();
	}

	void Add(StatID id, string statName)
	{
		_statistic.AddStat(id.ToString(), new Stat(statName, Stat.Summ));
	}

	static string MatchElemID(int type)
	{
		return "matchElem" + type;
	}

	public static void SendScore(int score)
	{
		inst._statistic.SendVar("score", score);
	}

	public static void SendVar(StatID id, float val = 1)
	{
		inst._statistic.SendVar(id.ToString(), val);
		if (id == StatID.OpenBox)
			inst._statistic.Save();
	}

	/// <summary>count pieces of colour type were matched: t_matchElem{type} and t_matchElems.</summary>
	public static void SendMatchElem(int type, int count)
	{
		inst._statistic.SendVar(MatchElemID(type), count);
		inst._statistic.SendVar("matchElems", count);
	}

	public float GetStatValue(string statName)
	{
		return _statistic.GetStatValue(statName);
	}

	public void RegisterCallback(string statName, Action<float> callback)
	{
		_statistic.RegisterCallback(statName, callback);
	}

	public void UnregisterCallback(string statName, Action<float> callback)
	{
		_statistic.UnregisterCallback(statName, callback);
	}

	/// <summary>Level start: the level stats go back to 0 (listeners hear it).</summary>
	public void Reset()
	{
		_statistic.Reset();
	}
}
