/*
 * Life shop. Prices come from the price labels' text. Buying one life or a refill spends premium
 * currency or, if there is not enough, queues the "MsgNoCoins" panel. A rewarded video grants one
 * free life, and its button is enabled each frame only while a video is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILifesShopPanel : UIBasePanel {

	public Text oneLifePrice;
	public Text refillLifePrice;
	public Button watchVideoBtn;

	public static UILifesShopPanel current{ get; private set; }
	protected override void Awake(){
		base.Awake();
		current = this;
	}

	void LateUpdate(){
		watchVideoBtn.interactable = ADManager.inst.HasRewardedVideo();
	}

	public void OnBuyClick () {
		if(!GameSave.inst.isFullLife){
			Hide();
		}

		// int.Parse throws if the label holds anything but an integer. Purchases are reported with
		// the 1-based level.
		int price = int.Parse(oneLifePrice.text);
		if(GameSave.inst.TrySpendPrem(price)){
			Hide();
			GameSave.inst.AddLife(1);
			GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, 1, price, false);
		}else{
			PanelManager.GetPanel("MsgNoCoins").ShowQueue();
		}
	}

	public void OnRefillClick () {
		if(!GameSave.inst.isFullLife){
			int price = int.Parse(refillLifePrice.text);
			if(GameSave.inst.TrySpendPrem(price )){
				Hide();
				// The refill fills up to the maximum. With MaxLife 5 and 2 lives, 3 lives are
				// added for the one refill price.
				int refill = GameSave.MaxLife - GameSave.inst.numLife;
				GameSave.inst.AddLife(refill);
				GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, refill, price, false);
			}else{
				PanelManager.GetPanel("MsgNoCoins").ShowQueue();
			}
		}
	}

	public void OnWatchVideoClick () {
		if(!GameSave.inst.isFullLife){
			Hide();
		}
		ADManager.inst.ShowRewardedVideo( OnWatchVideoComplete );

	}

	/// <summary>
	/// Called by ADManager when the video completes. It is reported with price 0 and the video flag
	/// set.
	/// </summary>
	void OnWatchVideoComplete(){
		GameSave.inst.AddLife(1);
		Hide();
		GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, 1, 0, true);
	}
}
