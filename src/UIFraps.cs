/*
 * Counts frames over each second of unscaled time and draws the last count beside the target frame
 * rate, green at 30 or above and red below.
 */
using UnityEngine;

public class UIFraps : MonoBehaviour
{
	private float lastTime;

	private int fps;

	private int prevFps;

	public bool startOff = true;

	public static UIFraps inst
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (inst != null)
		{
			return;
		}
		inst = this;
		// Update and OnGUI don't run until something activates the object.
		if (startOff)
		{
			gameObject.SetActive(false);
		}
		// Until the first full second has passed, the target rate is shown as the measured value.
		prevFps = Application.targetFrameRate;
	}

	private void Start()
	{
		fps = 0;
		lastTime = Time.unscaledTime;
	}

	private void Update()
	{
		fps++;
		float unscaledTime = Time.unscaledTime;
		// For example, if 58 frames have been counted when a second has elapsed, 58 is shown; the
		// frame that crosses the mark is included.
		if (unscaledTime - lastTime >= 1f)
		{
			lastTime = unscaledTime;
			prevFps = fps;
			fps = 0;
		}
	}

	private void OnGUI()
	{
		GUI.color = prevFps >= 30 ? Color.green : Color.red;
		GUI.Box(new Rect(0f, 0f, 50f, 20f), $"{prevFps} / {Application.targetFrameRate}");
	}
}
