/*
 * Checks the map scene: its scene list, the load progress, the mode switch after a skip, the share
 * finale that unlocks bonus games, the exit and the rate-us prompt. Tests pass the returned data
 * path back to StartAtMap to show that changes survive a restart.
 */
using System.IO;
using RoadTrip2017;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
	static string Mode(string scene)
	{
		return Game.Get<Image>(scene + "/modeImage").sprite.name;
	}

	[Fact]
	public void MapListsTheScenesAndShowsProgressWhileOneLoads()
	{
		Game.StartAtMap();
		var screen = Game.Look();
		foreach (var scene in new[] { "route66 Route 66", "grandcanyon Grand Canyon", "vegas Las Vegas" })
		{
			var id = scene.Split(' ')[0];
			// {0} is the scene id, {1} a nine-space indent and {2} the display name after the
			// first space, e.g. grandcanyon and "Grand Canyon".
			Assert.Contains(string.Format("{0}\n{1}sceneName: \"{2}\"\n{1}thumbnail: image {0}\n{1}modeImage: image BlockSlide\n{1}playButton: button\n{1}shieldCount: \"0/3\"", id, "         ", scene.Substring(id.Length + 1)), screen);
		}
		Assert.Contains("bonusCount: \"Bonus games 0/9\"", screen);
		Assert.Null(Program.Find("progress"));
		Assert.True(Program.Click("vegas/playButton"));
		// Only 0.05 seconds run, so the load is still under way. Progress is between 0.1 and 0.9,
		// and another play button is refused meanwhile.
		Program.Run(0.05f);
		Assert.InRange(Game.Get<Image>("progress").fillAmount, 0.1f, 0.9f);
		Assert.False(Program.Click("route66/playButton"));
	}

	[Fact]
	public void PlayingASceneOpensItsModeAndASkipMovesItOn()
	{
		var path = Game.StartAtMap();
		Game.Click("route66/playButton", 2);
		Assert.Equal(new[] { "main", "blockslide" }, Game.Loaded());
		Assert.Same(Camera.main, Game.Get<Canvas>("BlockSlide").worldCamera);
		Game.Click("closeButton");
		// The skip button does not respond until time has run, 3 seconds here.
		Assert.False(Program.Click("skipButton"));
		Program.Run(3);
		Game.Click("skipButton");
		Game.Click("yesButton", 2);
		Assert.Equal(new[] { "main", "map" }, Game.Loaded());
		// Only route66's mode changes, to Mahjong, and the change persists after a restart.
		Assert.Equal("Mahjong", Mode("route66"));
		Assert.Equal("BlockSlide", Mode("vegas"));
		Game.StartAtMap(path);
		Assert.Equal("Mahjong", Mode("route66"));
		Game.Click("route66/playButton", 2);
		Assert.Equal(new[] { "main", "mahjong" }, Game.Loaded());
		Assert.NotNull(Camera.main);
		Assert.Same(Camera.main, Game.Get<Canvas>("Mahjong").worldCamera);
	}

	[Fact]
	public void ShareShowsTheFinaleThenTheBonusMapIsUnlocked()
	{
		var path = Game.StartAtMap();
		Assert.False(Program.Click("bonusButton"));
		Game.Click("shareButton");
		// While the finale is open, the exit button does not respond.
		Assert.False(Program.Click("exitButton"));
		Game.Click("finalePrefab(Clone)/closeButton");
		Assert.Null(Program.Find("finalePrefab(Clone)"));
		Assert.True(Game.Get<Button>("bonusButton").IsInteractable());
		Game.StartAtMap(path);
		Game.Click("bonusButton", 2);
		Assert.Equal(new[] { "main", "bonusMap" }, Game.Loaded());
	}

	[Fact]
	public void ExitQuitsTheGame()
	{
		Game.StartAtMap();
		Assert.False(Host.QuitRequested);
		Game.Click("exitButton");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void RateUsAsksOnTheThirdLaunchAndYesOpensTheStore()
	{
		var path = Game.StartAtMap();
		Game.StartAtMap(path);
		// No prompt on the second launch; the third launch shows it.
		Assert.Null(Program.Find("dialogRateUs(Clone)"));
		Game.StartAtMap(path);
		var error = new StringWriter();
		var console = System.Console.Error;
		// Standard error is captured so the store-opening output can be checked afterwards, and it
		// is restored in finally.
		System.Console.SetError(error);
		try
		{
			Game.Click("dialogRateUs(Clone)/yesButton");
			// Yes records version 1.0 under rateus.version. Deleting that key and switching to
			// iPhone lets the prompt show again with the iOS store link.
			Assert.Equal("1.0", PlayerPrefs.GetString("rateus.version"));
			PlayerPrefs.DeleteKey("rateus.version");
			Application.platform = RuntimePlatform.IPhonePlayer;
			Game.Get<RateUs>("rateUs").PromptForReview();
			Game.Click("dialogRateUs(Clone)/yesButton");
		}
		finally
		{
			System.Console.SetError(console);
		}
		Assert.Contains(".startActivity(new android.content.Intent(android.content.Intent.ACTION_VIEW, android.net.Uri.parse(\"market://details?id=com.alrovia.roadtrip2017\")))", error.ToString());
		Assert.Contains("[url] itms-apps://itunes.apple.com/app/id", error.ToString());
		Assert.Equal("1.0", PlayerPrefs.GetString("rateus.version"));
		Assert.Null(Program.Find("dialogRateUs(Clone)"));
	}
}
