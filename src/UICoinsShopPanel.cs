/*
 * Coin shop panel. A pack button starts an in-app purchase behind a wait overlay. The success or
 * failure handler hides the overlay and shows a message panel. Watching a rewarded video instead
 * grants one premium coin and logs it to analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinsShopPanel : UIBasePanel 
{
	public static UICoinsShopPanel current { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		current = this;
	}

	public void OnBuyClick(int jewelPack)
	{
		// Pack indices start at zero, so jewelPack 0 buys "coinset1".
		string itemID = "coinset" +  (jewelPack + 1);
		UIWaitPanel.inst.Show();
		// A false return means the purchase did not start, so the failure path runs at once.
		// Otherwise OnBuySeccess or OnBuyFail is expected to be called later.
		if (!InAppPurchase.inst.BuyItem(itemID))
		{
			OnBuyFail();
		}
	}

	public void OnBuySeccess()
	{
		UIWaitPanel.inst.Hide();
		UIBasePanel panel = PanelManager.GetPanel("MsgBuySeccessPanel");
		// Success swaps to its message panel, while failure queues one.
		if (panel)
			panel.ShowSwap();
	}

	public void OnBuyFail()
	{
		UIWaitPanel.inst.Hide();
		var panel = PanelManager.GetPanel("MsgBuyFailPanel");
		if (panel)
			panel.ShowQueue();
	}

	public void OnWatchVideoClick()
	{
		ADManager.inst.ShowRewardedVideo(OnWatchVideoComplete);
	}

	private void OnWatchVideoComplete()
	{
		if (Level.current != null)
		{
			GameAnalytics.SendBuyCoins(Level.current.index + 1, GameSave.inst.GetLevelTryCount(Level.current.index), (int)Level.current.stepsReq.val, 1, 0, true);
		}
		else GameAnalytics.SendBuyCoins(-1, 0, 0, 1, 0, true);

		GameAnalytics.d2dCurrencyAccrual(1 ,"coins", false);
		GameSave.inst.AddPrem(1);
        Hide();
	}
}
