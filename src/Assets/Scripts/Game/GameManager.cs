/*
 * Loads and unloads the game's scenes additively and remembers which puzzle scene is open. Start
 * hooks volume updates to profile changes, loads the profiles and opens the landing scene. Maps,
 * per-scene game modes and bonus puzzles all go through LoadScene. LoadScene is a coroutine that
 * reports progress through AsyncLoadingEvent and then calls the caller's callback. ResourcePath
 * picks the layout asset that the layout getters load.
 */
using System;
using System.Collections;
using RoadTrip2017.Audio;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.Mahjong;
using RoadTrip2017.User;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace RoadTrip2017.Game
{
	public class GameManager : MonoBehaviour
	{
		[Inject] private UserSettings userSettings;
		[Inject] private PlayerProfiles playerProfiles;
		[Inject] private CacheSceneLevels cachedSceneLevels;
		[Inject] private SfxPlayer sfxPlayer;
		[Inject] private MusicPlayer musicPlayer;

		private string puzzleScene;
		private string map = "map";

		public event Action<float> AsyncLoadingEvent;

		public string Map { get { return map; } set { map = value; } }
		public string ResourcePath { get; set; }
		public bool IsPuzzleSkipped { get; set; }
		public bool IsFromLaunch { get; set; }

		public void Start()
		{
			// Subscribing before Load means a ProfileChangedEvent raised during loading already
			// applies the volumes.
			playerProfiles.ProfileChangedEvent += ApplyVolumes;
			playerProfiles.Load();
			LoadUnityScene("landing", null);
		}

		public void LoadUnityScene(string sceneName, Action onLoaded)
		{
			StartCoroutine(LoadScene(sceneName, onLoaded));
		}

		public void LoadMap(string mapName, Action onLoaded)
		{
			LoadUnityScene(mapName, onLoaded);
		}

		public void UnloadMap(string mapName)
		{
			SceneManager.UnloadSceneAsync(mapName);
		}

		public void LoadGameMode(string sceneName, Action onLoaded)
		{
			userSettings.CurrentSceneName = sceneName;
			// Cleared so both layout getters return null for a regular scene.
			ResourcePath = null;
			// The mode's enum name becomes the scene name in lower case: Mahjong loads the
			// "mahjong" scene.
			LoadPuzzleScene(cachedSceneLevels.GetGameMode(sceneName).ToString(), onLoaded);
		}

		public void LoadPuzzleMode(PuzzleMode mode, string resourcePath, Action onLoaded)
		{
			ResourcePath = resourcePath;
			LoadPuzzleScene(mode.ToString(), onLoaded);
		}

		public void UnloadPuzzleGame()
		{
			// Only the remembered puzzle scene is unloaded; a second call does nothing.
			if (puzzleScene != null)
			{
				SceneManager.UnloadSceneAsync(puzzleScene);
				puzzleScene = null;
			}
		}

		public BlockSlideLayout GetLayoutForBlockSlide()
		{
			return string.IsNullOrEmpty(ResourcePath) ? null : Resources.Load<BlockSlideLayout>(ResourcePath);
		}

		public TileLayout GetLayoutForMahjong()
		{
			return string.IsNullOrEmpty(ResourcePath) ? null : Resources.Load<TileLayout>(ResourcePath);
		}

		private void LoadPuzzleScene(string mode, Action onLoaded)
		{
			puzzleScene = mode.ToLower();
			LoadUnityScene(puzzleScene, onLoaded);
		}

		private IEnumerator LoadScene(string sceneName, Action onLoaded)
		{
			// Additive loading keeps the scenes that are already open loaded alongside the new
			// one.
			var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			while (!operation.isDone)
			{
				OnAsyncLoading(operation.progress);
				yield return null;
			}

			// The loop exits once done without reporting, so completion is sent explicitly as 1.
			OnAsyncLoading(1f);
			if (onLoaded != null)
			{
				onLoaded();
			}
		}

		private void OnAsyncLoading(float progress)
		{
			if (AsyncLoadingEvent != null)
			{
				AsyncLoadingEvent(progress);
			}
		}

		private void ApplyVolumes()
		{
			sfxPlayer.SetVolume(userSettings.ConvertToDb(userSettings.SfxVolume));
			musicPlayer.SetVolume(userSettings.ConvertToDb(userSettings.MusicVolume));
		}
	}
}
