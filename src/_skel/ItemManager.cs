// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class ItemManager : MonoBehaviour
{
	public static ItemManager inst;
	public static string ToStr(ItemManager.ItemType type) { return default(string); }
	public ItemManager.ItemType selectItemType;
	public bool isSelectItem { get; set; }
	public List<ItemManager.ItemType> startItems;
	public Action<ItemManager.ItemType> OnBonusUse;
	public void AddItem(ItemManager.ItemType type, int count) { }
	public int GetCount(ItemManager.ItemType type) { return default(int); }
	public ItemManager.ItemData GetItemData(ItemManager.ItemType type) { return default(ItemManager.ItemData); }
	public void IncSelectBonus() { }
	public bool IsLock(ItemManager.ItemType type) { return default(bool); }
	public void UseBonus(ItemManager.ItemType type, float delay) { }
	public void UseStartBonuses() { }
	public class ItemData
	{
		public ItemManager.ItemType type;
		public int buyCount;
		public int price;
		public string name;
		public string description;
		public Sprite icon;
	}
	public enum ItemType { None, Boer, Broom, Del, Firework, FireworkGame, Mix }
}
