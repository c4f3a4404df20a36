/*
 * Unordered pair of tiles whose equality and hash ignore order, so (a, b) equals (b, a).
 */
namespace RoadTrip2017.MiniGames.Mahjong
{
	public class TilePair
	{
		public TilePair(Tile first, Tile second)
		{
			First = first;
			Second = second;
		}

		public Tile First { get; private set; }
		public Tile Second { get; private set; }

		public bool Contains(Tile tile)
		{
			return First == tile || Second == tile;
		}

		public bool Contains(Tile a, Tile b)
		{
			return Contains(a) && Contains(b);
		}

		public override bool Equals(object obj)
		{
			var pair = obj as TilePair;

			// Checking containment in both directions keeps (a, a) from equalling (a, b).
			return pair != null && pair.Contains(First, Second) && Contains(pair.First, pair.Second);
		}

		public override int GetHashCode()
		{
			// XOR is symmetric, so swapped pairs hash alike.
			return First.GetHashCode() ^ Second.GetHashCode();
		}
	}
}
