using UnityEngine;

/// <summary>
/// Tutorial driver: game code notifies it of events. The tutorial's steps are not in the project, so no step is
/// ever shown: haveShowingStep stays false and the events are only logged.
/// </summary>
public class TutorialMan : MonoBehaviour
{
	public enum Event
	{
		StartLevel,
		EnterMap,
		ShowTasks,
		BuyStartBonus,
		TryBuyStartBonus,
		SelectBoost,
		MatchCombo,
		MatchCombo2,
		HaveComboSuper
	}

	public static TutorialMan inst { get; private set; }

	public bool haveShowingStep { get { return false; } }

	void Awake()
	{
		inst = this;
	}

	public void Notify(Event e)
	{
		Debug.Log("TutorialMan.Notify " + e);
	}

	public void HideCurStep()
	{
	}
}
