/*
 * Breadth-first search returning the first board with a clear exit row. That gives the fewest
 * moves, where each move slides a block as far as it can. The seen set skips repeated positions,
 * and null is returned once everything reachable is exhausted.
 */
using System.Collections.Generic;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver
{
	public class Solver
	{
		public BoardSolution Solve(Board board)
		{
			var seen = new HashSet<Board> { board };
			var queue = new Queue<Board>();
			queue.Enqueue(board);
			while (queue.Count > 0)
			{
				var current = queue.Dequeue();
				if (current.GetIsExitOpen())
				{
					return new BoardSolution(current);
				}
				foreach (var next in current.GetMoves())
				{
					if (next != null && seen.Add(next))
					{
						queue.Enqueue(next);
					}
				}
			}
			return null;
		}
	}
}
