/*
 * Shows the unlimited-life object or the life object. It polls the save each frame and switches
 * only when the unlimited state changes.
 */
using UnityEngine;

public class UILifeBinding : MonoBehaviour {

public GameObject unlim;
public GameObject life;
bool last;
	void Start () {
		last = GameSave.inst.IsUnlimitLife();
		unlim.SetActive(last);
		life.SetActive(!last);
	}
	
	void LateUpdate () {
		bool u = GameSave.inst.IsUnlimitLife();
		if(last != u){
			last = u;
			Refresh();
		}
	}

	void Refresh(){
		unlim.SetActive(last);
		life.SetActive(!last);
	}
}
