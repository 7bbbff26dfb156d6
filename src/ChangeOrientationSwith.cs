/*
 * Keeps Portrait active only for the two portrait orientations and Landscape only for the two
 * landscape ones, following ScreenOrientationsController's change event while enabled.
 */
using UnityEngine;

public class ChangeOrientationSwith : MonoBehaviour {
	public GameObject Portrait;
	public GameObject Landscape;

	void Start() {
		OnChangeOrientationEvent (ScreenOrientationsController.curScreenOrientation);
	}

	void OnDisable() {
		ScreenOrientationsController.OnChangeOrientation -= OnChangeOrientationEvent;
	}
	
	void OnEnable() {
		ScreenOrientationsController.OnChangeOrientation += OnChangeOrientationEvent;
		// Applying the current orientation here catches up on any change missed while the object
		// was disabled.
		OnChangeOrientationEvent(ScreenOrientationsController.curScreenOrientation);
	}
	
	void OnChangeOrientationEvent(ScreenOrient orientation) {
		Portrait.SetActive(orientation == ScreenOrient.Portrait || orientation == ScreenOrient.iPadPortrait);
		Landscape.SetActive(orientation == ScreenOrient.Landscape || orientation == ScreenOrient.iPadLandscape);
	}
}
