/*
 * Shows the one object in mods whose index equals the current mode, read from the running level or
 * else from the selected level's data. WarpTime uses Standart's object.
 */
using UnityEngine;

public class UIGameMode : MonoBehaviour {

	public GameObject[] mods;

	public void Start () {
		int m = -1;
		if(Level.current != null){
			m = (int)Level.current.levelMode;
		}else{
			m = (int)LevelManager.inst.selectLevelData.mode;
		}
		if(m == (int)Match3LevelMode.WarpTime)
			m = (int)Match3LevelMode.Standart;

		for(int i=0; i < mods.Length; ++i){
			GameObject g = mods[i];
			if(g){
				g.SetActive( i == m );
			}
		}
	}
}
