/*
 * Keeps endFx hidden until the current level raises OnCompleteAllReq, then shows it. It
 * unsubscribes when destroyed.
 */
using UnityEngine;

public class UILevelReqCompleteFx : MonoBehaviour {

	[SerializeField]
	private GameObject endFx;

	void Awake () {
		if(endFx){
			endFx.SetActive(false);
		}
	}
	
	void Start () {
		if(Level.current){
			Level.current.OnCompleteAllReq += OnComplete;
		}
	}

	void OnDestroy(){
		if(Level.current){
			Level.current.OnCompleteAllReq -= OnComplete;
		}
	}

	private void OnComplete(){
		if(endFx){
			endFx.SetActive(true);
		}
	}
}
