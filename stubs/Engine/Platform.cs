// Stand-in for Unity's platform services: Debug, Application, SystemInfo, Screen, QualitySettings, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public interface ILogger
	{
		void LogFormat(LogType logType, string format, params object[] args);
	}

	public static class Debug
	{
		public static ILogger unityLogger { get; } = new Logger();

		public static void Log(object message) { unityLogger.LogFormat(LogType.Log, "{0}", message); }
		public static void LogFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Log, format, args); }
		public static void LogWarning(object message) { unityLogger.LogFormat(LogType.Warning, "{0}", message); }
		public static void LogError(object message) { unityLogger.LogFormat(LogType.Error, "{0}", message); }

		private class Logger : ILogger
		{
			public void LogFormat(LogType logType, string format, params object[] args)
			{
				Console.Error.WriteLine((logType == LogType.Log ? "" : logType + ": ") + string.Format(CultureInfo.InvariantCulture, format, args));
			}
		}
	}

	public static class Application
	{
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
		public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "RoadTrip2017");
		/// <summary>
		/// These are fixed values here, whereas Unity returns the version and identifier set in the
		/// player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.alrovia.roadtrip2017"; } }
		public static string unityVersion { get { return "2017.4"; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static void OpenURL(string url) { Debug.Log("[url] " + url); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		/// <summary>
		/// The change applies at once here, whereas Unity applies a resolution change only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		private static int level = 2;

		public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> prefs;
		private static string loadedFrom;

		private static string FileName { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key); return v is long || v is int ? Convert.ToInt32(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Get(key) as string ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Get(key) != null; }
		public static void DeleteKey(string key) { Set(key, null); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FileName, JsonConvert.SerializeObject(Prefs));
		}

		internal static void Reset()
		{
			prefs = null;
		}

		private static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null || loadedFrom != FileName)
				{
					loadedFrom = FileName;
					prefs = File.Exists(FileName) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FileName), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
				}
				return prefs;
			}
		}

		private static object Get(string key)
		{
			object value;
			return Prefs.TryGetValue(key, out value) ? value : null;
		}

		private static void Set(string key, object value)
		{
			Prefs.Remove(key);
			if (value != null)
			{
				prefs[key] = value;
			}
			// Every change is written to disk right away here, whereas Unity keeps changes in
			// memory until Save is called or the application quits.
			Save();
		}
	}
}
