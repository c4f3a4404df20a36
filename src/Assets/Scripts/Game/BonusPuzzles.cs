/*
 * Tracks which bonus puzzles, keyed by resource path, the current profile has played. The list is
 * stored as JSON in bonus.json in the profile's data folder. Every query first compares the cached
 * folder with the current one and reloads on a change, so switching profiles swaps the list; a
 * missing file gives an empty list. SetPlayed rewrites the file only when the path is new.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RoadTrip2017.User;
using Zenject;

namespace RoadTrip2017.Game
{
	public class BonusPuzzles
	{
		private const string FileName = "bonus.json";

		[Inject] private PlayerProfiles playerProfiles;

		private List<string> played = new List<string>();
		private string dataPath;

		public void Load()
		{
			dataPath = playerProfiles.GetPlayerProfileDataPath();
			var fileName = Path.Combine(dataPath, FileName);
			played = File.Exists(fileName) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(fileName)) : new List<string>();
		}

		public bool GetHasBeenPlayed(string resourcePath)
		{
			return GetPlayed().Contains(resourcePath);
		}

		public void SetPlayed(string resourcePath)
		{
			if (!GetPlayed().Contains(resourcePath))
			{
				played.Add(resourcePath);
				Directory.CreateDirectory(dataPath);
				File.WriteAllText(Path.Combine(dataPath, FileName), JsonConvert.SerializeObject(played));
			}
		}

		private List<string> GetPlayed()
		{
			if (dataPath != playerProfiles.GetPlayerProfileDataPath())
			{
				Load();
			}

			return played;
		}
	}
}
