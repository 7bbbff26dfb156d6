/*
 * Panel shown when lives run out. On show it brings up the player panel if it was hidden, and
 * remembers that so the same panel is hidden again on close. Back and "wait" just hide, and "buy"
 * swaps to the life shop.
 */
using UnityEngine;

public class UILifesOutPanel : UIBasePanel {

	private bool canPlayerHide;

	public static UILifesOutPanel current{ get; private set; }
	protected override void Awake(){
		base.Awake();
		current = this;
	}

	protected override void OnKeyBack () {
		OnWaitClick();
	}

	public void OnWaitClick(){
		Hide();	
	}

	public void OnBuyClick(){
		UILifesShopPanel.current.ShowSwap();
	}

	protected override void OnShow(){
		base.OnShow();

		if(UIPlayerPanel.current){
			// Set only when this panel had to show the player panel, so a player panel that was
			// already visible stays open on hide.
			canPlayerHide = !UIPlayerPanel.current.visible;
			if(canPlayerHide){
				UIPlayerPanel.current.Show();
			} 
		}
	}

	protected override void OnHide(){
		base.OnHide();
		if(UIPlayerPanel.current && canPlayerHide){
			UIPlayerPanel.current.Hide();
		}
	}
}
