/*
 * Info tile for one bonus item. It shows active or locked art from ItemManager.IsLock and a count
 * or plus badge from the owned amount, and re-checks both whenever PlayerData reports a change
 * under the item's name. Clicking the tile opens the buy panel only while it is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIBonusInfo : MonoBehaviour 
{
	public ItemManager.ItemType	itemType;

	public GameObject count;
	public GameObject plus;
	[Space(10)]
	public GameObject ActiveGr;
	public GameObject LockGr;
	
	void Start() 
	{
		Exp.PlayerData.Register(ItemManager.ToStr(itemType), Refresh);
		Refresh(ItemManager.inst.GetCount(itemType));
	}
	
	void OnDestroy()
	{
		Exp.PlayerData.Unregister(ItemManager.ToStr(itemType), Refresh);
	}
	
	private void Refresh(float itemCount)
	{
		// The lock state is re-read on every count change, so unlocking the item updates the tile
		// without reloading it.
		bool isLock = ItemManager.inst.IsLock(itemType);
		ActiveGr.SetActive(!isLock);
		LockGr.SetActive(isLock);
		
		if (count)
			count.SetActive(itemCount > 0);
		
		if (plus)
			plus.SetActive(itemCount == 0);
	}
	
	public void OnClick()
	{
		if (ActiveGr.activeSelf)
			UIBuyBonusPanel.inst.Show(itemType);
	}
}
