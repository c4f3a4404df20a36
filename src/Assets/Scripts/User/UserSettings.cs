/*
 * Stores player settings as indented JSON in settings.json under a given folder. Load first copies
 * a fresh default instance onto this one and then applies the file over it. As a result, anything
 * missing from the file takes the constructor's defaults rather than keeping earlier values. The
 * Replace setting makes the dialog list get swapped out rather than appended to.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace RoadTrip2017.User
{
	public class UserSettings
	{
		private const string FileName = "settings.json";
		private static readonly JsonSerializerSettings replace = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

		[JsonProperty] private List<string> openedDialogs = new List<string>();

		public string CurrentSceneName { get; set; }
		public float BonusMapContainer { get; set; }
		public bool IsBonusPuzzlesUnlocked { get; set; }
		[JsonIgnore] public int MaxSpecialItems { get { return 3; } }
		public float MusicVolume { get; set; }
		public float SfxVolume { get; set; }
		public bool IsPinchZoomEnabled { get; set; }
		public int GraphicsQuality { get; set; }
		public bool IsFullScreen { get; set; }

		public UserSettings()
		{
			MusicVolume = 1f;
			SfxVolume = 1f;
			IsPinchZoomEnabled = true;
		}

		public void Load(string path)
		{
			var fileName = Path.Combine(path, FileName);
			JsonConvert.PopulateObject(JsonConvert.SerializeObject(new UserSettings()), this, replace);
			if (File.Exists(fileName))
			{
				JsonConvert.PopulateObject(File.ReadAllText(fileName), this, replace);
			}
		}

		public void Save(string path)
		{
			Directory.CreateDirectory(path);
			File.WriteAllText(Path.Combine(path, FileName), JsonConvert.SerializeObject(this, Formatting.Indented));
		}

		public float ConvertToDb(float volume)
		{
			// Converts linear volume to decibels, floored at -80. A volume of 1 gives 0 dB and 0.5
			// gives about -6 dB. A volume of 0.0001 or lower, including 0 and negatives, gives -80
			// without a log being taken.
			return volume > 0f ? Mathf.Max(-80f, 20f * Mathf.Log10(volume)) : -80f;
		}

		public void SetIsFirstTimeDialogOpened(string dialogName)
		{
			if (!openedDialogs.Contains(dialogName))
			{
				openedDialogs.Add(dialogName);
			}
		}

		public bool GetIsFirstTimeDialogOpened(string dialogName)
		{
			return openedDialogs.Contains(dialogName);
		}
	}
}
