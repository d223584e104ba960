/*
 * Holds a character's money, cell number, avatar, mood, dream id, card ids and named integer
 * variables, plus a localized title and description with "#language:key" placeholders. Copy gives
 * a copy whose list and variable dictionary can change independently.
 */
using System.Collections.Generic;

public class CharacterCard {
	Dictionary<string, string> _title = new Dictionary<string, string>();
	Dictionary<string, string> _description = new Dictionary<string, string>();
	public int money;
	public int cellNumber;
	public string avatarName = string.Empty;
	public int mood = -1;
	public string dreamID = string.Empty;
	public List<string> cardIDs = new List<string>();
	public Dictionary<string, int> variables = new Dictionary<string, int>();

	public CharacterCard() {}

	public void SetTitleDict(Dictionary<string, string> dict)
	{
		_title = dict;
	}

	public Dictionary<string, string> GetTitleDict()
	{
		return new Dictionary<string, string>(_title);
	}

	public string title
	{
		get
		{
            string text = null;
			// A missing key already leaves text null from TryGetValue, so only an empty entry
			// needs clearing; either way the result falls back to "#language:name".
			if (_title.TryGetValue(Localization.currentLanguage, out text) && text.Length == 0) {
				text = null;
			}
			if (text == null) {
				text = "#" + Localization.currentLanguage + ":name";
			}
			return text;
		}
	}

	public void SetDescriptionDict(Dictionary<string, string> dict)
	{
		_description = dict;
	}

	public Dictionary<string, string> GetDescriptionDict()
	{
		return new Dictionary<string, string>(_description);
	}

	public string description
	{
		get
		{
            string text = null;
			// Same rule as title, with "#language:description" as the placeholder.
			if (_description.TryGetValue(Localization.currentLanguage, out text) && text.Length == 0) {
				text = null;
			}
			if (text == null) {
				text = "#" + Localization.currentLanguage + ":description";
			}
			return text;
		}
	}

	/// <summary>
	/// variables and cardIDs are copied so the copy can change them alone; the title and
	/// description dictionaries stay shared.
	/// </summary>
	public CharacterCard Copy() {
		var copy = MemberwiseClone() as CharacterCard;
		copy.variables = new Dictionary<string, int>(variables);
        copy.cardIDs = new List<string>(cardIDs);
		return copy;
	}
}
