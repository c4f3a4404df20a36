/*
 * Wraps Program's find, click, drag and set so each step asserts it worked and then advances game
 * time. Parallel runs are disabled because every test shares the static host, scene manager and
 * data path.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, each test with its own saved data, and drives it as a user would.
public static class Game
{
	public static string Start(string dataPath = null)
	{
		Host.Reset();
		// Without a path, a new GUID-named temp folder is used, so no saved data carries over.
		// Passing an earlier path restores that data.
		Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "roadtrip-" + Guid.NewGuid().ToString("N"));
		Scenes.Register();
		SceneManager.LoadSceneAsync("splash");
		Program.Run(3);
		return Application.persistentDataPath;
	}

	public static string StartAtMap(string dataPath = null)
	{
		var path = Start(dataPath);
		// The select-player button is clicked only when the launch shows it.
		if (Program.Find("selectPlayerButton") != null)
		{
			Click("selectPlayerButton");
		}
		Click("startButton");
		Program.Run(1);
		Assert.Contains("map", Loaded());
		return path;
	}

	public static string[] Loaded()
	{
		return Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
	}

	public static string Look()
	{
		return Program.Look();
	}

	public static T Get<T>(string name) where T : Component
	{
		var go = Program.Find(name);
		Assert.True(go != null, "no " + name);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Seconds is the game time run after the click, e.g. 2 to let a scene load.
	/// </summary>
	public static void Click(string name, float seconds = 1)
	{
		Assert.True(Program.Click(name), "cannot click " + name);
		Program.Run(seconds);
	}

	public static void Drag(string name, string direction)
	{
		Assert.True(Program.Drag(name, direction), "cannot drag " + name);
		Program.Run(1);
	}

	public static void Set(string name, string value)
	{
		Assert.True(Program.Set(name, value), "cannot set " + name);
		Program.Run(1);
	}
}
