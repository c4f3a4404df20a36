/*
 * Opens each dialog on the map scene, sets its controls as a user would, and checks what it shows
 * and what it saves. Dialogs the map scene lacks are built by Dialog. It attaches the controller
 * to the Map object, sets a prefab into its private dialogPrefab field and adds a SceneContext.
 * Saved values are read from settings.json under the player's data path. Restarting on the same
 * path shows that the choices persist.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using RoadTrip2017.Controllers;
using TMPro;
using UnityEngine;
using Xunit;
using Zenject;

public class DialogTests
{
	static float Volume(string player)
	{
		return Game.Get<AudioSource>(player).volume;
	}

	/// <summary>
	/// Reads the first settings.json found anywhere under path; if none has been written yet,
	/// indexing the empty result throws.
	/// </summary>
	static string Saved(string path)
	{
		return File.ReadAllText(Directory.GetFiles(path, "settings.json", SearchOption.AllDirectories)[0]);
	}

	/// <summary>
	/// The field is looked up on DialogBase&lt;T, TView&gt;, the type that declares it, because
	/// GetField on a derived type does not return private fields of its base.
	/// </summary>
	static T Dialog<T, TView>() where T : Component where TView : RoadTrip2017.UI.UIManager
	{
		var map = Program.Find("Map");
		var dialog = Host.Add<T>(map);
		typeof(DialogBase<T, TView>).GetField("dialogPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, Host.Prefab(typeof(T).Name, typeof(TView)));
		Host.Add<SceneContext>(map);
		return dialog;
	}

	[Fact]
	public void OptionsSetVolumesPinchZoomAndLanguageAndBlockTheMap()
	{
		var path = Game.StartAtMap();
		Game.Click("optionsButton");
		// While options is open, the map's share button does not respond.
		Assert.False(Program.Click("shareButton"));
		Assert.Contains("info: \"v 1.0 built 2017-09-15 10:30 Unity", Game.Look());
		Assert.Equal(new[] { "English", "Français" }, Game.Get<TMP_Dropdown>("languages").options.Select(o => o.text));
		Assert.NotNull(Program.Find("creditsButton"));
		Game.Set("musicSlider", "0.5");
		Game.Set("sfxSlider", "0");
		// Music volume is compared to 3 decimal places.
		Assert.Equal(0.5f, Volume("musicPlayer"), 3);
		Assert.Equal(0f, Volume("sfxPlayer"));
		Game.Set("enablePinchZoom", "off");
		// Index 1 is Français; the map's bonus text is in French once the dialog closes.
		Game.Set("languages", "1");
		Game.Click("exitButton");
		Assert.Null(Program.Find("viewManager/dialogOptions"));
		Assert.Contains("bonusCount: \"Jeux bonus 0/9\"", Game.Look());
		// Restarting on the same data path reloads the saved values into the dialog.
		Game.StartAtMap(path);
		Assert.Equal(0.5f, Volume("musicPlayer"), 3);
		Game.Click("optionsButton");
		var screen = Game.Look();
		Assert.Contains("musicSlider: slider 0.5", screen);
		Assert.Contains("sfxSlider: slider 0", screen);
		Assert.Contains("enablePinchZoom: off", screen);
		Assert.Contains("languages: dropdown Français", screen);
		Game.Click("exitButton");
		// After a puzzle has been visited, options still opens but has no credits button.
		Game.Click("route66/playButton", 2);
		Game.Click("closeButton");
		Game.Click("optionsButton");
		Assert.NotNull(Program.Find("viewManager/dialogOptions"));
		Assert.Null(Program.Find("creditsButton"));
	}

	[Fact]
	public void SettingsAudioCancelRestoresApplySavesAndVideoApplies()
	{
		var path = Game.StartAtMap();
		Game.Get<DialogSettings>("dialogSettings").Load().Open();
		Program.Run(1);
		Assert.Contains("info: \"v 1.0", Game.Look());
		Game.Click("audioButton");
		// While the audio sub-dialog is open, the video button does not respond.
		Assert.False(Program.Click("videoButton"));
		Game.Set("musicSlider", "0.2");
		Assert.Equal(0.2f, Volume("musicPlayer"), 3);
		Game.Click("cancelButton");
		// Cancel puts music back to its value from before the dialog, 1 here, and removes the
		// sub-dialog.
		Assert.Equal(1f, Volume("musicPlayer"));
		Assert.Null(Program.Find("dialogSettingsAudio(Clone)"));
		Game.Click("audioButton");
		Game.Set("sfxSlider", "0.3");
		Game.Click("dialogSettingsAudio/applyButton");
		Assert.Contains("\"SfxVolume\": 0.3", Saved(path));
		Game.Click("videoButton");
		Assert.Contains("quality: dropdown High", Game.Look());
		// Quality index 1 and windowed mode take effect on apply, and the quality level is saved.
		Game.Set("quality", "1");
		Game.Set("enableFullScreen", "off");
		Game.Click("viewManager/dialogSettingsVideo/applyButton");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.False(Screen.fullScreen);
		Assert.Contains("\"GraphicsQuality\": 1", Saved(path));
		// The applyButton left on screen belongs to the main settings dialog, which closes.
		Game.Click("applyButton");
		Assert.Null(Program.Find("viewManager/dialogSettings"));
	}

	[Fact]
	public void SceneCompleteKeepsBestScoreAndTimePerScene()
	{
		var path = Game.StartAtMap();
		// Opens a fresh scene-complete dialog with the given result, returns the screen text and
		// closes it. Time is in seconds, so 90 shows as 1:30.
		string Show(string scene, int score, float time, int items, bool found)
		{
			var dialog = Dialog<DialogSceneComplete, RoadTrip2017.Views.DialogSceneComplete>();
			dialog.Load();
			dialog.CurrentSceneName = scene;
			dialog.CurrentScore = score;
			dialog.CurrentTime = time;
			dialog.SpecialItemCount = items;
			dialog.IsSpecialItemFound = found;
			dialog.Open();
			Program.Run(1);
			var screen = Game.Look();
			Game.Click("closeButton");
			Assert.Null(Program.Find("viewManager/DialogSceneComplete"));
			return screen;
		}
		var first = Show("route66", 100, 90, 1, true);
		Assert.Contains("bestScore: \"100\"", first);
		Assert.Contains("bestTime: \"1:30\"", first);
		Assert.Contains("newBestScore", first);
		Assert.Contains("newBestTime", first);
		// One special item line is shown per item count, counted by splitting the screen on it: 1
		// here, 3 below.
		Assert.Equal(1, first.Split("specialItemPrefab(Clone): image -\n").Length - 1);
		Assert.DoesNotContain("specialItemsUnlocked", first);
		Game.StartAtMap(path);
		// After a restart a lower score (50 below 100) and slower time (120 above 90) leave both
		// bests unchanged and show no new-best mark.
		var again = Show("route66", 50, 120, 3, false);
		Assert.Contains("score: \"50\"", again);
		Assert.Contains("bestScore: \"100\"", again);
		Assert.Contains("bestTime: \"1:30\"", again);
		Assert.DoesNotContain("newBest", again);
		Assert.Equal(3, again.Split("specialItemPrefab(Clone): image -\n").Length - 1);
		Assert.Contains("specialItemsUnlocked", again);
		// Bests are kept per scene, so vegas begins its own best at 10.
		var other = Show("vegas", 10, 200, 0, false);
		Assert.Contains("bestScore: \"10\"", other);
		Assert.Contains("newBestScore", other);
	}

	[Fact]
	public void NotificationConfirmationAndCartShowAndClose()
	{
		Game.StartAtMap();
		Game.Get<DialogNotification>("dialogNotification").Load().SetTitle("News").SetBody("Hello").Open();
		Program.Run(1);
		Assert.Contains("title: \"News\"", Game.Look());
		Assert.Contains("body: \"Hello\"", Game.Look());
		Game.Click("closeButton");
		Assert.Null(Program.Find("viewManager/dialogNotification"));
		var confirmation = Dialog<DialogConfirmation, RoadTrip2017.Views.DialogConfirmation>();
		confirmation.Load().SetTitle("Quit").SetBody("Sure?").Open();
		var closed = false;
		// A handler registered after Open still runs when No is clicked.
		confirmation.OnClose(c => closed = true);
		Program.Run(1);
		Assert.Contains("body: \"Sure?\"", Game.Look());
		Game.Click("noButton");
		Assert.True(closed);
		Assert.Equal(RoadTrip2017.Views.DialogResult.No, confirmation.Result);
		Assert.Null(Program.Find("viewManager/DialogConfirmation"));
		Game.Get<DialogCart>("dialogCart").Load().Open();
		Program.Run(1);
		Game.Click("viewManager/dialogCart/closeButton");
		Assert.Null(Program.Find("viewManager/dialogCart"));
	}
}
