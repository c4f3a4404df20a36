/*
 * Runs the splash scene and records the screen every tenth of a second, so tests can check fades
 * in progress as well as the scene it ends on. The publisher test writes a config.json and two PNG
 * files beside the data folder and removes them afterwards. One config entry points at a missing
 * image.
 */
using System;
using System.IO;
using BigGustave;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
	static string Splash()
	{
		Host.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "roadtrip-" + Guid.NewGuid().ToString("N"));
		Scenes.Register();
		SceneManager.LoadSceneAsync("splash");
		var screens = "";
		// Runs at least 5 steps and stops once the first loaded scene is no longer splash; 100
		// steps, 10 seconds, at most.
		for (var i = 0; i < 100 && (i < 5 || Game.Loaded()[0] == "splash"); i++)
		{
			Program.Run(0.1f);
			screens += Game.Look();
		}
		return screens;
	}

	[Fact]
	public void LaunchShowsTheLogoThenTheTitleAndEndsOnLanding()
	{
		var screens = Splash();
		Assert.Contains("devGroup: alpha 1\n   alrovia: image -\n   titleLogo: image - opacity 0\n", screens);
		Assert.Contains("devGroup: alpha 0\n   alrovia: image -\n   titleLogo: image -\n", screens);
		Assert.Equal(new[] { "main", "landing" }, Game.Loaded());
	}

	[Fact]
	public void PublisherScreensShowEachPresentImageOnItsColourThenTheGame()
	{
		var root = Directory.GetParent(Application.dataPath).FullName;
		var config = Path.Combine(root, "config.json");
		var image = Path.Combine(root, "pub.png");
		var second = Path.Combine(root, "pub2.png");
		File.WriteAllBytes(image, PngBuilder.Create(4, 4, false).Save());
		File.WriteAllBytes(second, PngBuilder.Create(8, 4, false).Save());
		File.WriteAllText(config, "{\"splashScreens\": [{\"imagePath\": \"missing.png\", \"backgroundColor\": \"#FF0000\", \"duration\": 1}, {\"imagePath\": \"pub.png\", \"backgroundColor\": \"#102030\", \"duration\": 1}, {\"imagePath\": \"pub2.png\", \"backgroundColor\": \"#405060\", \"duration\": 1}]}");
		try
		{
			var screens = Splash();
			// The 4x4 image is shown with left and right images in its background colour, and the
			// entry whose image is missing produces no screen.
			Assert.Contains("pub: image - #102030, alpha 1\n       image: image 4x4\n       left: image - #102030\n       right: image - #102030\n   devGroup: alpha 0\n", screens);
			Assert.Contains("[splash]\n SceneContext\n Splash\n   canvasGroup: alpha 1\n     pub2: image - #405060, alpha 1\n", screens);
			Assert.DoesNotContain("missing", screens);
			// Both the visible and the faded-out state of the second screen appear among the
			// recorded screens.
			Assert.Contains("pub2: image - #405060, alpha 0", screens);
			Assert.Contains("devGroup: alpha 1", screens);
			Assert.Equal(new[] { "main", "landing" }, Game.Loaded());
		}
		finally
		{
			File.Delete(config);
			File.Delete(image);
			File.Delete(second);
		}
	}
}
