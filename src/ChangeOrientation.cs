/*
 * Relays each orientation change from ScreenOrientationsController, plus the current orientation
 * at Start, as an OnChangeOrientation message to the components on this GameObject. No component
 * is required to handle it.
 */
using UnityEngine;

public class ChangeOrientation : MonoBehaviour {
	void Start() {
		OnChangeOrientationEvent (ScreenOrientationsController.curScreenOrientation);
	}

	void OnDisable() {
		ScreenOrientationsController.OnChangeOrientation -= OnChangeOrientationEvent;
	}

	void OnEnable() {
		ScreenOrientationsController.OnChangeOrientation += OnChangeOrientationEvent;
	}
	
	void OnChangeOrientationEvent(ScreenOrient orientation) {
		SendMessage ("OnChangeOrientation", orientation, SendMessageOptions.DontRequireReceiver);
	}
}
