/*
 * When the splash animation completes, waits for the end of the frame, hides the splash and swaps
 * in the summary win panel.
 */
using UnityEngine;
using System.Collections;

public class UIFinishSplash : MonoBehaviour {

	void OnAnimComplete(){
		StartCoroutine( ShowWin() );
	}

	IEnumerator ShowWin(){
		yield return new WaitForEndOfFrame();
		gameObject.SetActive( false );
		GameUI.current.SummaryPanel.winPanel.ShowSwap();
	}
}
