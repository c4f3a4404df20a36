/*
 * Serializable geometry of the mahjong tile grid: centre, offset, half-tile sizes, spacing, and
 * limits on layers and sub-cells. Width and Height count half tiles, so 16 sub-columns of 32 give
 * 512.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong
{
	[Serializable]
	public class Grid
	{
		[SerializeField]
		private Vector3 centre;

		[SerializeField]
		private Vector2 offset;

		[SerializeField]
		private float halfTileWidth;

		[SerializeField]
		private float halfTileHeight;

		[SerializeField]
		private Vector2 spacing;

		[SerializeField]
		private int maxLayerOffset;

		[SerializeField]
		private int maxSubCols;

		[SerializeField]
		private int maxSubRows;

		public Vector3 Centre { get { return centre; } }
		public Vector2 Offset { get { return offset; } }
		public float HalfTileWidth { get { return halfTileWidth; } }
		public float HalfTileHeight { get { return halfTileHeight; } }
		public Vector2 Spacing { get { return spacing; } }
		public int MaxLayerOffset { get { return maxLayerOffset; } }
		public int MaxSubCols { get { return maxSubCols; } }
		public int MaxSubRows { get { return maxSubRows; } }
		public float Width { get { return maxSubCols * halfTileWidth; } }
		public float Height { get { return maxSubRows * halfTileHeight; } }

		/// <summary>
		/// Higher layers, lower rows and higher columns get larger values, and multiplying by 3
		/// leaves a gap of three between neighbouring tiles. With 8 sub-rows and 16 sub-columns,
		/// layer 1, row 2, column 5 gives ((8+8-2)*16+5)*3 = 229*3 = 687.
		/// </summary>
		public int CalcSortingOrder(TilePosition position)
		{
			return ((position.Layer * maxSubRows + maxSubRows - position.Row) * maxSubCols + position.Col) * 3;
		}
	}
}
