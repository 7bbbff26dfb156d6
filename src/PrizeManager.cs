using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chest's prizes (set in the inspector of the persistent object): one is drawn at random among the names
/// a chest offers, and accepting it gives what it holds.
/// </summary>
public class PrizeManager : MonoBehaviour
{
	public static PrizeManager inst { get; private set; }

	public List<Prize> prizes = new List<Prize>();

	void Awake()
	{
		inst = this;
	}

	public Prize GetRandomPrizeByNames(List<string> names)
	{
		var list = prizes.FindAll(p => names.Contains(p.name));
		return list[Random.Range(0, list.Count)];
	}

	public void AcceptPrize(Prize prize)
	{
		Debug.Log("PrizeManager: " + prize.name);
		GiveReward(prize.type, prize.count);
		GameAnalytics.SendTakePrize(prize.name);
	}

	/// <summary>Gives count of a reward: coins, lives, hours of unlimited lives or boosters (a booster is unlocked too).</summary>
	public static void GiveReward(RewardType type, int count)
	{
		switch (type)
		{
			case RewardType.Coins:
				GameSave.inst.AddPrem(count);
				break;
			case RewardType.Life:
				GameSave.inst.AddLife(count);
				break;
			case RewardType.LifeUnlim:
				GameSave.inst.AddUnlimitLife(count * 60f);
				break;
			case RewardType.Mix:
			case RewardType.Firework:
			case RewardType.Del:
			case RewardType.Broom:
			case RewardType.Boer:
			case RewardType.FireworkGame:
				ItemManager.inst.AddItem((ItemManager.ItemType)System.Enum.Parse(typeof(ItemManager.ItemType), type.ToString()), count);
				break;
			default:
				Debug.LogWarning("PrizeManager: nothing gives " + type);
				break;
		}
	}
}
