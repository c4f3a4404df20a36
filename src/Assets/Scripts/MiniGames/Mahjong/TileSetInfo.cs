/*
 * Immutable pairing of a tile set with one face value, as TileSets produces.
 */
namespace RoadTrip2017.MiniGames.Mahjong
{
	public class TileSetInfo
	{
		public TileSetInfo(TileSet tileSet, int value)
		{
			TileSet = tileSet;
			Value = value;
		}

		public TileSet TileSet { get; private set; }
		public int Value { get; private set; }
	}
}
