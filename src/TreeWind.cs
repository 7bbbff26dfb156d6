/*
 * Sways the object about its local Z axis by up to _range degrees, following a sine whose phase
 * advances at _speed and wobbles by a slow cosine scaled by _windfx.
 */
using UnityEngine;

public class TreeWind: MonoBehaviour {
	public float             _range   = 1.0f;
	public float             _speed   = 1.0f;
	public float             _windfx  = 0.2f;
	private float            _rand    = 1.0f;
	
	void Start () {
		// Integer Random.Range excludes 101, so the phase offset is one of 0.0, 0.1 … 10.0, which
		// keeps trees out of step.
		_rand  = Random.Range(0,101) / 10.0f;
	}
	
	// Update is called once per frame
	void Update () {
		float tangle;
		Quaternion qt;
		
		tangle  = _rand + (Time.time * _speed);
		qt= Quaternion.Euler(new Vector3(0,0, Mathf.Sin(tangle+Mathf.Cos(Time.time /2) *_windfx) * _range));
		
		transform.localRotation = qt;
	}
}
