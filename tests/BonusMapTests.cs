/*
 * Checks the bonus map end to end. It stays locked until sharing and lists four puzzle buttons. It
 * keeps its scroll position across a skipped puzzle and marks only a completed puzzle as played.
 */
using System.Linq;
using RoadTrip2017.MiniGames.Mahjong;
using UnityEngine.UI;
using Xunit;

public class BonusMapTests
{
	[Fact]
	public void BonusPuzzlesOpenWithTheirLayoutAndCompletingMarksThemPlayed()
	{
		Game.StartAtMap();
		Assert.False(Program.Click("bonusButton"));
		Game.Click("shareButton");
		Game.Click("closeButton");
		Game.Click("bonusButton");
		var screen = Game.Look();
		Assert.Equal(4, screen.Split("puzzleButtonPrefab(Clone)").Length - 1);
		Assert.Contains("thumbnail: image Mahjong\n         puzzleName: \"Mahjong\"", screen);
		Assert.Contains("thumbnail: image BlockSlide\n         puzzleName: \"Block Slide\"", screen);
		Assert.DoesNotContain("playedMark", screen);
		Game.Get<ScrollRect>("scroller").horizontalNormalizedPosition = 0.5f;
		Game.Click("playButton[1]", 2);
		Assert.Contains("tilesText: \"26\"", Game.Look());
		// Closes each dialog that opens over the puzzle before time runs for the skip button.
		while (Program.Click("closeButton"))
		{
			Program.Run(1);
		}
		Program.Run(3);
		Game.Click("skipButton");
		Game.Click("yesButton", 2);
		Assert.DoesNotContain("playedMark", Game.Look());
		Assert.Equal(0.5f, Game.Get<ScrollRect>("scroller").horizontalNormalizedPosition);
		Game.Click("playButton[1]", 2);
		// Plays by clicking the first group of free, active tiles sharing tile set and value, for
		// at most 60 rounds or until the bonus map is back. With no pair, or a refused click, it
		// clicks the close button instead.
		for (var i = 0; i < 60 && !Game.Loaded().Contains("bonusMap"); i++)
		{
			var free = Program.All().Select(go => go.GetComponent<Tile>()).Where(t => t != null && t.IsActive && t.IsFree).ToList();
			var pair = free.GroupBy(t => t.TileSet.Name + t.Value).FirstOrDefault(g => g.Count() > 1);
			if (pair == null || !Program.Click(pair.First().name) || !Program.Click(pair.Last().name))
			{
				Program.Click("closeButton");
			}
			Program.Run(1);
		}
		// The mark sits under the second puzzle button, sibling index 1, and appears only once.
		Assert.Equal(1, Program.Find("playedMark").transform.parent.GetSiblingIndex());
		Assert.Single(Program.All(), go => go.name == "playedMark");
		Game.Click("homeButton");
		Assert.Equal(new[] { "main", "map" }, Game.Loaded());
	}
}
