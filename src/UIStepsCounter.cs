using UnityEngine;
using UnityEngine.UI;

/// <summary>The moves left in the level; the end of a won level drops its bonuses from here.</summary>
public class UIStepsCounter : MonoBehaviour
{
	public static UIStepsCounter inst { get; private set; }

	Text _label;

	void Awake()
	{
		inst = this;
		_label = GetComponent<Text>();
	}

	// After Level.Start, which makes the steps requirement.
	void Start()
	{
		Level.current.stepsReq.OnChange += Refresh;
		Refresh(Level.current.stepsReq);
	}

	void OnDestroy()
	{
		if (Level.current)
			Level.current.stepsReq.OnChange -= Refresh;
	}

	void Refresh(Requirement steps)
	{
		_label.text = ((int)steps.leftVal).ToString();
	}
}
