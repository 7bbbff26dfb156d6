/*
 * General yes/no dialog. ShowConfirm stores two callbacks and queues the panel. Each button runs
 * its callback, or just hides the panel when that callback is null. A supplied callback is not
 * followed by Hide here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmPanel : UIBasePanel
{
	public System.Action	OkCallback;
	public System.Action	CancelCallback;
	public Text textTile;
	public Text	textBody;
	
	public void ShowConfirm(System.Action okCallback, System.Action cancelCallback)
	{
		OkCallback = okCallback;
		CancelCallback = cancelCallback;
		
		ShowQueue();
	}
	
	public void OnOkClick()
	{
		if (OkCallback != null)
			OkCallback();
		else
			Hide();
	}
	
	public void OnCancelClick()
	{
		if (CancelCallback != null)
			CancelCallback();
		else
			Hide();
	}

	/// <summary>
	/// Fills placeholders in the localized body text. The Localize component is disabled so it
	/// cannot overwrite the result, then the translation of its term is formatted with args. For
	/// example, a term reading "Delete {0}?" with "Player1" becomes "Delete Player1?". Nothing
	/// changes without a Localize component.
	/// </summary>
	public void SetBody(params object[] args)
	{
		if(textBody)
		{
			I2.Loc.Localize loc = textBody.GetComponent<I2.Loc.Localize>();
			if(loc)
			{
				loc.enabled = false;
				string curText = I2.Loc.ScriptLocalization.Get(loc.Term);
				string resultText = string.Format(curText, args);
				textBody.text = resultText;
			}
		}
	}
}
