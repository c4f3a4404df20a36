/*
 * One solver state: an array of blocks on a 6 by 6 grid, where each generated board keeps its
 * parent and the single move that produced it. GetCells paints each block's cells with its index
 * plus one and leaves 0 for empty; the exit check and move generation both read that grid.
 * Equality and hashing use only block positions in array order, so the solver treats states
 * reached by different paths as one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using GameBlock = RoadTrip2017.MiniGames.BlockSlide.Block;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver
{
	public class Board
	{
		public const int Size = 6;

		private Block[] blocks;

		public int BlockIndex { get; private set; }
		public int BlockDistance { get; private set; }
		public Block.Direction BlockDirection { get; private set; }
		internal Board Parent { get; private set; }

		public Board()
		{
		}

		private Board(Board parent, int index, Block.Direction direction, int distance, int dr, int dc)
		{
			Parent = parent;
			BlockIndex = index;
			BlockDirection = direction;
			BlockDistance = distance;
			// Block is a struct, so the cloned entries are copies and moving one leaves the parent
			// board unchanged.
			blocks = (Block[])parent.blocks.Clone();
			blocks[index].Row += dr * distance;
			blocks[index].Col += dc * distance;
		}

		public void Populate(IEnumerable<GameBlock> gameBlocks)
		{
			// The order of gameBlocks fixes each block's index, which BlockIndex and equality rely
			// on.
			blocks = gameBlocks.Select(b => new Block { Row = b.Row, Col = b.Col, Width = b.Width, Height = b.Height, IsKey = b is Key }).ToArray();
		}

		internal bool GetIsExitOpen()
		{
			var cells = GetCells();
			// First throws if no block is the key.
			var key = blocks.First(b => b.IsKey);
			// Every cell from the key's right edge to the board edge on its row must be empty: a
			// key at Col 1, Width 2 checks columns 3, 4 and 5.
			for (var c = key.Col + key.Width; c < Size; c++)
			{
				if (cells[key.Row, c] != 0)
				{
					return false;
				}
			}
			return true;
		}

		internal IEnumerable<Board> GetMoves()
		{
			var cells = GetCells();
			for (var i = 0; i < blocks.Length; i++)
			{
				// Wider blocks move only sideways and taller blocks only vertically; square blocks
				// never move. Up is a row increase.
				if (blocks[i].Width > blocks[i].Height)
				{
					// Slide yields null when there is no room, and the solver skips those.
					yield return Slide(cells, i, Block.Direction.Left, 0, -1);
					yield return Slide(cells, i, Block.Direction.Right, 0, 1);
				}
				else if (blocks[i].Height > blocks[i].Width)
				{
					yield return Slide(cells, i, Block.Direction.Up, 1, 0);
					yield return Slide(cells, i, Block.Direction.Down, -1, 0);
				}
			}
		}

		private Board Slide(int[,] cells, int index, Block.Direction direction, int dr, int dc)
		{
			// Counts steps while the next one is free, so each move slides as far as possible. A
			// width-2 block at Col 0 with columns 2 and 3 free and column 4 filled gives n = 2.
			var n = 0;
			while (GetIsFree(cells, index, n + 1, dr, dc))
			{
				n++;
			}
			return n == 0 ? null : new Board(this, index, direction, n, dr, dc);
		}

		private bool GetIsFree(int[,] cells, int index, int n, int dr, int dc)
		{
			var b = blocks[index];
			int row = b.Row + dr * n, col = b.Col + dc * n;
			if (row < 0 || col < 0 || row + b.Height > Size || col + b.Width > Size)
			{
				return false;
			}
			for (var r = row; r < row + b.Height; r++)
			{
				for (var c = col; c < col + b.Width; c++)
				{
					// The block's own number counts as free, since the shifted block overlaps its
					// old cells.
					if (cells[r, c] != 0 && cells[r, c] != index + 1)
					{
						return false;
					}
				}
			}
			return true;
		}

		private int[,] GetCells()
		{
			var cells = new int[Size, Size];
			for (var i = 0; i < blocks.Length; i++)
			{
				for (var r = blocks[i].Row; r < blocks[i].Row + blocks[i].Height; r++)
				{
					for (var c = blocks[i].Col; c < blocks[i].Col + blocks[i].Width; c++)
					{
						cells[r, c] = i + 1;
					}
				}
			}
			return cells;
		}

		public override bool Equals(object obj)
		{
			var other = obj as Board;
			// Compares rows and columns pairwise. Sizes are not compared because both arrays hold
			// the same blocks in the same order.
			return other != null && blocks.Zip(other.blocks, (a, b) => a.Row == b.Row && a.Col == b.Col).All(same => same);
		}

		public override int GetHashCode()
		{
			// Row*Size+Col numbers each cell 0 to 35: a block at row 2, column 3 contributes 15.
			return blocks.Aggregate(17, (hash, b) => hash * 31 + b.Row * Size + b.Col);
		}

		public void DebugDump()
		{
			var cells = GetCells();
			var text = new StringBuilder();
			text.AppendFormat("block {0} {1} {2}\n", BlockIndex, BlockDirection, BlockDistance);
			// Prints the highest row first so up appears at the top; block 0 shows as A.
			for (var r = Size - 1; r >= 0; r--)
			{
				for (var c = 0; c < Size; c++)
				{
					text.Append(cells[r, c] == 0 ? '.' : (char)('A' + cells[r, c] - 1));
				}
				text.Append('\n');
			}
			Debug.Log(text.ToString());
		}
	}
}
