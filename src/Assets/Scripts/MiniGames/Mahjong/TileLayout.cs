/*
 * Asset holding a mahjong layout's tile positions with pair-index and tile-set type lists;
 * CalcMinMax shifts every position so the smallest row and column become zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong
{
	public class TileLayout : ScriptableObject
	{
		[SerializeField]
		private List<TilePosition> layout = new List<TilePosition>();

		[SerializeField]
		private List<int> pairIndices = new List<int>();

		[SerializeField]
		private List<string> tileSetTypes = new List<string>();

		public List<TilePosition> Layout { get { return layout; } }
		public List<int> PairIndices { get { return pairIndices; } }
		public List<string> TileSetTypes { get { return tileSetTypes; } }

		public void CalcMinMax()
		{
			// Min throws on an empty layout. Example: rows 3 to 7 become 0 to 4.
			var minRow = layout.Min(position => position.Row);
			var minCol = layout.Min(position => position.Col);

			foreach(var position in layout)
			{
				position.Row -= minRow;
				position.Col -= minCol;
			}
		}
	}
}
