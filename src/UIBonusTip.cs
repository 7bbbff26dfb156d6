/*
 * Toggle for choosing a bonus at level start. The toggle starts on. Turning it off adds the item
 * to ItemManager.startItems, and turning it back on removes it. A tick shows while the item is
 * chosen (toggle off), and the count shows otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBonusTip : MonoBehaviour
{
	public ItemManager.ItemType	itemType;
	
	public Toggle	toggle;
	public GameObject	count;
	public GameObject tick;
	
	void Awake()
	{
		toggle = GetComponent<Toggle>();
		toggle.isOn = true;
		toggle.onValueChanged.AddListener(OnSelect);
	}
	
	void Start()
	{
		Refresh();
	}
	
	public void OnSelect(bool select)
	{
		// Inverted meaning: isOn false is the chosen state.
		if (!select)
			ItemManager.inst.startItems.Add(itemType);
		else
			ItemManager.inst.startItems.Remove(itemType);
		Refresh();
	}

	public int ItemCount {
		get {
			return ItemManager.inst.GetCount (itemType);
		}
	}

	public void SelectBonus()
	{
		toggle.isOn = false;
	}

	public void Refresh()
	{
		if (!ItemManager.inst)
			return;
			
		// Without a toggle, active is false, so the count shows and the tick hides.
		bool active = (toggle ? !toggle.isOn : false);
		if (tick)
			tick.SetActive(active);
		if (count)
			count.SetActive(!active);
	}
}
