using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Label that shows a value of Exp.PlayerData (dataName), refreshed whenever the value is set.
/// </summary>
public class UIPlayerDataText : MonoBehaviour
{
	public string dataName;

	Text label;

	public string text
	{
		get { return Label().text; }
		set { Label().text = value; }
	}

	Text Label()
	{
		if (label == null)
			label = GetComponent<Text>();
		return label;
	}

	protected virtual void OnEnable()
	{
		Exp.PlayerData.Register(dataName, RefreshLabel);
		RefreshLabel(Exp.PlayerData.GetFloat(dataName, 0));
	}

	protected virtual void OnDisable()
	{
		Exp.PlayerData.Unregister(dataName, RefreshLabel);
	}

	protected virtual void RefreshLabel(float value)
	{
		text = ((int)value).ToString();
	}
}
