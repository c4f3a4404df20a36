/*
 * Asset describing a block-slide puzzle: the blocks to place, each a prefab with a row and column,
 * plus row and column limits. GameManager loads one from Resources by path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RoadTrip2017.MiniGames.BlockSlide
{
	public class BlockSlideLayout : ScriptableObject
	{
		[SerializeField]
		private List<LayoutInfo> gridLayout;

		[SerializeField]
		private int maxRows;

		[SerializeField]
		private int maxCols;

		public List<LayoutInfo> GridLayout { get { return gridLayout; } }
		public int MaxRows { get { return maxRows; } }
		public int MaxCols { get { return maxCols; } }
	}
}
