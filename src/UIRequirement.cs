using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a goal item (UITaskItem) while a level runs: shows how much of its level goal is left, going down as the goal
/// is met, and the done mark once nothing is left. The item is matched to its goal by the goal's icon.
/// </summary>
public class UIRequirement : MonoBehaviour
{
	UITaskItem _item;
	Requirement _req;

	void Start()
	{
		_item = GetComponent<UITaskItem>();
		if (!Level.current)
			return;
		foreach (var req in Level.current.requirements)
		{
			if (GameController.assets.GetSprite(req.statName) == _item.icon.sprite)
			{
				_req = req;
				break;
			}
		}
		if (_req == null)
			return;
		name = _req.statName;
		_req.OnChange += Refresh;
		Refresh(_req);
	}

	void OnDestroy()
	{
		if (_req != null)
			_req.OnChange -= Refresh;
	}

	void Refresh(Requirement req)
	{
		bool met = req.leftVal <= 0;
		_item.num.text = ((int)req.leftVal).ToString();
		if (_item.done != null)
			_item.done.SetActive(met);
		if (_item.fail != null)
			_item.fail.SetActive(!met);
	}

	/// <summary>The ladybug goal's icon gets a small ladybug mark in its corner.</summary>
	public static void AddBugIcons(Image icon)
	{
		var bug = new GameObject("BugIcon", typeof(RectTransform), typeof(Image));
		bug.transform.SetParent(icon.transform, false);
		bug.transform.localScale = Vector3.one * 0.5f;
		bug.transform.localPosition = new Vector3(20f, -20f, 0f);
		bug.GetComponent<Image>().sprite = GameController.assets.GetSprite("t_bag");
	}
}
