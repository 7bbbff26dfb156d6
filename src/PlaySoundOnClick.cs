/*
 * Plays a sound when this object's Button is clicked or its Toggle turns on; an empty soundName
 * plays the default click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySoundOnClick : MonoBehaviour
{
	public string soundName;

	private void Awake()
	{
		Button button = GetComponent<Button>();
		if (button)
		{
			button.onClick.AddListener(OnClick);
			return;
		}
		Toggle toggle = GetComponent<Toggle>();
		if (toggle)
		{
			// Only a Button is wired when both exist, and turning the Toggle off stays silent.
			toggle.onValueChanged.AddListener(delegate(bool v)
			{
				if (v)
				{
					OnClick();
				}
			});
		}
	}

	private void OnClick()
	{
		if (string.IsNullOrEmpty(soundName))
		{
			Sounds.inst.ButtonClick();
		}
		else
		{
			Sounds.inst.Play(soundName);
		}
	}
}
