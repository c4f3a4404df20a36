/*
 * One block placement in a layout: the prefab to spawn and its row and column.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.BlockSlide
{
	[Serializable]
	public class LayoutInfo
	{
		[SerializeField]
		private Block prefab;

		[SerializeField]
		private int row;

		[SerializeField]
		private int col;

		public Block Prefab { get { return prefab; } }
		public int Row { get { return row; } }
		public int Col { get { return col; } }
	}
}
