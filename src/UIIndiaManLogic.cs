/*
 * Exposes a hand anchor point through the static current, set to the most recently awakened
 * instance.
 */
using UnityEngine;

public class UIIndiaManLogic : MonoBehaviour {

	public Transform handPoint;

	public static UIIndiaManLogic current{ get; private set; }
	void Awake(){
		current = this;
	}
}
