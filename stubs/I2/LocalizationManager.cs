// Stand-in for I2 Localization (I2.Loc): one language source read from the game's terms file, the current language and term look-ups.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private const string LanguagePrefsKey = "Language";

		private static List<LanguageSource> _sources;

		/// <summary>
		/// Loaded on first use from GAME_LOCALIZATION_FILE, else Resources/I2Languages.tsv next to the
		/// program.
		/// </summary>
		public static List<LanguageSource> Sources
		{
			get
			{
				if (_sources == null)
				{
					var path = Environment.GetEnvironmentVariable("GAME_LOCALIZATION_FILE");
					if (string.IsNullOrEmpty(path))
					{
						path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.tsv");
					}
					_sources = new List<LanguageSource> { LanguageSource.Load(path) };
				}
				return _sources;
			}
		}

		/// <summary>The chosen code is kept in PlayerPrefs; with none, the source's first language.</summary>
		public static string CurrentLanguageCode
		{
			get
			{
				var codes = Sources[0].LanguageCodes;
				var saved = PlayerPrefs.HasKey(LanguagePrefsKey) ? PlayerPrefs.GetString(LanguagePrefsKey) : null;
				return codes.Contains(saved) ? saved : codes.Count > 0 ? codes[0] : string.Empty;
			}
			set
			{
				PlayerPrefs.SetString(LanguagePrefsKey, value);
			}
		}

		/// <summary>The term in the current language; null for an unknown term.</summary>
		public static string GetTermTranslation(string term)
		{
			var data = GetTermData(term);
			return data == null ? null : data.GetTranslation(Sources[0].GetLanguageIndexFromCode(CurrentLanguageCode));
		}

		public static TermData GetTermData(string term)
		{
			foreach (var source in Sources)
			{
				if (source.Terms.TryGetValue(term, out var data))
				{
					return data;
				}
			}
			return null;
		}
	}

	public class LanguageSource
	{
		public List<string> LanguageCodes = new List<string>();
		public Dictionary<string, TermData> Terms = new Dictionary<string, TermData>();

		/// <summary>Index of the language in the source, -1 if it has none with this code.</summary>
		public int GetLanguageIndexFromCode(string code)
		{
			return LanguageCodes.IndexOf(code);
		}

		/// <summary>
		/// Tab-separated: a header "Key, code, code..." and then one term a line, a text per
		/// language.
		/// </summary>
		internal static LanguageSource Load(string path)
		{
			var source = new LanguageSource();
			var lines = File.ReadAllLines(path);
			var header = lines[0].Split('\t');
			for (int i = 1; i < header.Length; i++)
			{
				source.LanguageCodes.Add(header[i]);
			}

			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Length == 0)
				{
					continue;
				}
				var cells = lines[i].Split('\t');
				var data = new TermData { Term = cells[0], Languages = new string[source.LanguageCodes.Count] };
				for (int j = 0; j < data.Languages.Length; j++)
				{
					data.Languages[j] = j + 1 < cells.Length ? cells[j + 1] : string.Empty;
				}
				source.Terms[data.Term] = data;
			}
			return source;
		}
	}

	public class TermData
	{
		public string Term;
		public string[] Languages;

		/// <summary>The text for a language index; null for an index the term does not have.</summary>
		public string GetTranslation(int languageIndex)
		{
			return languageIndex >= 0 && languageIndex < Languages.Length ? Languages[languageIndex] : null;
		}
	}
}
