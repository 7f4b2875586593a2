using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The languages the game offers and its texts in each, read from Resources/Languages.txt. The
/// texts in the code are English and serve as the keys; the first language of the table is
/// English.
/// </summary>
public static class Language
{
	static string[] languages;
	static Dictionary<string, string[]> translations;
	static int current;

	public static string[] Languages { get { Load(); return languages; } }

	public static string Current { get { return Languages[current]; } }

	public static IEnumerator Initialise()
	{
		Load();
		yield return null;
	}

	static void Load()
	{
		if (languages != null)
		{
			return;
		}

		translations = new Dictionary<string, string[]>();
		foreach (string line in Resources.Load<TextAsset>("Languages").text.Split('\n'))
		{
			if (line.Trim().Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			string[] cells = Array.ConvertAll(line.Split('|'), c => c.Trim());
			if (languages == null)
			{
				languages = cells;
			}
			else
			{
				translations[cells[0]] = cells;
			}
		}
	}

	/// <summary>
	/// The language of the device when the game offers it, English otherwise.
	/// </summary>
	public static string DefaultLanguage()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		string system = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
		return Array.IndexOf(Languages, system) >= 0 ? system : languages[0];
	}

	public static void SelectLanguage(string language)
	{
		int index = Array.IndexOf(Languages, language);
		if (index >= 0)
		{
			current = index;
		}
	}

	/// <summary>
	/// The text in the selected language, or the English text when it has no translation.
	/// </summary>
	public static string Translate(string text)
	{
		Load();
		string[] row;
		if (current > 0 && translations.TryGetValue(text, out row) && row.Length > current && row[current].Length > 0)
		{
			return row[current];
		}
		return text;
	}

	public static void Update(SpriteText label, string text)
	{
		label.Text = Translate(text);
	}
}
