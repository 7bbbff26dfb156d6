using UnityEngine;

namespace Match3
{
	/// <summary>
	/// A piece on the board. The prefab "Jewel" + N carries its own type N; the child with the
	/// sprite is the graphics, any other child is a decoration or effect added in play.
	/// </summary>
	public class Jewel : MonoBehaviour
	{
		public int type;
		public BonusType bonusType;
		public Color color = Color.white;
		public bool isDestroy;
		public bool isSpecial;
		[SerializeField]
		private GameObject graphics;

		/// <summary>
		/// The Super piece (type 8) is a bonus by its type: its bonusType is Super.
		/// </summary>
		public bool isBonus
		{
			get { return bonusType != BonusType.None; }
		}

		public bool isLadybug
		{
			get { return GetComponent<Bug>() != null; }
		}

		void Awake()
		{
			if (type == Algorithm.SUPER_BONUS_TYPE)
				bonusType = BonusType.Super;
		}

		public GameObject GetGraphics()
		{
			if (graphics == null && transform.childCount > 0)
				graphics = transform.GetChild(0).gameObject;
			return graphics;
		}

		/// <summary>
		/// Drops the bonus and special decorations; bonusType stays, so the bonus can still fire.
		/// </summary>
		public void Release()
		{
			RemoveDecorations();
		}

		/// <summary>
		/// Clean state for a pooled piece: no bonus, no flags, graphics shown at scale 1, no
		/// effects left on it.
		/// </summary>
		public void Reset()
		{
			bonusType = type == Algorithm.SUPER_BONUS_TYPE ? BonusType.Super : BonusType.None;
			isDestroy = false;
			isSpecial = false;
			RemoveDecorations();
			GameObject gr = GetGraphics();
			if (gr != null)
			{
				gr.SetActive(true);
				gr.transform.localScale = Vector3.one;
				gr.transform.localPosition = Vector3.zero;
				gr.transform.localRotation = Quaternion.identity;
				Fx.FxManager.ClearFx(gr);
			}
			Fx.FxManager.ClearFx(gameObject);
			transform.localScale = Vector3.one;
		}

		void RemoveDecorations()
		{
			GameObject gr = GetGraphics();
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Transform child = transform.GetChild(i);
				if (child.gameObject != gr)
				{
					child.SetParent(null, false);
					Destroy(child.gameObject);
				}
			}
		}
	}
}
