/*
 * Rebuilds the move list by following Parent links from the goal back to the start, inserting each
 * board at the front. Moves therefore begins with the starting board, and MoveCount leaves it out.
 */
using System.Collections.Generic;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver
{
	public class BoardSolution
	{
		private readonly List<Board> moves = new List<Board>();

		public BoardSolution(Board goal)
		{
			for (var board = goal; board != null; board = board.Parent)
			{
				moves.Insert(0, board);
			}
		}

		public List<Board> Moves { get { return moves; } }
		public int MoveCount { get { return moves.Count - 1; } }
	}
}
