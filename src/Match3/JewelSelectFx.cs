/*
 * Places four corner markers to highlight the selected cell. With the Boer item selected, the
 * markers span the cell's column from its top cell to its bottom cell. With the Broom item they
 * span its row from the left cell to the right cell, and otherwise all four sit on the cell
 * itself. The markers are hidden in Awake until the first selection.
 */
using UnityEngine;

namespace Match3
{
	public class JewelSelectFx : MonoBehaviour
	{
		public Transform leftTop;
		public Transform rightTop;
		public Transform leftBottom;
		public Transform rightBottom;

		private GameField gf;

		private void Awake()
		{
			// Found by scene search, so a GameField must exist when this component wakes.
			gf = FindObjectOfType<GameField>();
			Unselect ();
		}

		public void SelectJewel(Index index)
		{
			ActiveSelect (true);

			if(ItemManager.inst.selectItemType != ItemManager.ItemType.None)
			{
				if(ItemManager.inst.selectItemType == ItemManager.ItemType.Boer)
				{
					Index topIndex = gf.algorithm.GetTopCell(index.i);
					Index bottomIndex = gf.algorithm.GetBottomCell(index.i);
					Vector2 topPos = gf.IndexToWorldPoint(topIndex);
					Vector2 bottomPos = gf.IndexToWorldPoint(bottomIndex);

					// Top corners share the top cell's position and bottom corners the bottom
					// cell's, stretching the frame over the column.
					leftTop.localPosition = topPos;
					rightTop.localPosition = topPos;
					leftBottom.localPosition = bottomPos;
					rightBottom.localPosition = bottomPos;
					return;
				}
				if(ItemManager.inst.selectItemType == ItemManager.ItemType.Broom)
				{
					// The row is looked up by index.j, whereas the column above used index.i.
					Index leftIndex = gf.algorithm.GetLeftCell(index.j);
					Index rightIndex = gf.algorithm.GetRightCell(index.j);
					Vector2 leftPos = gf.IndexToWorldPoint(leftIndex);
					Vector2 rightPos = gf.IndexToWorldPoint(rightIndex);

					leftTop.localPosition = leftPos;
					rightTop.localPosition = rightPos;
					leftBottom.localPosition = leftPos;
					rightBottom.localPosition = rightPos;
					return;
				}
			}

			// Fallback when no item is selected, or for any other item type.
			Vector2 selectPos = gf.IndexToWorldPoint(index);

			leftTop.localPosition = selectPos;
			rightTop.localPosition = selectPos;
			leftBottom.localPosition = selectPos;
			rightBottom.localPosition = selectPos;
		}



		public void Unselect ()
		{
			ActiveSelect (false);
		}

		private void ActiveSelect(bool active)
		{
			leftTop.gameObject.SetActive (active);
			rightTop.gameObject.SetActive (active);
			leftBottom.gameObject.SetActive (active);
			rightBottom.gameObject.SetActive (active);
		}
	}
}
