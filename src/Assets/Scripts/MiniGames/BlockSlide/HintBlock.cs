/*
 * Marks where a hinted move would leave a block. Setup shifts the block's row or column by the
 * move distance, with up adding rows and down subtracting them, and places itself at whatever
 * anchored position the caller's getPosition returns. Clear destroys the marker.
 */
using System;
using UnityEngine;
using Direction = RoadTrip2017.MiniGames.BlockSlide.Solver.Block.Direction;

namespace RoadTrip2017.MiniGames.BlockSlide
{
	public class HintBlock : MonoBehaviour
	{
		public void Setup(Block block, Direction direction, int distance, Func<Block, int, int, Vector2> getPosition)
		{
			var row = block.Row + (direction == Direction.Up ? distance : direction == Direction.Down ? -distance : 0);
			var col = block.Col + (direction == Direction.Right ? distance : direction == Direction.Left ? -distance : 0);
			((RectTransform)transform).anchoredPosition = getPosition(block, row, col);
		}

		public void Clear()
		{
			Destroy(gameObject);
		}
	}
}
