using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts of every key per language, read from Resources/Database/strings ({ "key": { "ru": ..., "en": ... } }).
/// </summary>
public static class Localization
{
	public static List<string> languages = new List<string>();
	public static LocalizedUnits units = new LocalizedUnits();

	private static Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();
	// Scene labels given as "#key", kept so a language change can redraw them
	private static Dictionary<Text, string> labels = new Dictionary<Text, string>();

	/// <summary>
	/// Follows the settings; "ru" (the settings' own default) while there is no SettingsManager.
	/// </summary>
	public static string currentLanguage
	{
		get { return SettingsManager.instance != null ? SettingsManager.instance.currentLanguage : "ru"; }
	}

	public static void LoadLocalization()
	{
		TextAsset raw = Resources.Load("Database/strings") as TextAsset;
		strings = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(raw.text);
		languages = strings.Values.SelectMany(texts => texts.Keys).Distinct().ToList();
	}

	/// <summary>
	/// The key's text in the given language (the current one when null); "#lang:key" when it has none.
	/// </summary>
	public static string StringForKey(string key, string language = null)
	{
		if (language == null) language = currentLanguage;
		Dictionary<string, string> texts;
		string text;
		if (strings.TryGetValue(key, out texts) && texts.TryGetValue(language, out text))
			return text;
		return "#" + language + ":" + key;
	}

	/// <summary>
	/// A copy of the key's texts in every language (empty for an unknown key).
	/// </summary>
	public static Dictionary<string, string> DictionaryForKey(string key)
	{
		Dictionary<string, string> texts;
		return strings.TryGetValue(key, out texts) ? new Dictionary<string, string>(texts) : new Dictionary<string, string>();
	}

	/// <summary>
	/// "^X" starts a run coloured with tag X's colour, up to the next tag or the end: "a^Rb" gives "a&lt;color=#FF0000&gt;b&lt;/color&gt;".
	/// </summary>
	public static string RichStrFromTaggedStr(string tagged)
	{
		string[] parts = tagged.Split('^');
		StringBuilder sb = new StringBuilder(parts[0]);
		for (int i = 1; i < parts.Length; i++)
		{
			if (parts[i].Length == 0) continue;
			sb.Append("<color=#" + SettingsManager.HexColorForTag(parts[i].Substring(0, 1)) + ">" + parts[i].Substring(1) + "</color>");
		}
		return sb.ToString();
	}

	/// <summary>
	/// Five equal bands of 0..moodMax, mood0 (lowest) to mood4; moodMax itself is in the top one.
	/// </summary>
	public static string StringFromMood(int mood)
	{
		int band = Mathf.Clamp(mood * 5 / SettingsManager.moodMax, 0, 4);
		return StringForKey("mood" + band);
	}

	/// <summary>
	/// Shows the current language on the scene's "#key" labels (found among the active Texts; the callers
	/// give no list) and, during a game, redraws the open views.
	/// </summary>
	public static void UpdateLanguageForAllItems(IEnumerable<Text> items = null)
	{
		foreach (Text text in Object.FindObjectsOfType<Text>())
		{
			if (!labels.ContainsKey(text) && text.text != null && text.text.Length > 1 && text.text[0] == '#')
				labels[text] = text.text.Substring(1);
		}
		foreach (Text text in labels.Keys.ToList())
		{
			if (text == null) labels.Remove(text);
			else text.text = StringForKey(labels[text]);
		}

		UIManager ui = UIManager.instance;
		if (ui == null || Player.currentPlayer == null) return;
		if (ui.balanceView.isOn) ui.balanceView.UpdateUI();
		if (ui.eventView.isOn) ui.eventView.UpdateUI();
		if (ui.cardView.isOn) ui.cardView.UpdateUI();
		if (ui.educationView.isOn) ui.educationView.UpdateUI();
		if (ui.bookKeeper.isOn) ui.bookKeeper.UpdateUI();
		if (ui.bankView.isOn) ui.bankView.UpdateUI();
		if (ui.failView.isOn) ui.failView.UpdateUI();
	}

	public class LocalizedUnits
	{
		public string currency { get { return StringForKey("unit_currency"); } }
		public string time { get { return StringForKey("unit_time"); } }
		public string month { get { return StringForKey("unit_month"); } }
		public string hourPrice { get { return StringForKey("unit_hourPrice"); } }
		public string monthPrice { get { return StringForKey("unit_monthPrice"); } }
		public string item { get { return StringForKey("unit_item"); } }

		/// <summary>
		/// unit_year holds the forms split by "|": three (Russian: 1, 2-4, 5-20 and 11-14) or two (one, many).
		/// </summary>
		public string yearForValue(int value)
		{
			string[] forms = StringForKey("unit_year").Split('|');
			int n = System.Math.Abs(value);
			if (forms.Length < 3)
				return n == 1 ? forms[0] : forms[forms.Length - 1];
			if (n % 100 >= 11 && n % 100 <= 14) return forms[2];
			if (n % 10 == 1) return forms[0];
			if (n % 10 >= 2 && n % 10 <= 4) return forms[1];
			return forms[2];
		}
	}
}
