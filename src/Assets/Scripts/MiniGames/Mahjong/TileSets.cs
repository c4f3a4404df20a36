/*
 * Asset listing tile sets and expanding them into one entry per face value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong
{
	public class TileSets : ScriptableObject
	{
		[SerializeField]
		private List<TileSet> tileSets = new List<TileSet>();

		public List<TileSetInfo> GetAllAvailable()
		{
			// Values run from 1 to Count, e.g. Count 4 gives 1, 2, 3 and 4.
			return tileSets.SelectMany(tileSet => Enumerable.Range(1, tileSet.Count).Select(value => new TileSetInfo(tileSet, value))).ToList();
		}

		public List<TileSetInfo> GetAvailable(List<string> types)
		{
			// Filters by exact set name; names that are not listed simply match nothing.
			return GetAllAvailable().Where(info => types.Contains(info.TileSet.Name)).ToList();
		}
	}
}
