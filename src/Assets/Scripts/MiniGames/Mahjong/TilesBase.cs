/*
 * Tracks the tiles still on a mahjong board and answers which are free, which free tiles match,
 * and a dealing order. The constructor precomputes, for each layout index, bitmasks of the tiles
 * that can cover it or sit directly beside it on the left or right. A board state is then one
 * 64-bit mask of remaining indices, and freeness takes a few AND operations. Solver and
 * GetShuffledTiles both work on such masks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RoadTrip2017.MiniGames.Mahjong
{
	public class TilesBase : IEnumerable<Tile>
	{
		private readonly List<Tile> tiles = new List<Tile>();
		private readonly Tile[] tilesByIndex;
		private readonly ulong[] above;
		private readonly ulong[] left;
		private readonly ulong[] right;

		public TilesBase(TileLayout tileLayout)
		{
			var layout = tileLayout.Layout;

			// Each layout index needs its own bit in a ulong.
			if(layout.Count > 64)
			{
				throw new ArgumentException("a layout holds at most 64 tiles");
			}

			tilesByIndex = new Tile[layout.Count];
			above = new ulong[layout.Count];
			left = new ulong[layout.Count];
			right = new ulong[layout.Count];

			for(var i = 0; i < layout.Count; i++)
			{
				for(var j = 0; j < layout.Count; j++)
				{
					var a = layout[i];
					var b = layout[j];

					// The checks treat a tile as two units tall and wide, so rows two or more
					// apart never touch.
					if(Math.Abs(a.Row - b.Row) >= 2)
					{
						continue;
					}

					var cols = b.Col - a.Col;

					// A higher-layer tile overlapping in both row and column covers this one, e.g.
					// row 4, column 6, layer 0 is covered by row 5, column 7, layer 1.
					if(b.Layer > a.Layer && Math.Abs(cols) < 2)
					{
						above[i] |= 1UL << j;
					}
					else if(b.Layer == a.Layer && cols == -2)
					{
						left[i] |= 1UL << j;
					}
					else if(b.Layer == a.Layer && cols == 2)
					{
						right[i] |= 1UL << j;
					}
				}
			}
		}

		public int Count { get { return tiles.Count; } }

		internal ulong Mask
		{
			get { return tiles.Aggregate(0UL, (mask, tile) => mask | 1UL << tile.Index); }
		}

		public void AddTile(Tile tile)
		{
			tiles.Add(tile);
			tilesByIndex[tile.Index] = tile;
		}

		public void RemoveTile(Tile tile)
		{
			// tilesByIndex keeps its entry, so the mask alone decides which tiles count as
			// present.
			tiles.Remove(tile);
		}

		public IEnumerable<Tile> GetAll()
		{
			return tiles;
		}

		public void SetInteractable(bool isInteractable)
		{
			foreach(var tile in tiles)
			{
				tile.IsInteractable = isInteractable;
			}
		}

		public void UpdateFreeTiles()
		{
			var mask = Mask;

			foreach(var tile in tiles)
			{
				tile.IsFree = GetIsFree(tile.Index, mask);
			}
		}

		public IEnumerable<TilePair> GetMatchingPairs()
		{
			return GetMatchingPairs(Mask);
		}

		internal IEnumerable<TilePair> GetMatchingPairs(ulong mask)
		{
			var free = GetFreeTiles(mask);

			for(var i = 0; i < free.Count; i++)
			{
				for(var j = i + 1; j < free.Count; j++)
				{
					// Free tiles come in index order, so each pair is yielded once, lazily, with
					// the lower index first.
					if(free[i].TileSet.GetIsMatch(free[i], free[j]))
					{
						yield return new TilePair(free[i], free[j]);
					}
				}
			}
		}

		public List<Tile> GetShuffledTiles(Random random)
		{
			var shuffled = new List<Tile>();

			// Each try deals two random free tiles at a time, not necessarily matching, and clears
			// their bits before freeness is recomputed; the loop stops at the first try that deals
			// every tile, or after 100 tries.
			for(var attempt = 0; attempt < 100 && shuffled.Count < tiles.Count; attempt++)
			{
				shuffled.Clear();

				var mask = Mask;
				var free = GetFreeTiles(mask);

				while(free.Count >= 2)
				{
					for(var i = 0; i < 2; i++)
					{
						var tile = free[random.Next(free.Count)];

						free.Remove(tile);
						shuffled.Add(tile);
						mask &= ~(1UL << tile.Index);
					}

					free = GetFreeTiles(mask);
				}
			}

			// Tiles the last try left undealt are appended in list order.
			shuffled.AddRange(tiles.Except(shuffled));

			return shuffled;
		}

		private List<Tile> GetFreeTiles(ulong mask)
		{
			return tilesByIndex.Where((tile, i) => (mask & 1UL << i) != 0 && GetIsFree(i, mask)).ToList();
		}

		private bool GetIsFree(int index, ulong mask)
		{
			// Free means no remaining tile covers it and at least one side has no remaining
			// neighbour.
			return (above[index] & mask) == 0 && ((left[index] & mask) == 0 || (right[index] & mask) == 0);
		}

		public IEnumerator<Tile> GetEnumerator()
		{
			return tiles.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
