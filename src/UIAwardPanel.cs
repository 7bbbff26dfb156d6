/*
 * Runs a drawer of awards that the player slides open by dragging or toggles with a button. Start
 * records the closed position, derives the open one, and lights each award's second child when
 * AwardManager reports it earned. A pending new award starts ShowFX, which scales its badge up at
 * an FX point, opens the drawer, flies the badge into its slot and spawns an effect prefab there.
 * OnDrop snaps the panel open or closed, and isDrag stays set until the invoked _OnDrop runs, so
 * ToggleShowPanel ignores calls made before then.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

using Fx;

public class UIAwardPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject panel;

	[SerializeField]
	private GameObject btnAward;

	private bool isOpen = false;
	private bool isDrag = false;

	private Vector2 endPos;
	private Vector2 startPos;

	private RectTransform panelTransform;

	public float openBtnScale = 3f;

	public Transform container;

	[Header("FX")]
	public GameObject fxNewAwardPrefab;
	public Transform awardFxPoint;

	private float canvasScale = 1f;

	private void Start()
	{
		panelTransform = panel.GetComponent<RectTransform>();
		startPos = panelTransform.anchoredPosition;
		endPos = startPos;
		// The open position is the panel's own height below the start. Only y is clamped while
		// dragging, between endPos.y and startPos.y.
		endPos.y -= panelTransform.sizeDelta.y;

		Canvas canvas = GetComponentInParent<Canvas>();
		// Pointer delta is in screen pixels; dividing by this gives anchored units. Example:
		// scaleFactor 2 turns a 100 px drag into 50 units.
		canvasScale = canvas.scaleFactor;

		foreach (Transform award in container)
		{
			award.GetChild(1).gameObject.SetActive(AwardManager.HasAward(award.name));
		}

		if (AwardManager.newAward != AwardManager.Type.None)
		{
			StartCoroutine(ShowFX(AwardManager.newAward.ToString()));
			// Cleared so the animation plays only once per new award.
			AwardManager.newAward = AwardManager.Type.None;
		}
	}

	private IEnumerator ShowFX(string nameAward)
	{
		yield return new WaitForEndOfFrame();
		awardFxPoint.gameObject.SetActive(true);
		Transform award = null;
		foreach (Transform transformAward in container)
		{
			if (transformAward.name == nameAward)
			{
				award = transformAward;
				break;
			}
		}
		Transform target = award.GetChild(1);

		target.gameObject.SetActive(true);
		target.position = awardFxPoint.position;
		// SetParent with false keeps local values, so localPosition is zeroed afterwards to center
		// the badge on the FX point.
		target.SetParent(awardFxPoint, false);
		target.localPosition = Vector3.zero;
		GameObject go = target.gameObject;
		EffectProc fxp = FxManager.GetEffectProc(go);
		fxp.ClearEffects();
		fxp.AddEffect(new FxScale(go, 1.5f)
		{
			from = Vector3.zero,
			to = Vector3.one * 1.5f,
			transitionFunction = Transitions.easeOutBack
		});
		yield return new WaitForSeconds(1.5f);

		// The drawer opens over 0.1 s first, so award.position is read only after the slot has
		// moved to its open place.
		Open();
		yield return new WaitForSeconds(0.1f);

		float timeFx = 1f;
		// isNext lets the move run together with the following scale, both lasting timeFx.
		fxp.AddEffect(new FxMoveTo(go, timeFx)
		{
			to = award.position,
			isNext = true,
			transitionFunction = Transitions.easeInOut,
		});
		fxp.AddEffect(new FxScaleTo(go, timeFx)
		{
			to = Vector3.one,
			transitionFunction = Transitions.easeInOut
		});
		yield return new WaitForSeconds(timeFx);
		target.SetParent(award, false);
		target.localPosition = Vector3.zero;

		go = Instantiate(fxNewAwardPrefab);
		go.transform.SetParent(award, false);
		go.transform.localPosition = Vector3.zero;
		yield return 0;
	}

	public void OnDrag(BaseEventData ed)
	{
		isDrag = true;

		PointerEventData pointerData = ed as PointerEventData;

		Vector2 newPos = panelTransform.anchoredPosition;
		newPos.y += pointerData.delta.y / canvasScale;
		newPos.y = Mathf.Clamp(newPos.y, endPos.y, startPos.y);
		panelTransform.anchoredPosition = newPos;
	}

	public void OnDrop(BaseEventData ed)
	{
		Vector2 currentPos = panelTransform.anchoredPosition;
		if (!isOpen)
		{
			// Offsets are measured from the closed position. When closed, more than 75 units of
			// downward drag opens the drawer. When open, the panel stays open only while more than
			// 400 units below start. Example: an open panel dragged back up to -350 closes.
			if ((currentPos.y - startPos.y) < -75)
			{
				Open();
			}
			else
			{
				Close();
			}
		}
		else
		{
			if ((currentPos.y - startPos.y) < -400)
			{
				Open();
			}
			else
			{
				Close();
			}
		}

		Invoke("_OnDrop", 0);
	}

	private void _OnDrop()
	{
		isDrag = false;
	}

	private void Open()
	{
		isOpen = true;
		EffectProc fxProc = FxManager.GetEffectProc(panel);
		fxProc.ClearEffects();
		fxProc.AddEffect(new UIMoveToFx(panel, 0.1f)
		{
			to = endPos
		});
		fxProc.AddEffect(new FxScaleTo(btnAward, 0.1f)
		{
			to = Vector2.one * openBtnScale
		});
	}

	private void Close()
	{
		isOpen = false;
		EffectProc fxProc = FxManager.GetEffectProc(panel);
		fxProc.ClearEffects();
		fxProc.AddEffect(new UIMoveToFx(panel, 0.1f)
		{
			to = startPos
		});
		fxProc.AddEffect(new FxScaleTo(btnAward, 0.1f)
		{
			to = Vector2.one
		});
	}

	public void SafeClose()
	{
		if(isOpen)
		{
			// Clears isDrag as well, so a later toggle is not ignored.
			_OnDrop();
			Close();
		}
	}

	public void ToggleShowPanel()
	{
		if (isDrag)
			return;
		if (isOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}
}
