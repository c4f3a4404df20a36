/*
 * Value-type blocks, so a cloned array moves them independently.
 */
namespace RoadTrip2017.MiniGames.BlockSlide.Solver
{
	public struct Block
	{
		public enum Direction { Up, Down, Left, Right }

		public int Row;
		public int Col;
		public int Width;
		public int Height;
		public bool IsKey;
	}
}
