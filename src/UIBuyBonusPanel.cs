/*
 * Shop popup for a single bonus item. Show fills it from ItemManager's item data and queues it.
 * The player then either pays premium currency for buyCount items or watches a rewarded video for
 * one item. Both paths send analytics, add the items and hide the panel. A failed payment queues
 * the no-coins message instead. While open, the panel also shows the player panel if it was
 * hidden, and hides it again on close.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIBuyBonusPanel : UIBasePanel 
{
	public static UIBuyBonusPanel inst { get; private set; }

	public Text textName;
	public Text textDesc;
	public Text textPrice;
	public Text textCount;
	public Image icon;

	private ItemManager.ItemData	curItem;

    private bool canPlayerHide = false;

	protected override void Awake()
	{
		base.Awake();
		inst = this;
	}

	public void Show(ItemManager.ItemType itemType)
	{
		curItem = ItemManager.inst.GetItemData(itemType);
		// An unknown item type leaves the panel closed and curItem null, so the buy and video
		// handlers do nothing.
		if (curItem != null)
		{
            ShowQueue();
			textName.GetComponent<Localize>().Term = curItem.name;
			textDesc.GetComponent<Localize>().Term = curItem.description;
			textPrice.text = curItem.price.ToString();
			textCount.text = "x" + curItem.buyCount;
			icon.sprite = curItem.icon;
		}
	}

	public void OnClickBuy()
	{
		if (curItem != null)
		{
            if (GameSave.inst.TrySpendPrem(curItem.price))
            {
                if (TutorialMan.inst != null)
                    TutorialMan.inst.Notify(TutorialMan.Event.BuyStartBonus);

                if (Level.current != null)
                {
                    GameAnalytics.SendBuyBonus(Level.current.index + 1, GameSave.inst.GetLevelTryCount(Level.current.index), (int)Level.current.stepsReq.val, curItem.type.ToString(), curItem.buyCount, curItem.price, false);
                }
                else GameAnalytics.SendBuyBonus(-1, 0, 0, curItem.type.ToString(), curItem.buyCount, curItem.price, false);

                ItemManager.inst.AddItem(curItem.type, curItem.buyCount);
                Hide ();
            }
            else {
                UIBasePanel panel = PanelManager.GetPanel("MsgNoCoins");
                panel.ShowQueue();
            }
		}
	}

	public void OnClickPlayVideo()
	{
		ADManager.inst.ShowRewardedVideo(OnAdVideoComplete);
	}

	private void OnAdVideoComplete()
	{
		if (curItem != null)
		{
			if (Level.current != null)
			{
				GameAnalytics.SendBuyBonus(Level.current.index + 1, GameSave.inst.GetLevelTryCount(Level.current.index), (int)Level.current.stepsReq.val, curItem.type.ToString(), 1, 0, true);
            }
			else GameAnalytics.SendBuyBonus(-1, 0, 0, curItem.type.ToString(), 1, 0, true);
			
			// The video reward is always one item at price 0, whatever buyCount says.
			ItemManager.inst.AddItem(curItem.type, 1);
			Hide ();
		}
	}

    protected override void OnShow()
    {
        base.OnShow();
        if (UIPlayerPanel.current)
        {
            // Records whether this panel made the player panel visible, so OnHide hides it only in
            // that case.
            canPlayerHide = !UIPlayerPanel.current.visible;
            if (canPlayerHide) UIPlayerPanel.current.Show();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (UIPlayerPanel.current && canPlayerHide)
        {
            UIPlayerPanel.current.Hide();
        }
    }
}
