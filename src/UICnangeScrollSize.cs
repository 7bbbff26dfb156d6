/*
 * Forces the attached Scrollbar's size to the inspector value every frame, in edit mode as well,
 * overriding any size set elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UICnangeScrollSize : MonoBehaviour
{
	Scrollbar _scrollbar;
	[Range(0, 1)]public float size = 0.1f;

	void Awake()
	{
		_scrollbar = GetComponent<Scrollbar>();
	}

	void LateUpdate ()
	{
		if(_scrollbar)
		{
			_scrollbar.size = size;
		}
	}
}
