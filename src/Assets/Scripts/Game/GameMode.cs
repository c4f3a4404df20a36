/*
 * Modes each scene cycles through; a lowercased name is a scene.
 */
namespace RoadTrip2017.Game
{
	public enum GameMode
	{
		BlockSlide,
		Mahjong
	}
}
