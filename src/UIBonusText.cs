/*
 * Count label for one bonus item, bound to the PlayerData entry named after the item type.
 */
using UnityEngine;

public class UIBonusText : UIPlayerDataText 
{
	public ItemManager.ItemType	itemType;
	public bool canPlus = true;

	protected override void OnEnable()
	{
		// Set before the base call so the base class binds to this item's name.
		dataName = ItemManager.ToStr(itemType);

		base.OnEnable();
	}
	
	protected override void RefreshLabel(float value)
	{
		// Zero or less shows "+" when canPlus is set. Otherwise negative values are shown as 0.
		if (value <= 0 && canPlus)
			text = "+";
		else if (value >= 0)
			base.RefreshLabel(value);
		else
			base.RefreshLabel(0);
	}
}
