using System;
using UnityEngine;

public class SelectRandomChild : MonoBehaviour
{
	private void OnEnable()
	{
		// Range with ints excludes the upper bound, so with three children selected is 0 to 2; with
		// none the loop does nothing.
		int selected = UnityEngine.Random.Range(0, transform.childCount);
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(i == selected);
		}
	}
}
