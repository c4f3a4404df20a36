/*
 * A named tile set with a count of faces; two tiles match only when they hold the same set
 * instance and the same value.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong
{
	[Serializable]
	public class TileSet
	{
		[SerializeField]
		private string name;

		[SerializeField]
		private int count;

		public string Name { get { return name; } }
		public int Count { get { return count; } }

		public bool GetIsMatch(Tile a, Tile b)
		{
			return a.TileSet == b.TileSet && a.Value == b.Value;
		}
	}
}
