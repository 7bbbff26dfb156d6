using UnityEngine;

/// <summary>The end of a level: the win panel or the lose screen; closing either goes back to the map.</summary>
public class SummaryPanel : MonoBehaviour
{
	public UIBasePanel winPanel;
	public UIBasePanel losePanel;

	public void OnCloseClick()
	{
		// Hiding the win panel sends its reward off to the coins.
		winPanel.Hide();
		GameController.GotoMap();
	}
}
