/*
 * Shows the warning object while GameTaskManager reports isNotify. It redraws on start and on
 * every RefreshTaskEvent, and unsubscribes on destroy.
 */
using UnityEngine;

public class UIGameTaskWarn : MonoBehaviour {

	public GameObject warn;

	void Start () {
		if(GameTaskManager.inst){
			GameTaskManager.inst.RefreshTaskEvent += Refresh;
		}
		Refresh();
	}

	void OnDestroy(){
		if(GameTaskManager.inst){
			GameTaskManager.inst.RefreshTaskEvent -= Refresh;
		}
	}

	void Refresh(){
		if(warn && GameTaskManager.inst){
			warn.SetActive( GameTaskManager.inst.isNotify );
		}
	}
}
