/*
 * Drags a bonus from its button onto the game field. A drag start arms _isDown, and when the
 * pointer leaves the button the bonus is selected and an icon for its item type is spawned under
 * the field and scaled in. LateUpdate moves the icon to the pointer, highlights the cell beneath
 * it, and on mouse release calls OnDropBonus to try the item there. On failure the bonus is
 * unselected and the icon shrinks back to the button and is destroyed; a successful FireworkGame
 * drop destroys the icon at once.
 */
using Fx;

using UnityEngine;
using UnityEngine.EventSystems;

public class UIBonusDragAndDrop : EventTrigger
{
	public UIBonusGame _bonus;

	public GameField gf;

	private Transform _draggingObj;

	private bool _isDown = false;

	private bool _needLerp = false;

	public static GameObject TakeObject = null;

	private void Start()
	{
		if (_bonus == null)
			_bonus = GetComponent<UIBonusGame>();
		if (gf == null)
			gf = FindObjectOfType<GameField>();
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		BeginDrag();
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		PointerExit();
	}

	public void BeginDrag()
	{
		// Ignored while the bonus's ActiveGr is hidden.
		if (!_bonus.ActiveGr.activeSelf)
			return;
		_isDown = true;
	}

	public void PointerExit()
	{
		if (_isDown)
		{
			_isDown = false;

			if (_bonus.Select())
			{
				_needLerp = true;

				_draggingObj = CreateDraggingObj();
				_draggingObj.SetParent(gf.transform, false);
				// Set after parenting with false, so the icon starts on the bonus button in world
				// space.
				_draggingObj.position = _bonus.transform.position;
				GameObject go = _draggingObj.gameObject;
				EffectProc fx = FxManager.GetEffectProc(go);
				fx.AddEffect(new FxPlayAnim(go, 0, "idle"));
				fx.AddEffect(new FxPartSysTurn(go, 0, false));
				fx.AddEffect(new FxScale(go, 0.2f)
				{
					from = Vector3.zero,
					to = Vector3.one,
					transitionFunction = Transitions.easeOut
				});
				fx.UpdateEffects(0f);
			}
		}
	}

	private Transform CreateDraggingObj()
	{
		switch (_bonus.itemType)
		{
		case ItemManager.ItemType.Del:
			return Spawner.Instantiate("Claw", null).transform;
		case ItemManager.ItemType.Broom:
			return Spawner.Instantiate("Broom", null).transform;
		case ItemManager.ItemType.Boer:
			return Spawner.Instantiate("Boer", null).transform;
		case ItemManager.ItemType.Firework:
		case ItemManager.ItemType.FireworkGame:
			return Spawner.Instantiate("FireworkIcon", null).transform;
		default:
			return null;
		}
	}

	private void LateUpdate()
	{
		if (_draggingObj)
		{
			// Offset half a unit upward so the icon sits above the pointer.
			Vector2 mousePos = gf.GetMousePosition() + Vector2.up * 0.5f;
			Vector2 pos = _draggingObj.localPosition;
			if (_needLerp)
			{
				// The lerp factor is 10 × deltaTime, so at 60 fps each frame covers about a sixth
				// of the gap; within 0.075 units it stops easing and follows the pointer exactly.
				pos = Vector2.Lerp(pos, mousePos, Time.deltaTime * 10);
				if (Vector2.Distance(pos, mousePos) < 0.075f)
					_needLerp = false;
			}
			else
				pos = mousePos;
			_draggingObj.localPosition = pos;
			gf.SelectObject(gf.WorldPointToIndex(_draggingObj.localPosition));
			if (Input.GetMouseButtonUp(0))
				OnDropBonus();
		}
	}

	public void OnDropBonus()
	{
		if (_draggingObj)
		{
			// Exposed only while TryUseItem runs and cleared afterwards.
			TakeObject = _draggingObj.gameObject;
			if (!gf.TryUseItem(gf.WorldPointToIndex(_draggingObj.localPosition), _bonus.itemType))
			{
				_bonus.Unselect();
				GameObject go = _draggingObj.gameObject;
				EffectProc fx = FxManager.GetEffectProc(go);
				// isNext makes the shrink run together with the move back; the spawner destroys
				// the icon once both finish.
				fx.AddEffect(new FxScaleTo(go, 0.2f)
				{
					to = Vector3.zero,
					isNext = true,
				});
				fx.AddEffect(new FxMoveTo(go, 0.2f)
				{
					to = _bonus.transform.position,
				});
				fx.AddEffect(new FxDestroySpawner(go, 0));
			}
			else if (_bonus.itemType == ItemManager.ItemType.FireworkGame)
			{
				Spawner.Destroy(_draggingObj.gameObject);
			}
			// Clearing the reference stops LateUpdate from moving or dropping it again.
			_draggingObj = null;
			TakeObject = null;
		}
	}
}
