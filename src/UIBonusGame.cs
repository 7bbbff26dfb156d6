/*
 * Drives one bonus button in a level. It ticks itself when ItemManager has its item type selected,
 * greys out when the item is locked, and shows either a count badge or a plus badge depending on
 * how many the player owns. Turning it on selects the item if some are owned, and opens the buy
 * panel if none are. Turning it off clears the selection. It also listens to ItemManager's
 * OnBonusUse event, which unticks it once the bonus is spent, and to a PlayerData registration
 * keyed by the item's string name, which refreshes the badges. Use asks ItemManager to spend the
 * bonus straight away instead of selecting it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class UIBonusGame : MonoBehaviour 
{
	public ItemManager.ItemType	itemType;

	Toggle toggle;
	public GameObject count;
	public GameObject plus;
	public GameObject ActiveGr;
	public GameObject LockGr;
	Animation animSelect;
	
	void OnEnable()
	{
		// Re-syncs the tick with the current selection each time the button is enabled. It is
		// skipped when there is no Toggle component or no ItemManager instance yet.
		if (toggle && ItemManager.inst)
		{
			toggle.isOn = ItemManager.inst.selectItemType == itemType;
		}
	}
	
	void Awake()
	{
		toggle = GetComponent<Toggle>();
		animSelect = GetComponent<Animation>();
	}
	
	void Start()
	{
		bool isLock = ItemManager.inst.IsLock(itemType);
		ActiveGr.SetActive(!isLock);
		LockGr.SetActive(isLock);
		if (toggle)
			toggle.interactable = !isLock;
		else
		{
			Button btn = GetComponent<Button>();
			if (btn)
				btn.interactable = !isLock;
		}
		// Locked items never subscribe to bonus use or count changes, so their badges keep the
		// state the prefab was built with.
		if (isLock)
			return;
		
		ItemManager.inst.OnBonusUse += OnUseBonus;
		Refresh(ItemManager.inst.GetCount(itemType));
		Exp.PlayerData.Register(ItemManager.ToStr(itemType), Refresh);
	}
	
	void OnDestroy()
	{
		ItemManager.inst.OnBonusUse -= OnUseBonus;
		Exp.PlayerData.Unregister(ItemManager.ToStr(itemType), Refresh);
	}

	void OnUseBonus(ItemManager.ItemType itemType)
	{
		if (this.itemType == itemType && toggle != null)
		{
			toggle.isOn = false;
		}
	}

    public void Unselect()
    {
        if (toggle)
        {
            toggle.isOn = false;
        }
    }

    public bool Select()
    {
        if (toggle)
        {
            toggle.isOn = true;
        }
        return ItemManager.inst.selectItemType == itemType;
    }

	public void OnSelect(bool select)
	{
		if (animSelect)
			animSelect.Play(select ? "select_bonus_game" : "normal_bonus_game");
        // Once the level has ended no bonus can be selected, so the toggle is forced back off.
        if (Level.current.isEndGame)
        {
            if (toggle != null)
                toggle.isOn = false;
            return;
        }
        else if (select)
		{
			// With none owned, the buy panel opens and the tick is undone, so the selection never
			// stays on an item the player lacks.
			if (ItemManager.inst.GetCount(itemType) == 0)
			{
				UIBuyBonusPanel.inst.Show(itemType);
				if (toggle != null)
					toggle.isOn = false;
				return;
			}
			else
			{
				ItemManager.inst.selectItemType = itemType;
				if (TutorialMan.inst)
					TutorialMan.inst.Notify(TutorialMan.Event.SelectBoost);
			}
		}
		else
		{
			ItemManager.inst.selectItemType = ItemManager.ItemType.None;
		}
        // Here select is true only when an item was actually selected, because every other
        // selecting path has already returned.
        if (select)
        {
            UITutorialField.inst.ShowNoBlock();
        } else
        {
            UITutorialField.inst.Hide();
            if (TutorialMan.inst != null)
            {
                TutorialMan.inst.HideCurStep();
            }
        }
    }

    public void Use()
    {
		if (LockGr.activeSelf)
			return;
        if (Level.current.isEndGame)
        {
            if (toggle != null)
                toggle.isOn = false;
        }
        else
		{
			if (ItemManager.inst.GetCount(itemType) == 0)
			{
				UIBuyBonusPanel.inst.Show(itemType);
			}
			else
			{
				ItemManager.inst.UseBonus(itemType, 0f);
			}
		}
    }
	
	/// <summary>
	/// A positive count shows the count object and exactly zero shows the plus. A negative value
	/// shows neither.
	/// </summary>
	void Refresh(float itemCount)
	{
		count.SetActive(itemCount > 0);
		plus.SetActive(itemCount == 0);
	}
}
