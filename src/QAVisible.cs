/*
 * Deactivates the object on Awake when visible is true, and otherwise activates it.
 */
using UnityEngine;

public class QAVisible : MonoBehaviour
{
	public bool visible;

	private void Awake()
	{
		gameObject.SetActive(!visible);
	}
}
