// Stands in for I2 Localization (I2.Loc): terms from Resources/I2Languages.csv, the language kept in PlayerPrefs
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string term)
		{
			return LocalizationManager.GetTranslation(term);
		}
	}

	public static class LocalizationManager
	{
		private const string Key = "I2 Language";
		private static readonly List<string> names = new List<string>();
		private static readonly List<string> codes = new List<string>();
		private static Dictionary<string, List<string>> terms;

		public static string CurrentLanguageCode
		{
			get { return codes.ElementAtOrDefault(Current()) ?? ""; }
			set
			{
				Load();
				if (codes.Contains(value))
				{
					PlayerPrefs.SetString(Key, value);
				}
			}
		}

		public static string CurrentLanguage { get { return names.ElementAtOrDefault(Current()) ?? ""; } }
		public static string CurrentRegion { get { return After(CurrentLanguage, '(').TrimEnd(')'); } }
		public static string CurrentRegionCode { get { return After(CurrentLanguageCode, '-'); } }

		public static List<string> GetAllLanguages()
		{
			Load();
			return new List<string>(names);
		}

		public static string GetLanguageCode(string language)
		{
			Load();
			var i = names.IndexOf(language);
			return i < 0 ? "" : codes[i];
		}

		internal static string GetTranslation(string term)
		{
			List<string> row;
			var i = Current();
			if (terms.TryGetValue(term, out row) && i < row.Count && row[i] != "")
			{
				return row[i];
			}

			return term;
		}

		private static int Current()
		{
			Load();
			return Math.Max(codes.IndexOf(PlayerPrefs.GetString(Key, "")), 0);
		}

		private static string After(string text, char separator)
		{
			var i = text.IndexOf(separator);
			return i < 0 ? "" : text.Substring(i + 1);
		}

		internal static void Reset()
		{
			terms = null;
		}

		private static void Load()
		{
			if (terms != null)
			{
				return;
			}

			names.Clear();
			codes.Clear();
			terms = new Dictionary<string, List<string>>();
			var asset = Resources.Load<TextAsset>("I2Languages");
			var lines = asset == null ? new string[0] : asset.text.Split('\n');
			for (var i = 0; i < lines.Length; i++)
			{
				var row = Split(lines[i].TrimEnd('\r'));
				if (i == 0)
				{
					foreach (var column in row.Skip(1))
					{
						var open = column.IndexOf('[');
						names.Add(column.Substring(0, open).Trim());
						codes.Add(column.Substring(open + 1).TrimEnd(']', ' '));
					}
				}
				else if (row[0] != "")
				{
					terms[row[0]] = row.Skip(1).ToList();
				}
			}
		}

		private static List<string> Split(string line)
		{
			var row = new List<string>();
			var field = new StringBuilder();
			var quoted = false;
			var previous = ' ';
			foreach (var c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					if (quoted && previous == '"')
					{
						field.Append(c);
					}
				}
				else if (c == ',' && !quoted)
				{
					row.Add(field.ToString());
					field.Clear();
				}
				else
				{
					field.Append(c);
				}

				previous = c;
			}

			row.Add(field.ToString());
			return row;
		}
	}
}
