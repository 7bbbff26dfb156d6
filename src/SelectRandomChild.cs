using System;
using UnityEngine;

public class SelectRandomChild : MonoBehaviour
{
	private void OnEnable()
	{
		// Range with ints excludes the upper bound, so with three children num is 0 to 2; with
		// none the loop does nothing.
		int num = UnityEngine.Random.Range(0, base.transform.childCount);
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(i == num);
		}
	}
}
