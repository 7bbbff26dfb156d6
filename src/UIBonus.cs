/*
 * Drives a toggle for a start-of-level bonus item, where selected means the toggle is off.
 * Selecting adds itemType to ItemManager's startItems and deselecting removes it. Refresh switches
 * between lock and active graphics and picks the tick, count or plus badge. OnEnable turns the
 * toggle on, which leaves the bonus unselected.
 */
using Fx;

using UnityEngine;
using UnityEngine.UI;

public class UIBonus : MonoBehaviour
{
	public ItemManager.ItemType itemType;

	public Toggle toggle;
	public GameObject count;
	public GameObject plus;
	public GameObject tick;
	[Space(10)]
	public GameObject ActiveGr;
	public GameObject LockGr;

	private void OnEnable()
	{
		toggle = GetComponent<Toggle>();
		if (toggle)
			toggle.isOn = true;
		Refresh();
	}

	private void Start()
	{
		Refresh();
	}

	public void OnSelect(bool select)
	{
		if (!ItemManager.inst)
			return;
		if (!select)
		{
			// With no items left, selecting opens the purchase panel and leaves the bonus
			// unselected (toggle on).
			if (itemCount == 0)
			{
				if (TutorialMan.inst)
					TutorialMan.inst.Notify(TutorialMan.Event.TryBuyStartBonus);
				UIBuyBonusPanel.inst.Show(itemType);
				if(toggle)
					toggle.isOn = true;
				return;
			}
			ItemManager.inst.startItems.Add(itemType);
		}
		else
			ItemManager.inst.startItems.Remove(itemType);
		Refresh();
	}

	/// <summary>
	/// Read from ItemManager on each access, so it is never stale.
	/// </summary>
	public int itemCount { get { return ItemManager.inst.GetCount(itemType); } }

	public void SelectBonus()
	{
		bool isLock = ItemManager.inst.IsLock(itemType);
		// Selects only an unlocked bonus that has items and is active.
		if (!isLock && toggle && itemCount > 0 && gameObject.activeSelf)
			toggle.isOn = false;
	}

	public void Refresh()
	{
		if (!ItemManager.inst)
			return;
		_RefreshGr(itemCount);
	}

	private void _RefreshGr(float numItems)
	{
		if (!ItemManager.inst)
			return;
		bool isLock = ItemManager.inst.IsLock(itemType);
		if (toggle)
			toggle.interactable = !isLock;
		ActiveGr.SetActive(!isLock);
		LockGr.SetActive(isLock);
		// Because selection is the toggle being off, isSelected is the toggle's isOn inverted.
		bool isSelected = toggle ? !toggle.isOn : false;
		if (tick)
			tick.SetActive(isSelected);
		if(count)
			count.SetActive(numItems > 0 && !isSelected);
		if (plus)
			plus.SetActive(numItems == 0 && !isSelected);
	}
}
