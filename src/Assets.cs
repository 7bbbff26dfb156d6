/*
 * Builds a name-to-object lookup in Awake from the inspector list, using an object's own name when
 * its entry name is empty. The typed getters cast with as, so a wrong type gives null just as a
 * missing name does.
 */
using UnityEngine;
using System.Collections.Generic;

public class Assets : MonoBehaviour {

	[System.Serializable]
	public class Asset {
		public string name;
		public Object data;
	}


	[SerializeField] Asset[] assets;

	Dictionary<string, Object> dicAssets;


	void Awake() {
		dicAssets = new Dictionary<string, Object> ();
		foreach (var asset in assets) {
			if (asset.name == string.Empty)
				asset.name = asset.data.name;

			// A repeated name makes Dictionary.Add throw, which stops Awake.
			dicAssets.Add ( asset.name, asset.data );
		}
	}

	/// <summary>
	/// Both names must exist. Afterwards each name returns the object the other one had.
	/// </summary>
	public void SwapData( string src, string dst ) {
		var a = dicAssets [src];
		dicAssets [src] = dicAssets [dst];
		dicAssets [dst] = a;
	}

	Object GetData(string name) {
		Object data = null;
		if (dicAssets.TryGetValue (name, out data))
			return data;

		Debug.LogError ("Assets.GetData( " + name + " ) - not find!");
		return null;
	}

	public GameObject GetPrefab(string name)
	{
		return GetData (name) as GameObject;
	}

	public AudioClip GetAudioClip(string name)
	{
		return GetData (name) as AudioClip;
	}

	public Sprite GetSprite(string name)
	{
		return GetData (name) as Sprite;
	}

	public Texture2D GetTexture2D(string name)
	{
		return GetData (name) as Texture2D;
	}
}
