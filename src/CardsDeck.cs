using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The card database (Resources/Database/cards.json, cards grouped by category name) and the
/// characters (characters.json), and the dealing of cards to the events. Cards whose id starts
/// with "@" are found by id only and never dealt: the empty card and the monthly work event's
/// cards.
/// </summary>
public class CardsDeck : MonoBehaviour {
	public static CardsDeck instance;

	public List<CharacterCard> characterCards = new List<CharacterCard>();
	private List<List<Card>> decks;
	private Dictionary<string, Card> cardsByID = new Dictionary<string, Card>();

	/// <summary>
	/// Loads in Awake, so the characters and dreams are there before any view asks for them.
	/// </summary>
	void Awake() {
		instance = this;
		decks = EmptyCardsDecks().ConvertAll(deck => new List<Card>());
		JSONObject cards = Load("cards");
		for (int i = 0; i < cards.list.Count; i++) {
			CardCategory category = (CardCategory)Enum.Parse(typeof(CardCategory), cards.keys[i]);
			foreach (JSONObject item in cards.list[i].list) {
				Card card = new Card();
				// The section's category, unless the card names its own (as "@fired" does).
				card.category = category;
				Fill(card, item);
				cardsByID[card.id] = card;
				if (!card.id.StartsWith("@")) {
					decks[(int)card.category].Add(card);
				}
			}
		}
		foreach (JSONObject item in Load("characters").list) {
			CharacterCard character = new CharacterCard();
			Fill(character, item);
			characterCards.Add(character);
		}
	}

	private static JSONObject Load(string name) {
		TextAsset text = Resources.Load("Database/" + name) as TextAsset;
		return new JSONObject(text.text, -2, false, false);
	}

	/// <summary>
	/// Sets each member that a key names: a field or a settable property, or a per-language text
	/// through its Set...Dict method ("title" calls SetTitleDict).
	/// </summary>
	private static void Fill(object target, JSONObject json) {
		Type type = target.GetType();
		for (int i = 0; i < json.list.Count; i++) {
			string key = json.keys[i];
			FieldInfo field = type.GetField(key);
			PropertyInfo property = type.GetProperty(key);
			if (field != null) {
				field.SetValue(target, Value(field.FieldType, json.list[i]));
			} else if (property != null && property.CanWrite) {
				property.SetValue(target, Value(property.PropertyType, json.list[i]));
			} else {
				MethodInfo setDict = type.GetMethod("Set" + char.ToUpper(key[0]) + key.Substring(1) + "Dict");
				if (setDict != null) {
					setDict.Invoke(target, new object[] { json.list[i].ToDictionary() });
				}
			}
		}
	}

	/// <summary>
	/// A number, flag, text or enum name; a list or a string-keyed dictionary of those; or an
	/// object (option, delayed event, upgrade) filled the same way.
	/// </summary>
	private static object Value(Type type, JSONObject json) {
		if (type == typeof(int)) return (int)json.i;
		if (type == typeof(float)) return json.f;
		if (type == typeof(bool)) return json.b;
		if (type == typeof(string)) return json.str;
		if (type.IsEnum) return Enum.Parse(type, json.str);
		object result = Activator.CreateInstance(type);
		if (result is IList) {
			foreach (JSONObject item in json.list) {
				((IList)result).Add(Value(type.GetGenericArguments()[0], item));
			}
		} else if (result is IDictionary) {
			for (int i = 0; i < json.list.Count; i++) {
				((IDictionary)result).Add(json.keys[i], Value(type.GetGenericArguments()[1], json.list[i]));
			}
		} else {
			Fill(result, json);
		}
		return result;
	}

	/// <summary>
	/// One empty set per category, so that decks[(int)category] is that category's set.
	/// </summary>
	public static List<HashSet<Card>> EmptyCardsDecks() {
		List<HashSet<Card>> empty = new List<HashSet<Card>>();
		foreach (CardCategory category in Enum.GetValues(typeof(CardCategory))) {
			empty.Add(new HashSet<Card>());
		}
		return empty;
	}

	public List<Card> GetDeck(CardCategory category) {
		return decks[(int)category];
	}

	/// <summary>
	/// The database's own card (callers copy it before changing it), or null for an unknown id.
	/// </summary>
	public Card GetCardByID(string id) {
		Card card;
		cardsByID.TryGetValue(id.ToLower(), out card);
		return card;
	}

	public Card GetEmptyCard() {
		return GetCardByID("@empty");
	}

	public List<Card> GetAllowedDeck(CardCategory category, Player player) {
		return GetDeck(category).FindAll(card => player.canGetACard(card));
	}

	/// <summary>
	/// Fills cardPerTurn at once, before the cell's ActivateEvent draws from it.
	/// </summary>
	public IEnumerator GetAllowedDeckProcess(CardCategory category, Player player) {
		player.cardPerTurn = new HashSet<Card>(GetAllowedDeck(category, player));
		yield break;
	}

	public Card GetRandomCardInCategory(CardCategory category) {
		return GetRandomCardInList(GetDeck(category));
	}

	public Card GetRandomCardInCategory(CardCategory category, Player player) {
		return GetRandomCardInList(GetAllowedDeck(category, player));
	}

	/// <summary>
	/// A pick weighted by each card's chance; the empty card for an empty list.
	/// </summary>
	public Card GetRandomCardInList(List<Card> cards) {
		if (cards.Count == 0) {
			return GetEmptyCard();
		}
		float total = 0;
		foreach (Card card in cards) {
			total += card.chance;
		}
		float pick = Random.Range(0f, total);
		foreach (Card card in cards) {
			pick -= card.chance;
			if (pick < 0) {
				return card;
			}
		}
		return cards[cards.Count - 1];
	}

	/// <summary>
	/// Any weekend card: the weekend cell asks with no player.
	/// </summary>
	public Card GetWeekendCard(Player player) {
		return GetRandomCardInCategory(CardCategory.Weekend);
	}

	/// <summary>
	/// The monthly work event for the current player's work card. By the settings' chances (in
	/// percent) the player is fired ("@fired", which EventView.Ok turns into FireFromWork of the card
	/// named in remove), gets a rise or a cut (a bonus card aimed at the job, kept until the job
	/// goes), or nothing happens. The month counter starts again either way. The month cell always
	/// asks to show the card: it waits in the game's queue, so the month card shown on the same
	/// landing is answered first.
	/// </summary>
	public void ActionWork(bool show) {
		Player player = Player.currentPlayer;
		Card work = player.GetWork();
		player.kLastActionWork = 0;
		int roll = Random.Range(0, 100);
		string id = null;
		if (roll < SettingsManager.chanceFired) {
			id = "@fired";
		} else if (roll < SettingsManager.chanceFired + SettingsManager.chanceUp) {
			id = "@workup";
		} else if (roll < SettingsManager.chanceFired + SettingsManager.chanceUp + SettingsManager.chanceDown) {
			id = "@workdown";
		}
		if (id == null) {
			return;
		}
		Card card = GetCardByID(id).DeepCopy();
		if (id == "@fired") {
			card.remove = work.id;
		} else {
			card.targets = work.id;
			// Unique, so that every rise or cut is kept beside the earlier ones.
			card.id += "#" + Helpers.RandomString(8);
		}
		GameManager.instance.actionsQueue.Add(new QueueItem(QueueItemType.Event, player, card));
	}
}
