/*
 * Queues a confirm panel and stores its callback; OK hides the panel then runs the callback, while
 * cancel or back swaps in the pause panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UILoseLifePanel : UIBasePanel
{
    [HideInInspector]
    public Action callback;

	public void ShowConfirm(Action callback)
	{
        this.callback = callback;
        ShowQueue();
    }

	public void OnOkClick()
	{
		Hide();
		if( callback != null )
		{
			callback();
		}
	}

	public void OnCancelClick()
	{
        GameUI.current.PausePanel.ShowSwap();
    }

	protected override void OnKeyBack()
	{
		OnCancelClick();
	}
}
