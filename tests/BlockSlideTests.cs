/*
 * Plays the Block Slide puzzle through the shared Game driver and also tests its solver directly.
 * The two UI tests enter the puzzle from route66 on the map, drag blocks by name and compare
 * positions as "x,y" strings. The solver test builds boards from block prefabs loaded from
 * Resources, placed by row and column.
 */
using System.Linq;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.BlockSlide.Solver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Block = RoadTrip2017.MiniGames.BlockSlide.Block;

public class BlockSlideTests
{
	/// <summary>
	/// Opens route66's puzzle from the map, allowing 2 seconds for the scene to load, then closes
	/// the first dialog shown over it.
	/// </summary>
	static void Play()
	{
		Game.StartAtMap();
		Game.Click("route66/playButton", 2);
		Game.Click("closeButton");
	}

	/// <summary>
	/// World position as "x,y" with default float formatting, so whole-number positions read like
	/// "250,100".
	/// </summary>
	static string At(string name)
	{
		var p = Game.Get<Transform>(name).position;
		return p.x + "," + p.y;
	}

	static string Moves()
	{
		return Game.Get<TextMeshProUGUI>("movesText").text;
	}

	[Fact]
	public void BlocksSlideAndStopHintsFreeTheExitAndTheKeyLeadsBackToTheMap()
	{
		Play();
		Game.Drag("V2", "down");
		Assert.Equal("250,100", At("V2"));
		Game.Drag("V2", "up");
		Assert.Equal("250,200", At("V2"));
		Game.Drag("V2", "down");
		Game.Drag("V3[2]", "left");
		Game.Drag("Key", "right");
		// After three moves the counter reads 3; the restart below puts V2 back and resets the
		// counter to 0.
		Assert.Equal("450,450 100,350 3", At("V3[2]") + " " + At("Key") + " " + Moves());
		Game.Click("restartButton");
		Assert.Equal("250,200 0", At("V2") + " " + Moves());
		// Each hint places the ghost block at the target position and keeps the light red. After
		// the fourth hinted move the light turns green and the hint button is disabled.
		foreach (var (block, direction, to) in new[] { ("V3[1]", "down", "550,150"), ("V3[2]", "down", "450,150"), ("H3", "right", "450,550"), ("V2[1]", "up", "250,500") })
		{
			Game.Click("hintButton", 2);
			Assert.Equal(to, At("hintBlockPrefab"));
			Assert.Equal(new Color(1, 0, 0), Game.Get<Image>("lightImage").color);
			Game.Drag(block, direction);
			Assert.Equal(to, At(block));
		}
		Assert.Equal(new Color(0, 1, 0), Game.Get<Image>("lightImage").color);
		Assert.False(Game.Get<Button>("hintButton").interactable);
		Game.Drag("Key", "right");
		Assert.Equal("800,350", At("Key"));
		Game.Click("closeButton", 2);
		Assert.Equal(new[] { "main", "map" }, Game.Loaded());
		Assert.Equal("Mahjong", Game.Get<Image>("route66/modeImage").sprite.name);
	}

	[Fact]
	public void OptionsPausesAndSkipAsksOnceItsTimerHasRun()
	{
		Play();
		Game.Click("optionsButton");
		Game.Drag("V2", "down");
		Assert.Equal("250,200", At("V2"));
		Game.Click("exitButton");
		Assert.False(Game.Get<Button>("skipButton").interactable);
		Program.Run(3);
		Game.Click("skipButton");
		Assert.Equal("Skip this puzzle?", Game.Get<TextMeshProUGUI>("body").text);
		Game.Click("noButton");
		Game.Drag("V2", "down");
		Assert.Equal("250,100", At("V2"));
	}

	/// <summary>
	/// Builds a board from (prefab name, row, column) triples, each block a fresh instance of the
	/// BlockSlide/ prefab with its cell set before Populate sees it.
	/// </summary>
	static Board Board(params (string, int, int)[] blocks)
	{
		var board = new Board();
		board.Populate(blocks.Select(b =>
		{
			var block = Object.Instantiate(Resources.Load<Block>("BlockSlide/" + b.Item1));
			block.Row = b.Item2;
			block.Col = b.Item3;
			return block;
		}).ToList());
		return board;
	}

	[Fact]
	public void SolverFindsAShortestWayOrNoneAndBoardsCompareByPositions()
	{
		Host.Reset();
		var level = Board(Resources.Load<BlockSlideLayout>("BlockSlide/Default").GridLayout.Select(i => (i.Prefab.name, i.Row, i.Col)).ToArray());
		var solution = new Solver().Solve(level);
		Assert.Equal(4, solution.MoveCount);
		// H2 in row 3, the key's row, gives no solution (null); placed one row up it gives a
		// solution of zero moves.
		Assert.Null(new Solver().Solve(Board(("Key", 3, 0), ("H2", 3, 4))));
		Assert.Equal(0, new Solver().Solve(Board(("Key", 3, 0), ("H2", 2, 4))).MoveCount);
		// Boards built from separate instances are equal when the same blocks sit on the same
		// cells; moving V2 by one row makes them differ.
		Assert.Equal(Board(("Key", 3, 0), ("V2", 1, 2)), Board(("Key", 3, 0), ("V2", 1, 2)));
		Assert.NotEqual(Board(("Key", 3, 0), ("V2", 1, 2)), Board(("Key", 3, 0), ("V2", 0, 2)));
	}
}
