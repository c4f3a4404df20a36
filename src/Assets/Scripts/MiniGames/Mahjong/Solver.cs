/*
 * Decides by depth-first search whether every remaining tile can be cleared in matching pairs,
 * with each board state held as a bitmask of tile indices.
 */
using System.Collections.Generic;

namespace RoadTrip2017.MiniGames.Mahjong
{
	public static class Solver
	{
		public static bool GetIsSolveable(TilesBase tilesBase)
		{
			return GetIsSolveable(tilesBase, tilesBase.Mask, new HashSet<ulong>());
		}

		private static bool GetIsSolveable(TilesBase tilesBase, ulong mask, HashSet<ulong> visited)
		{
			if(mask == 0)
			{
				return true;
			}

			// Removing tiles only clears bits, so a mask seen again has already failed and is
			// pruned.
			if(!visited.Add(mask))
			{
				return false;
			}

			foreach(var pair in tilesBase.GetMatchingPairs(mask))
			{
				if(GetIsSolveable(tilesBase, mask & ~(1UL << pair.First.Index | 1UL << pair.Second.Index), visited))
				{
					return true;
				}
			}

			return false;
		}
	}
}
