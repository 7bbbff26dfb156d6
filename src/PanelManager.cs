/*
 * Keeps a static registry of every live panel, a single focused panel and a stack of panels
 * waiting to be shown. Panels join the registry in Awake through Add and leave it through
 * SafeRelease when destroyed. ShowNext, ShowSwap and ShowQueue either show a panel at once or push
 * it while a panel holds focus. When a modal panel finishes hiding, it calls ShowNextQueue, which
 * pops the newest entry and shows it.
 */
using System.Collections.Generic;

using UnityEngine;

public class PanelManager
{
	private static UIBasePanel _focus = null;
	public static UIBasePanel focus { get { return _focus; } set { _focus = value; } }

	public static bool canHideBack
	{
		get
		{
			// False while the focused panel or the top queued panel still needs the back panel, so
			// hiding one panel does not take the back panel away from the next.
			if (_focus && _focus.needBack)
				return false;
			return !haveQueue || !GetQueuePanel().needBack;
		}
	}

	private static List<UIBasePanel> _queue = new List<UIBasePanel>();

	public static bool haveQueue { get { return _queue.Count > 0; } }

	public static bool haveFocus { get { return _focus != null; } }

	public static bool ContainsInQueue(UIBasePanel panel) { return _queue.IndexOf(panel) >= 0; }

	public static void SafeRelease(UIBasePanel panel)
	{
		if (focus == panel)
			focus = null;
		RemoveQueue(panel);
		Remove(panel);
	}

	public static void ResetFocus()
	{
		_focus = null;
	}

	public static void ClearQueue()
	{
		_queue.Clear();
	}

	/// <summary>
	/// Returns the last entry, so the queue behaves as a stack; null when empty.
	/// </summary>
	public static UIBasePanel GetQueuePanel()
	{
		if (haveQueue)
		{
			int index = _queue.Count - 1;
			return _queue[index];
		}
		return null;
	}

	public static void RemoveQueue(UIBasePanel panel)
	{
		_queue.Remove(panel);
	}

	public static void AddQueue(UIBasePanel panel)
	{
		// Removing first keeps each panel in the queue at most once and moves a re-added panel to
		// the top.
		RemoveQueue(panel);
		_queue.Add(panel);
	}

	public static bool ShowNextQueue()
	{
		UIBasePanel qpanel = GetQueuePanel();
		if (qpanel)
		{
			RemoveQueue(qpanel);
			qpanel.Show();
			return true;
		}
		return false;
	}

	public static void ShowNext(UIBasePanel panel)
	{
		if (focus == panel)
			return;
		// Only queues behind the focused panel without hiding it, so the panel appears only after
		// the focused one completes its own hide.
		if (focus != null)
			AddQueue(panel);
		else
			panel.Show();
	}

	public static void ShowSwap(UIBasePanel panel, bool together = false)
	{
		if (focus == panel)
			return;
		if (haveFocus)
		{
			if (together)
			{
				// Kept because Show on a modal panel replaces focus before the old panel is
				// hidden.
				UIBasePanel oldFocus = focus;
				panel.Show();
				oldFocus.Hide();
			}
			else
			{
				AddQueue(panel);
				focus.Hide();
			}
		}
		else
			panel.Show();
	}

	public static void ShowQueue(UIBasePanel panel)
	{
		if (!haveFocus)
		{
			panel.Show();
			return;
		}
		if (focus == panel)
			return;
		// Focus is pushed below the new panel. Example: with A focused, ShowQueue(B) gives [A, B]
		// and hides A; A's hide completion pops and shows B, and B's later hide shows A again.
		AddQueue(focus);
		AddQueue(panel);
		focus.Hide();
	}

	public static void Remove(UIBasePanel panel)
	{
		_panels.Remove(panel);
	}

	public static void Add(UIBasePanel panel)
	{
		_panels.Add(panel);
	}

	public static UIBasePanel GetPanel(string namePanel)
	{
		foreach (UIBasePanel panel in _panels)
		{
			if (panel.name == namePanel)
				return panel;
		}
		return null;
	}

	/// <summary>
	/// A HashSet ignores duplicate Add calls; GetPanel scans it linearly and returns the first
	/// match by name.
	/// </summary>
	private static HashSet<UIBasePanel> _panels = new HashSet<UIBasePanel>();
}
