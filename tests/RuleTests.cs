/*
 * Tests game rules by calling controllers directly, reading private fields of the Map and dialogs
 * through Field. It covers removing a player, the cycling of scene modes, and the special item
 * total that opens the finale. It also covers the one-time how-to-play dialog and when rate-us
 * asks.
 */
using System;
using System.IO;
using System.Reflection;
using RoadTrip2017;
using RoadTrip2017.Controllers;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Reads a private instance field declared on the runtime type; a wrong name leaves GetField
	/// returning null, and the call then throws.
	/// </summary>
	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static PlayerProfiles Profiles()
	{
		return Field<PlayerProfiles>(Game.Get<Map>("Map"), "playerProfiles");
	}

	[Fact]
	public void RemovingTheCurrentPlayerHandsOverAndDeletesItsData()
	{
		Game.StartAtMap();
		var profiles = Profiles();
		var first = profiles.Current;
		var other = profiles.CreateNewPlayerProfile("B");
		profiles.Add(other);
		profiles.ChangePlayerProfile(other);
		Game.Click("shareButton");
		Game.Click("finalePrefab(Clone)/closeButton");
		var data = profiles.GetPlayerProfileDataPath();
		Assert.True(Directory.Exists(data));
		// Removing the current player with true switches back to the first player and deletes the
		// removed player's data folder. The bonus unlock earned by sharing as B no longer applies.
		profiles.Remove(other, true);
		Assert.Same(first, profiles.Current);
		Assert.Equal(new[] { first }, profiles.Profiles);
		Assert.False(Directory.Exists(data));
		Assert.False(Field<UserSettings>(Game.Get<Map>("Map"), "userSettings").IsBonusPuzzlesUnlocked);
	}

	[Fact]
	public void ScenesCycleTheirModesAndAllSpecialItemsOpenTheFinale()
	{
		var path = Game.StartAtMap();
		Assert.Null(Program.Find("finalePrefab(Clone)"));
		var levels = Field<CacheSceneLevels>(Game.Get<Map>("Map"), "cachedSceneLevels");
		var data = Profiles().GetPlayerProfileDataPath();
		// Each completion toggles vegas between Mahjong and BlockSlide.
		levels.OnGameModeComplete("vegas", data);
		Assert.Equal(GameMode.Mahjong, levels.GetGameMode("vegas"));
		levels.OnGameModeComplete("vegas", data);
		Assert.Equal(GameMode.BlockSlide, levels.GetGameMode("vegas"));
		Assert.Equal(9, levels.GetMaxSpecialItems());
		foreach (var scene in new[] { "route66", "grandcanyon", "vegas" })
		{
			// Three items in each of the three scenes reach the maximum of 9. After a restart the
			// finale opens and the map shows 9/9.
			levels.SetNumSpecialItems(scene, 3);
			levels.Save(scene, data);
		}
		Assert.Equal(9, levels.GetTotalNumSpecialItems());
		Game.StartAtMap(path);
		Assert.NotNull(Program.Find("finalePrefab(Clone)"));
		Assert.Contains("bonusCount: \"Bonus games 9/9\"", Game.Look());
	}

	[Fact]
	public void HowToPlayShowsOncePerPlayerAndAgainIfLeftBeforeItOpened()
	{
		var path = Game.StartAtMap();
		Game.Click("route66/playButton", 2);
		Game.Click("howToPlayBlockSlide(Clone)/closeButton");
		var howTo = Game.Get<DialogHowToPlayBase>("howToPlayBlockSlide");
		// Once closed, the dialog cannot show again for this player but can for a new one, and
		// asking twice does not use that up.
		Assert.False(howTo.GetCanShow());
		var profiles = Field<PlayerProfiles>(howTo, "playerProfiles");
		var first = profiles.Current.Id;
		profiles.Add(profiles.CreateNewPlayerProfile("B"));
		profiles.ChangePlayerProfile(profiles.Profiles[1]);
		Assert.True(howTo.GetCanShow());
		Assert.True(howTo.GetCanShow());
		Game.StartAtMap(path);
		Game.Click("route66/playButton", 2);
		Game.Click("howToPlayBlockSlide(Clone)/closeButton");
		howTo = Game.Get<DialogHowToPlayBase>("howToPlayBlockSlide");
		// Once B has seen it as well, neither B nor the first player can see it again.
		Assert.False(howTo.GetCanShow());
		profiles = Field<PlayerProfiles>(howTo, "playerProfiles");
		profiles.ChangePlayerProfile(profiles.GetPlayerProfileWithId(first));
		Assert.False(howTo.GetCanShow());
		var settings = new UserSettings();
		// Full volume 1 maps to 0 dB and silence 0 to -80 dB.
		Assert.Equal(0f, settings.ConvertToDb(1f));
		Assert.Equal(-80f, settings.ConvertToDb(0f));
	}

	[Fact]
	public void RateUsAsksPerItsRules()
	{
		var path = Game.StartAtMap();
		var rateUs = Game.Get<RateUs>("rateUs");
		Assert.False(rateUs.ShouldAskForReview());
		// With a stored date two days back, AskForReview(false, true) opens no dialog.
		PlayerPrefs.SetString("rateus.date", DateTime.Now.AddDays(-2).ToString("o"));
		rateUs.AskForReview(false, true);
		Program.Run(1);
		Assert.Null(Program.Find("dialogRateUs(Clone)"));
		// A stored version equal to the app's version stops further asks.
		PlayerPrefs.SetString("rateus.version", Application.version);
		Assert.False(rateUs.ShouldAskForReview());
		PlayerPrefs.DeleteKey("rateus.version");
		rateUs.AskForReview(false);
		// Later moves the next ask about 3 days ahead, as the range check after the restart shows.
		Game.Click("laterButton");
		Game.StartAtMap(path);
		rateUs = Game.Get<RateUs>("rateUs");
		Assert.InRange((DateTime.Parse(PlayerPrefs.GetString("rateus.date")) - DateTime.Now).TotalDays, 2.9, 3);
		Assert.False(rateUs.ShouldAskForReview());
		PlayerPrefs.SetString("rateus.date", DateTime.Now.AddDays(-2).ToString("o"));
		// No stops both the normal and the launch-time ask, even with the date moved back again.
		rateUs.PromptForReview();
		Game.Click("noButton");
		Assert.False(rateUs.ShouldAskForReview());
		Assert.False(rateUs.ShouldAskForReviewAtLaunch());
	}
}
