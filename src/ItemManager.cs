using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boosters: counts kept in Exp.PlayerData under ToStr(type); the shop's data (ItemData); the start boosters
/// chosen before a level (startItems, spent by UseStartBonuses); the booster selected on the toolbar, spent
/// by IncSelectBonus when it is used on the board. A booster is locked until the player first gets one
/// (AddItem: a task reward or a purchase).
/// </summary>
public class ItemManager : MonoBehaviour
{
	public enum ItemType
	{
		None,
		Del,
		Broom,
		Boer,
		Firework,
		FireworkGame,
		Mix
	}

	[Serializable]
	public class ItemData
	{
		public ItemType type;
		public string name;			// localization term
		public string description;	// localization term
		public int price;			// coins
		public int buyCount;		// boosters one purchase gives
		public Sprite icon;
	}

	public static ItemManager inst { get; private set; }

	public List<ItemData> items = new List<ItemData>();

	[HideInInspector]
	public List<ItemType> startItems = new List<ItemType>();

	public Action<ItemType> OnBonusUse;

	ItemType _selectItemType = ItemType.None;
	public ItemType selectItemType
	{
		get { return _selectItemType; }
		set { _selectItemType = value; }
	}

	public bool isSelectItem { get { return _selectItemType != ItemType.None; } }

	void Awake()
	{
		inst = this;
	}

	public static string ToStr(ItemType type)
	{
		return "item_" + type;
	}

	static string LockKey(ItemType type)
	{
		return ToStr(type) + "_open";
	}

	public int GetCount(ItemType type)
	{
		return (int)Exp.PlayerData.GetFloat(ToStr(type), 0);
	}

	public void AddItem(ItemType type, int count)
	{
		if (type == ItemType.None)
			return;
		if (IsLock(type))
			Exp.PlayerData.SetFloat(LockKey(type), 1);
		Exp.PlayerData.SetFloat(ToStr(type), Mathf.Max(0, GetCount(type) + count));
		Debug.Log("ItemManager: " + type + " +" + count + " = " + GetCount(type));
	}

	public bool IsLock(ItemType type)
	{
		return Exp.PlayerData.GetFloat(LockKey(type), 0) == 0;
	}

	public ItemData GetItemData(ItemType type)
	{
		return items.Find(i => i.type == type);
	}

	/// <summary>The selected booster was used: one is spent, OnBonusUse is raised and the selection cleared.</summary>
	public void IncSelectBonus()
	{
		var type = _selectItemType;
		if (type == ItemType.None)
			return;
		Spend(type);
		_selectItemType = ItemType.None;
	}

	/// <summary>Spends an instant booster after delay seconds (Mix shuffles the board).</summary>
	public void UseBonus(ItemType type, float delay)
	{
		if (GetCount(type) <= 0)
			return;
		Spend(type);
		ProcessDelay.Cell(Apply, delay, type);
	}

	void Apply(ItemType type)
	{
		var logic = Level.current ? Level.current.m3Logic : null;
		if (!logic)
			return;
		if (type == ItemType.Mix)
			logic.MixField();
		GameSfx.UseItem(type);
	}

	/// <summary>Level start: each chosen start booster becomes a bonus on the board and is spent.</summary>
	public void UseStartBonuses()
	{
		var logic = Level.current ? Level.current.m3Logic : FindObjectOfType<Match3.Match3Logic>();
		foreach (var type in startItems)
		{
			if (GetCount(type) <= 0)
				continue;
			if (type == ItemType.Firework)
				logic.AddBonusInRandomJewel(Match3.BonusType.Super, true);
			else if (type == ItemType.Mix)
				logic.AddTwistInRandomJewel(true);
			else
				continue;
			Spend(type);
		}
		startItems.Clear();
	}

	void Spend(ItemType type)
	{
		Exp.PlayerData.SetFloat(ToStr(type), Mathf.Max(0, GetCount(type) - 1));
		Debug.Log("ItemManager: used " + type + ", left " + GetCount(type));
		if (OnBonusUse != null)
			OnBonusUse(type);
	}
}
