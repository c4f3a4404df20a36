/*
 * Serialisable grid slot of a tile; row and column are writable, as TileLayout.CalcMinMax shifts
 * them, while the layer is read-only.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong
{
	[Serializable]
	public class TilePosition
	{
		[SerializeField]
		private int row;

		[SerializeField]
		private int col;

		[SerializeField]
		private int layer;

		public int Row { get { return row; } set { row = value; } }
		public int Col { get { return col; } set { col = value; } }
		public int Layer { get { return layer; } }
	}
}
