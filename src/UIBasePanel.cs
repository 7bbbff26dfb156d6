/*
 * Base for UI panels moving through Closed, Showing, Visible, Hiddent and back to Closed. Show
 * activates the object, which gives a modal panel PanelManager focus, runs OnShow, then sets the
 * Animator's "showing" flag or, with no animator and no running effect, completes at once; Hide
 * mirrors this. OnShowComplete pops showElements in one after another, and OnHideComplete disables
 * the object through a delayed call and, for modal panels, shows the next queued panel. Modal
 * panels with _canHideOnBack listen for the back key only between OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using Fx;

public class UIBasePanel : MonoBehaviour
{
	public enum State
	{
		Closed,
		Showing,
		Visible,
		Hiddent,
	}

	protected State _state = State.Closed;
	public State state
	{
		get { return _state; }
		protected set { _state = value; }
	}

	protected Animator _animator;

	public bool needBack = false;

	public bool visible
	{
		get
		{
			return gameObject ? gameObject.activeSelf : false;
		}
		set
		{
			if (gameObject)
				gameObject.SetActive(value);
			if (isModal && value) {
				PanelManager.focus = this;
			}
		}
	}

	public bool animatorIsShowing
	{
		get
		{
			return _animator ? _animator.GetBool("showing") : false;
		}
		set
		{
			if (_animator)
				_animator.SetBool("showing", value);
		}
	}

	[Header("Btn FX")]
	public float delayShowTime = 0.0f;
	public GameObject[] showElements;
	public float showElementsTime = 0.4f;
	public bool isDoubleBubble = false;

	[Space(10)]
	[SerializeField]
	private bool _canHideOnBack = false;

	[Header("Events")]
	[SerializeField]
	private UnityEvent OnShowEvent;
	[SerializeField]
	private UnityEvent OnHideEvent;

	public bool isModal = true;

	/// <summary>
	/// On regaining application focus this repairs mismatches: a Closed panel still active finishes
	/// its hide, and a Showing or Visible panel that is inactive is shown again.
	/// </summary>
	private void OnApplicationFocusHandler(bool focus)
	{
		if (!focus || !isModal)
			return;
		switch (state)
		{
			case State.Closed:
				if (visible)
					OnHideComplete();
				break;
			case State.Showing:
			case State.Visible:
				if (!visible)
					Show();
				break;
		}
	}

	protected virtual void OnKeyBack()
	{
		Hide();
	}

	private void KeyBackDown()
	{
		// Back is ignored during tutorial steps and, with an animator, once the showing flag is
		// off, so a panel already hiding is not hidden twice.
		if (visible && !TutorialMan.inst.haveShowingStep)
		{
			if (_animator)
			{
				if (animatorIsShowing)
					OnKeyBack();
			}
			else
				OnKeyBack();
		}
	}

	protected virtual void OnEnable()
	{
		if (_canHideOnBack && isModal)
		{
			GameController.OnKeyBackEvent += KeyBackDown;
		}
	}

	protected virtual void OnDisable()
	{
		if (_canHideOnBack && isModal)
		{
			GameController.OnKeyBackEvent -= KeyBackDown;
		}
	}

	protected virtual void Awake()
	{
		PanelManager.Add(this);
		_animator = GetComponent<Animator>();
		if (isModal)
		{
			animatorIsShowing = false;
		}
	}

	protected virtual void OnDestroy()
	{
		PanelManager.SafeRelease(this);
	}

	public void ShowSwapTogether()
	{
		PanelManager.ShowSwap(this, true);
	}

	public void ShowSwap()
	{
		PanelManager.ShowSwap(this);
	}

	public void AddNext()
	{
		PanelManager.ShowNext(this);
	}

	public void ShowQueue()
	{
		PanelManager.ShowQueue(this);
	}

	public void ToggleShowHide()
	{
		if (visible)
			Hide();
		else
			Show();
	}

	public void Show()
	{
		Debug.LogFormat("{0}.Show()", gameObject.name);
		visible = true;
		if (UIBackPanel.current && needBack)
		{
			UIBackPanel.current.Show();
		}
		state = State.Showing;
		OnShow();
		if (_animator != null)
		{
			animatorIsShowing = true;
			// Forces the animator to evaluate the new flag at once instead of on its next frame.
			_animator.Update(0);
		}
		else
		{
			EffectProc fp = FxManager.GetEffectProc(gameObject);
			if (!fp.haveFx)
				OnShowComplete();
		}
	}

	public void Hide()
	{
		// Focus is cleared even when the early return below fires.
		if (PanelManager.focus == this)
			PanelManager.focus = null;
		// Makes Hide a no-op on an inactive panel or one whose animator is already hiding.
		if (!visible || (_animator && !animatorIsShowing))
			return;
		Debug.LogFormat("{0}.Hide()", gameObject.name);
		if (needBack && PanelManager.canHideBack && UIBackPanel.current != null)
		{
			UIBackPanel.current.Hide();
		}
		state = State.Hiddent;
		OnHide();
		if (_animator != null)
		{
			animatorIsShowing = false;
		}
		else
		{
			EffectProc fp = FxManager.GetEffectProc(gameObject);
			if (!fp.haveFx)
				OnHideComplete();
		}
	}

	protected virtual void OnShow()
	{
		if (isModal)
			Sounds.inst.PanelShow();
		// Elements are scaled to zero here so ShowStartElements can pop them in from nothing.
		ResetStartElems(showElements);
		OnShowEvent.Invoke();
	}

	protected virtual void OnHide()
	{
		if (isModal)
			Sounds.inst.PanelHide();
		OnHideEvent.Invoke();
	}

	protected virtual void OnShowComplete()
	{
		state = State.Visible;
		ShowStartElements(showElements, 0, "button_draw");
		Debug.LogFormat("{0}.OnShowComplete()", gameObject.name);
	}

	protected void ResetStartElems(GameObject[] elems)
	{
		foreach (GameObject elem in elems)
		{
			if (elem != null && elem.activeInHierarchy)
			{
				elem.transform.localScale = Vector3.zero;
				EffectProc fp = FxManager.GetEffectProc(elem);
				fp.ClearEffects();
				fp.AddEffect(new FxTurnAnimator(elem, 0, false));
				fp.UpdateEffects(0);
			}
		}
	}

	protected float ShowStartElements(GameObject[] elems, float startDelay, string sfx)
	{
		// Each active element starts 0.625 of showElementsTime after the previous one. Example:
		// 0.4 s gives scales of 0.4 s starting 0.25 s apart; three elements start at 0, 0.25 and
		// 0.5 (plus delayShowTime), and 0.75 is returned.
		float timeA = showElementsTime;
		float addTime = showElementsTime * 0.625f;
		float delay = startDelay;
		foreach (GameObject elem in elems)
		{
			if (elem != null && elem.activeInHierarchy)
			{
				EffectProc fp = FxManager.GetEffectProc(elem);
				fp.unscaled = true;
				// An effect with no target and only a duration serves as the wait before the sound
				// and scale.
				fp.AddEffect(new Effect(null, delay + delayShowTime));
				fp.AddEffect(new FxPlaySound(0, sfx));
				if (isDoubleBubble)
					fp.AddEffect(new FxScale(elem, timeA)
					{
						from = Vector3.zero,
						to = Vector3.one,
						curve = Params.inst.doubleBubbleCurve
					});
				else
					fp.AddEffect(new FxScale(elem, timeA)
					{
						from = Vector3.zero,
						to = Vector3.one,
						transitionFunction = Transitions.easeOutBack
					});
				fp.AddEffect(new FxTurnAnimator(elem, 0, true));
				delay += addTime;
			}
		}
		return delay;
	}

	protected virtual void OnHideComplete()
	{
		state = State.Closed;
		ProcessDelay.Cell(_DisableObject, 0);
		if (isModal)
		{
			// State is Closed before the queued panel is shown.
			PanelManager.ShowNextQueue();
		}
		Debug.LogFormat("{0}.OnHideComplete()", gameObject.name);
	}

	private void _DisableObject()
	{
		visible = false;
	}

	public void SetPivot(Vector3 globalPos)
	{
		RectTransform rectTransform = gameObject.transform as RectTransform;
		if (rectTransform == null)
			return;
		// Resetting first means the corners are measured at unit scale.
		ResetPivot();
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		Vector3 min = corners[0];
		Vector3 max = corners[0];
		for (int i = 1; i < corners.Length; i++)
		{
			min = Vector3.Min(min, corners[i]);
			max = Vector3.Max(max, corners[i]);
		}
		Vector3 rectSize = (max - min);
		// The pivot is globalPos as a fraction of the world bounding box. Example: a box spanning
		// x 0 to 200 with globalPos.x 50 gives pivot x 0.25.
		Vector3 localPos = globalPos - min;
		Vector3 pivot = localPos;
		pivot.x /= rectSize.x;
		pivot.y /= rectSize.y;
		rectTransform.pivot = new Vector2(pivot.x, pivot.y);
	}

	public void ResetPivot()
	{
		RectTransform rectTransform = gameObject.transform as RectTransform;
		if (rectTransform)
		{
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.localScale = new Vector3(1, 1, 1);
		}
	}

	/// <summary>
	/// Calls ShowSwap, not PanelManager.ShowNext; AddNext is the method that queues.
	/// </summary>
	public void ShowNext() { ShowSwap(); }
}
