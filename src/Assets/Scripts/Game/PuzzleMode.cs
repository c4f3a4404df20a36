/*
 * Bonus puzzle types, listed in the same order as GameMode.
 */
namespace RoadTrip2017.Game
{
	public enum PuzzleMode
	{
		BlockSlide,
		Mahjong
	}
}
