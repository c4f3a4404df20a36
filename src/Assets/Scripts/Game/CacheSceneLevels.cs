/*
 * Holds per-scene progress for the current profile: the next game mode, best score, best time and
 * special item count. Each level is read lazily from <scene>.json in the profile folder on first
 * access and then cached. The cache is emptied when the profile's data path changes. The setters
 * change memory only, so Save or OnGameModeComplete must run to persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RoadTrip2017.User;
using Zenject;

namespace RoadTrip2017.Game
{
	public class CacheSceneLevels
	{
		[Inject] private UserSettings userSettings;
		[Inject] private PlayerProfiles playerProfiles;

		private readonly Dictionary<string, SceneLevel> levels = new Dictionary<string, SceneLevel>();
		private string dataPath;

		private class SceneLevel
		{
			public GameMode GameMode;
			public int BestScore;
			public float BestTime;
			public int NumSpecialItems;
		}

		public GameMode GetGameMode(string sceneName) { return GetLevel(sceneName).GameMode; }
		public int GetBestScore(string sceneName) { return GetLevel(sceneName).BestScore; }
		public void SetBestScore(string sceneName, int score) { GetLevel(sceneName).BestScore = score; }
		public float GetBestTime(string sceneName) { return GetLevel(sceneName).BestTime; }
		public void SetBestTime(string sceneName, float time) { GetLevel(sceneName).BestTime = time; }
		public int GetNumSpecialItems(string sceneName) { return GetLevel(sceneName).NumSpecialItems; }
		public void SetNumSpecialItems(string sceneName, int count) { GetLevel(sceneName).NumSpecialItems = count; }

		public int GetTotalNumSpecialItems()
		{
			// Sums only the levels cached since the last profile change, not every file on disk.
			return GetLevels().Values.Sum(level => level.NumSpecialItems);
		}

		public int GetMaxSpecialItems()
		{
			// Uses the cached level count too: 3 per level with 4 cached levels gives 12.
			return userSettings.MaxSpecialItems * GetLevels().Count;
		}

		public void OnGameModeComplete(string sceneName, string path)
		{
			var level = GetLevel(sceneName);
			// Advances and wraps the mode: with two modes, BlockSlide (0) becomes Mahjong (1), and
			// Mahjong becomes (1+1)%2 = 0, BlockSlide.
			level.GameMode = (GameMode)(((int)level.GameMode + 1) % Enum.GetValues(typeof(GameMode)).Length);
			Save(sceneName, path);
		}

		public void Save(string sceneName, string path)
		{
			// Writes to the folder the caller passes, whereas loads read from the profile's data
			// path.
			Directory.CreateDirectory(path);
			File.WriteAllText(Path.Combine(path, sceneName + ".json"), JsonConvert.SerializeObject(GetLevel(sceneName)));
		}

		private Dictionary<string, SceneLevel> GetLevels()
		{
			var path = playerProfiles.GetPlayerProfileDataPath();
			if (path != dataPath)
			{
				levels.Clear();
				dataPath = path;
			}

			return levels;
		}

		private SceneLevel GetLevel(string sceneName)
		{
			SceneLevel level;
			// GetLevels refreshes dataPath, so the file name is built after that call.
			if (!GetLevels().TryGetValue(sceneName, out level))
			{
				var fileName = Path.Combine(dataPath, sceneName + ".json");
				// A missing file yields defaults: the first GameMode and zero score, time and
				// items.
				level = File.Exists(fileName) ? JsonConvert.DeserializeObject<SceneLevel>(File.ReadAllText(fileName)) : new SceneLevel();
				levels[sceneName] = level;
			}

			return level;
		}
	}
}
