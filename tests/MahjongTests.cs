/*
 * Plays Mahjong through the UI and tests the tile board and solver directly. Hinted returns the
 * parents of objects named hint. MatchHinted clicks such a pair after checking that their faces
 * agree. Deal builds the default layout with one bare Tile per position and assigns faces in
 * layout order or in a seeded shuffle.
 */
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.Mahjong;
using TMPro;
using UnityEngine;
using Xunit;

public class MahjongTests
{
	static string Face(string tile)
	{
		return Game.Get<SpriteRenderer>(tile + "/face").sprite.name;
	}

	static string Text(string name)
	{
		return Game.Get<TextMeshProUGUI>(name).text;
	}

	static string[] Hinted()
	{
		return Program.All().Where(go => go.name == "hint").Select(go => go.transform.parent.name).ToArray();
	}

	static void MatchHinted(int pairs)
	{
		for (var i = 0; i < pairs; i++)
		{
			// No time runs after the hint click; 0.2 seconds run after the pair's second tile.
			Game.Click("hintButton", 0);
			var pair = Hinted();
			Assert.Equal(Face(pair[0]), Face(pair[1]));
			Game.Click(pair[0], 0);
			Game.Click(pair[1], 0.2f);
		}
	}

	[Fact]
	public void FreeMatchingTilesGoUntilTheBoardIsClearedAndTheMapIsBack()
	{
		Game.StartAtMap();
		Game.Click("route66/playButton", 2);
		Game.Click("closeButton");
		// Skipping the first visit switches route66 to Mahjong, so the next play opens Mahjong.
		Program.Run(3);
		Game.Click("skipButton");
		Game.Click("yesButton", 2);
		Game.Click("route66/playButton", 3);
		Game.Click("closeButton");
		Game.Click("Tile1");
		Game.Click("Tile7");
		Assert.Null(Program.Find("Tile1/selected") ?? Program.Find("Tile7/selected"));
		// Whichever of Tile5 and Tile6 differs in face from Tile0; clicking it after Tile0 moves
		// the selection onto it.
		var other = new[] { "Tile5", "Tile6" }.First(t => Face(t) != Face("Tile0"));
		Game.Click("Tile0");
		Game.Click(other);
		Assert.Null(Program.Find("Tile0/selected"));
		Assert.NotNull(Program.Find(other + "/selected"));
		Game.Click(other);
		Program.Run(3);
		Assert.Equal(2, Hinted().Length);
		// Starts at 32 tiles and score 0. One match leaves 30 tiles and 10 points, also floated as
		// +10, and 15 more pairs clear the board.
		Assert.Equal("32 0", Text("tilesText") + " " + Text("scoreText"));
		MatchHinted(1);
		Assert.Equal("30 10 +10", Text("tilesText") + " " + Text("scoreText") + " " + Text("scoreFloatManager/scorePrefab"));
		MatchHinted(15);
		Program.Run(2);
		Game.Click("closeButton", 2);
		Assert.Equal(new[] { "main", "map" }, Game.Loaded());
		Assert.Equal("BlockSlide", Game.Get<UnityEngine.UI.Image>("route66/modeImage").sprite.name);
	}

	[Fact]
	public void WithNoFreePairTheTilesAreReshuffledOrTheGameEnds()
	{
		Game.StartAtMap();
		var gameManager = Game.Get<GameManager>("gameManager");
		// Loads a named layout directly; the callback unloads the map scene.
		gameManager.LoadPuzzleMode(PuzzleMode.Mahjong, "Mahjong/Stuck", () => gameManager.UnloadMap("map"));
		Program.Run(3);
		Assert.Equal("0", Text("matchesText"));
		Game.Click("dialogReshuffle/closeButton", 3);
		Game.Click("closeButton");
		Assert.Equal("1", Text("matchesText"));
		MatchHinted(2);
		Program.Run(2);
		Game.Click("closeButton", 2);
		gameManager.LoadPuzzleMode(PuzzleMode.Mahjong, "Mahjong/Blocked", () => gameManager.UnloadMap("map"));
		Program.Run(3);
		// A blocked layout offers no reshuffle, only the no-more-moves dialog, which returns to
		// the map.
		Assert.Null(Program.Find("dialogReshuffle/closeButton"));
		Game.Click("dialogNoMoreMoves/closeButton", 2);
		Assert.Equal(new[] { "main", "map" }, Game.Loaded());
		gameManager.LoadPuzzleMode(PuzzleMode.Mahjong, "Mahjong/Bonus2", () => gameManager.UnloadMap("map"));
		Game.Click("closeButton", 3);
		Game.Click("Tile15");
		Game.Click("Tile21");
		Game.Click("Tile7");
		Game.Click("hintButton", 0);
		// After tiles 15, 21 and 7 are clicked, the hint pair includes Tile7, the last one
		// clicked.
		var pair = Hinted();
		Assert.Equal(2, pair.Length);
		Assert.Contains("Tile7", pair);
		Assert.Equal(Face(pair[0]), Face(pair[1]));
	}

	/// <summary>
	/// Faces are taken by i / 2, so dealt tiles 0 and 1 share the first face, 2 and 3 the second,
	/// and so on. Seed 1 makes the shuffle repeatable.
	/// </summary>
	static TilesBase Deal(bool shuffled, out List<Tile> tiles)
	{
		var layout = Resources.Load<TileLayout>("Mahjong/Default");
		var tilesBase = new TilesBase(layout);
		tiles = layout.Layout.Select(p => Host.Add<Tile>(new GameObject())).ToList();
		for (var i = 0; i < tiles.Count; i++)
		{
			tiles[i].Index = i;
			tilesBase.AddTile(tiles[i]);
		}
		var faces = Resources.Load<TileSets>("Mahjong/TileSets").GetAllAvailable();
		var dealt = shuffled ? tilesBase.GetShuffledTiles(new System.Random(1)) : tiles;
		for (var i = 0; i < dealt.Count; i++)
		{
			dealt[i].TileSet = faces[i / 2].TileSet;
			dealt[i].Value = faces[i / 2].Value;
		}
		return tilesBase;
	}

	[Fact]
	public void FreeTilesPairsAndTheSolver()
	{
		Host.Reset();
		var board = Deal(false, out var tiles);
		board.UpdateFreeTiles();
		// Unshuffled, tiles 0 and 1 share a face but 1 is not free. Of the ten free tiles, only 30
		// and 31 form a pair.
		Assert.Equal(new[] { 0, 5, 6, 11, 12, 17, 18, 23, 30, 31 }, tiles.Where(t => t.IsFree).Select(t => t.Index));
		Assert.Equal(new[] { new TilePair(tiles[31], tiles[30]) }, board.GetMatchingPairs());
		board.RemoveTile(tiles[0]);
		board.RemoveTile(tiles[30]);
		board.UpdateFreeTiles();
		// Removing tiles 0 and 30 frees 1 and 24 but not 25. That board cannot be solved, while
		// the seeded shuffle can.
		Assert.True(tiles[1].IsFree && tiles[24].IsFree && !tiles[25].IsFree);
		Assert.False(Solver.GetIsSolveable(board));
		Assert.True(Solver.GetIsSolveable(Deal(true, out tiles)));
	}
}
