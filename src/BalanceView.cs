/*
 * Builds the scrollable balance sheet for the current player. A tab or button picks a
 * BalanceState, UpdateUI hides every row under content, and one of four Setup methods refills it
 * with header, category and element rows taken from PoolObjects. The finance and time lists filter
 * the player's cards with IsCardForBalanceList and format each one through AddCardToBalanceList,
 * while tempCard and its per-state value in tempItems are merged in as an extra entry. Each
 * element row is set up from the bookkeeper's current mode: inert, draggable into the bookkeeper,
 * or a button that opens its card.
 */
using System.Collections.Generic;
using System;
using Assets.Scripts.Utils;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;

public class BalanceView : MonoBehaviour
{
	public Player player;

	public RectTransform content;

	[SerializeField]
	private RectTransform incomeRect;

	[SerializeField]
	private RectTransform expenseRect;

	[SerializeField]
	private RectTransform activeRect;

	[SerializeField]
	private RectTransform passiveRect;

	[SerializeField]
	private RectTransform timeRect;

	[SerializeField]
	private Sprite tabSelected;

	[SerializeField]
	private Sprite tabUnselected;

	[SerializeField]
	private List<Image> tabImages;

	[SerializeField]
	private RectTransform scrollRect;

	public Card tempCard;

	public FadeInOut fader;

	public BalanceState state = BalanceState.Common;

	/// <summary>
	/// Extra amount per state attributed to tempCard; a state with an entry adds it to that list's
	/// total and lists tempCard with this value, so an entry here needs tempCard set.
	/// </summary>
	public Dictionary<BalanceState, int> tempItems = new Dictionary<BalanceState, int>();

	/// <summary>
	/// True while the view is active and enabled and its fader is not fading out, so a view that is
	/// mid-hide already counts as off.
	/// </summary>
	public bool isOn { get { return isActiveAndEnabled && !fader.isFadingOut; } }

	public void Start()
	{
		if (UIManager.isHD)
		{
			setupRetinaTabs();
		}
	}

	private void setupRetinaTabs()
	{
		var tabSelectedRetina = UIManager.instance.GetImageByName(tabSelected.name + "@2x", UIManager.instance.uiKitImages);
		if (tabSelectedRetina != null)
		{
			tabSelected = tabSelectedRetina;
		}
		var tabUnselectedRetina = UIManager.instance.GetImageByName(tabUnselected.name + "@2x", UIManager.instance.uiKitImages);
		if (tabUnselectedRetina != null)
		{
			tabUnselected = tabUnselectedRetina;
		}
	}

	public void Show()
	{
		fader.FadeIn();
	}

	public void Hide()
	{
		fader.FadeOut();
	}

	//called from buttons
	public void UpdateUIFromButton(int buttonNumber)
	{
		// The button number is cast straight to BalanceState, so each button must pass the integer
		// value of its state.
		BalanceState newState = (BalanceState)buttonNumber;
		UpdateUI(newState);
	}

	/// <summary>
	/// Rows are not destroyed: every child of content is deactivated, and SetupBalanceList then
	/// parents new pooled rows under content.
	/// </summary>
	public void UpdateUI(BalanceState newState = BalanceState.Undefined)
	{
		var sections = new List<GameObject>();
		foreach (RectTransform child in content)
		{
			sections.Add(child.gameObject);
		}
		sections.ForEach(delegate (GameObject child)
		{
			child.SetActive(false);
		});

		// Resets the top offset of content so the rebuilt list starts from the top edge.
		content.offsetMax = new Vector2(content.offsetMax.x, 0);

		SetupBalanceList(newState);

		// On handheld devices the scroll area widens from 8 to 48 while the bookkeeper is in
		// removing mode.
		if (SystemInfo.deviceType == DeviceType.Handheld)
		{
			int scrollWidth = (UIManager.instance.bookKeeper.isRemoving ? 48 : 8);
			scrollRect.sizeDelta = new Vector2(scrollWidth, scrollRect.sizeDelta.y);
		}
	}

	private void SetupBalanceList(BalanceState newState)
	{
		// Undefined keeps the current state and tab sprites, so UpdateUI() with no argument
		// rebuilds the same list.
		if (newState != BalanceState.Undefined)
		{
			state = newState;

			foreach (Image im in tabImages)
			{
				im.sprite = tabUnselected;
			}
			// Tab images are indexed by state value minus one, so the first tab belongs to the
			// state with value 1.
			tabImages[(int) state - 1].sprite = tabSelected;
		}

		// The player is taken from GameManager once and then reused on later rebuilds.
		if (player == null) player = GameManager.instance.currentPlayerScript;

		if (state == BalanceState.Common)
		{
			SetupCommonList();
		}
		else if (state == BalanceState.Income || state == BalanceState.Expense || state == BalanceState.Active || state == BalanceState.Passive)
		{
			SetupFinanceList();
		}
		else if (state == BalanceState.Time)
		{
			SetupTimeList();
		}
		else if (state == BalanceState.Character)
		{
			SetupCharacterList();
		}
	}

	private string TitleForState(BalanceState _state)
	{
		// Indexed by the state's integer value, so this order has to follow BalanceState's values.
		string[] titles = new string[] { "?", "balance_common", "balance_income", "balance_expense", "balance_active", "balance_passive", "balance_time", "balance_character" };
		return Localization.StringForKey(titles[(int) _state]);
	}

	private void SetupCommonList()
	{
		OutputHeaderRow(player.title);

		OutputCategoryRow(TitleForState(BalanceState.Common));

		OutputElementRow(Localization.StringForKey("balance_money"), player.money, Localization.units.currency);

		//cashflow
		if (player.cashflow < 0)
		{
			// A negative cashflow gets its title, value and unit each prefixed with the ^R tag and
			// converted to rich text, so the value is formatted here and the string overload is
			// used.
			var cashflowTitle = Localization.RichStrFromTaggedStr("^R" + Localization.StringForKey("balance_cashflow"));
			var rowValue = Localization.RichStrFromTaggedStr("^R" + string.Format("{0:n0}", player.cashflow));
			var curreny = Localization.RichStrFromTaggedStr("^R" + Localization.units.currency);
			OutputElementRow(cashflowTitle, rowValue, curreny);
		}
		else
		{
			OutputElementRow(Localization.StringForKey("balance_cashflow"), player.cashflow,
			Localization.units.currency);
		}

		OutputElementRow(Localization.StringForKey("balance_income"), player.income, Localization.units.currency);
		OutputElementRow(Localization.StringForKey("balance_expense"), player.expense, Localization.units.currency);

		OutputElementRow(Localization.StringForKey("balance_active"), player.active, Localization.units.currency);
		OutputElementRow(Localization.StringForKey("balance_passive"), player.passive, Localization.units.currency);

		// Both clamps leave the value unchanged and the sign only picks the label: time -5 shows
		// as time needed -5, and time 12 as free time 12.
		if (player.time < 0)
		{
			OutputElementRow(Localization.StringForKey("balance_timeNeed"), Mathf.Clamp(player.time, -int.MaxValue, 0), Localization.units.time);
		}
		else
		{
			OutputElementRow(Localization.StringForKey("balance_timeFree"), Mathf.Clamp(player.time, 0, Mathf.Abs(player.time)), Localization.units.time);
		}

		OutputElementRow(Localization.StringForKey("balance_hourPrice"), player.hourPrice, Localization.units.hourPrice);

		OutputElementRow(Localization.StringForKey("balance_mood"), Localization.StringFromMood(player.mood), string.Empty);
		OutputElementRow(Localization.StringForKey("balance_year"), player.yearsPassedToString, string.Empty);
	}

	private void SetupFinanceList()
	{
		OutputHeaderRow(TitleForState(state));

		// Indexed by state value like the titles in TitleForState; the two leading zeros fill the
		// slots of states that never reach this method. E.g. Income with income 500 and
		// tempItems[Income] 200 gives a total of 700.
		int[] values = new int[] { 0, 0, player.income, player.expense, player.active, player.passive };
		int total = values[(int) state];
		if (tempItems.ContainsKey(state))
		{
			total += tempItems[state];
		}
		OutputElementRow(Localization.StringForKey("balance_total") + ":", total, Localization.units.currency);

		foreach (HashSet<Card> deck in player.decks)
		{
			// A deck's position in player.decks is taken as its CardCategory value.
			CardCategory category = (CardCategory) player.decks.IndexOf(deck);
			List<Card> subList = new List<Card>();
			foreach (Card card in deck)
			{
				if (IsCardForBalanceList(card, state))
				{
					subList.Add(card);
				}
			}
			// tempCard joins only the deck whose category matches its own, and only when the
			// current state has an entry in tempItems.
			if (tempItems.ContainsKey(state) && tempCard.category == category)
			{
				subList.Add(tempCard);
			}

			if (subList.Count > 0)
			{
				subList.Sort(delegate (Card a, Card b)
				{
					return a.title.CompareTo(b.title);
				});

				// Stocks are split into ordinary and short positions, each under its own heading
				// that appears only when it has cards; here every card, tempCard included, goes
				// through AddCardToBalanceList.
				if (category == CardCategory.Stock)
				{
					var normalPositions = new List<Card>();
					var shortPositions = new List<Card>();
					foreach (var card in subList)
					{
						if (card.shortPosition)
						{
							shortPositions.Add(card);
						}
						else
						{
							normalPositions.Add(card);
						}
					}

					if (normalPositions.Count > 0)
					{
						OutputCategoryRow(Localization.StringForKey(category.ToString()));
						foreach (var card in normalPositions)
						{
							AddCardToBalanceList(card, state);
						}
					}

					if (shortPositions.Count > 0)
					{
						OutputCategoryRow(Localization.StringForKey("ShortPosition"));
						foreach (var card in shortPositions)
						{
							AddCardToBalanceList(card, state);
						}
					}
				}
				else
				{
					OutputCategoryRow(Localization.StringForKey(category.ToString()));
					foreach (Card card in subList)
					{
						// Outside stocks, tempCard shows its tempItems value rather than the
						// amounts AddCardToBalanceList would read from the card.
						if (card == tempCard)
						{
							OutputElementRow(card.title, tempItems[state],
							                 Localization.units.currency, false, tempCard ,true);
						}
						else
						{
							AddCardToBalanceList(card, state);
						}
					}
				}
			}
		}
	}

	private void SetupTimeList()
	{
		OutputHeaderRow(TitleForState(BalanceState.Time));

		List<Card> activeCards = new List<Card>();
		List<Card> passiveCards = new List<Card>();
		foreach (Card card in player.cards)
		{
			if (IsCardForBalanceList(card, BalanceState.Time))
			{
				// The filter already drops cards with zero time, so each remaining card lands in
				// exactly one of the two lists.
				if (card.time > 0) activeCards.Add(card);

				if (card.time < 0) passiveCards.Add(card);
			}
		}

		// tempCard is sorted by the sign of its held value; a value of 0 adds it to neither list.
		if (tempItems.ContainsKey(state))
		{
			if (tempItems[state] > 0)
			{
				activeCards.Add(tempCard);
			}
			else if (tempItems[state] < 0)
			{
				passiveCards.Add(tempCard);
			}
		}
		{
			// The mood bonus is not added to free time; it is only listed as a row, under active
			// time when positive and under passive time when negative.
			int timeBonus = player.TimeBonusByMood();
			{
				int freeTime = player.time;
				// E.g. player.time 10 with a held value of -15 gives freeTime -5, shown as free
				// time 0 and time needed -5.
				if (tempItems.ContainsKey(state))
				{
					freeTime += tempItems[state];
				}
				// Free time never goes below 0. If the player is short of time, counting the held
				// card, the signed total is shown again as time needed.
				OutputElementRow(Localization.StringForKey("balance_timeFree") + ":",
				                 Mathf.Clamp(freeTime, 0, int.MaxValue), Localization.units.time);
				if (freeTime < 0)
				{
					OutputElementRow(Localization.StringForKey("balance_timeNeed") + ":",
					                 freeTime, Localization.units.time);
				}
				// Both time headings are output even when their lists are empty.
				OutputCategoryRow(Localization.StringForKey("balance_timeActive"));
				activeCards.Sort(delegate (Card a, Card b)
				                 {
					return a.title.CompareTo(b.title);
				});
				foreach (Card card in activeCards)
				{
					if (card == tempCard)
					{
						OutputElementRow(card.title, tempItems[state], Localization.units.time, false, tempCard, true);
					}
					else
					{
						AddCardToBalanceList(card, state);
					}
				}
				if (timeBonus > 0)
				{
					OutputElementRow(Localization.StringForKey("balance_moodGood"), timeBonus, Localization.units.time);
				}

				OutputCategoryRow(Localization.StringForKey("balance_timePassive"));
				passiveCards.Sort(delegate (Card a, Card b)
				                  {
					return a.title.CompareTo(b.title);
				});
				foreach (Card card in passiveCards)
				{
					if (card == tempCard)
					{
						OutputElementRow(card.title, tempItems[state], Localization.units.time, false, tempCard ,true);
					}
					else
					{
						AddCardToBalanceList(card, state);
					}
				}
				if (timeBonus < 0)
				{
					OutputElementRow(Localization.StringForKey("balance_moodBad"), timeBonus, Localization.units.time);
				}
			}
		}
	}

	private void SetupCharacterList()
	{
		Dictionary<string, string> dictValues = new Dictionary<string, string>
		{
			{"winMoney", string.Format("{0:n0}", SettingsManager.moneyForWin) + " " + Localization.units.currency},
			{"winTime", string.Format("{0:n0}", SettingsManager.timeFree) + " " + Localization.units.time}
		};

		// Each win condition gets the ^R tag while unmet and ^G once met: the dream card is owned,
		// allMoney reaches moneyForWin, cashflow exceeds minus expense, and time exceeds timeFree.
		// dictValues fills the winMoney and winTime placeholders of the localized texts.
		string dreamString = (player.FindCard(player.dream.id) == null ? "^R" : "^G") + player.dream.title;
		string moneyString = (player.allMoney < SettingsManager.moneyForWin ? "^R" : "^G")
		              + Helpers.StringWithVars(Localization.StringForKey("balance_winMoney"), dictValues);
		// E.g. with expense 1000, a cashflow of -1000 still gets ^R, while -999 gets ^G.
		string cashFlowString = (player.cashflow <= -player.expense ? "^R" : "^G") + Localization.StringForKey("balance_winCashflow");
		string timeString = (player.time <= SettingsManager.timeFree ? "^R" : "^G")
		                        + Helpers.StringWithVars(Localization.StringForKey("balance_winTime"), dictValues);

		OutputHeaderRow(TitleForState(BalanceState.Character));

		OutputCategoryRow(Localization.StringForKey("balance_winTitle"));
		// These rows show only their title and carry no card, so their 0 value and null unit are
		// never displayed.
		OutputElementRow(Localization.RichStrFromTaggedStr(dreamString), 0, null, true);
		OutputElementRow(Localization.RichStrFromTaggedStr(moneyString), 0, null, true);
		OutputElementRow(Localization.RichStrFromTaggedStr(cashFlowString), 0, null, true);
		OutputElementRow(Localization.RichStrFromTaggedStr(timeString), 0, null, true);

		foreach (HashSet<Card> deck in player.decks)
		{
			List<Card> subList = new List<Card>();
			foreach (Card card in deck)
			{
				// Only educational, people and dream cards are listed, grouped by deck, with a
				// heading only for non-empty decks.
				if (card.isEducational || card.isPeople || card.isDream)
				{
					subList.Add(card);
				}
			}
			if (subList.Count > 0)
			{
				CardCategory category = (CardCategory) player.decks.IndexOf(deck);
				OutputCategoryRow(Localization.StringForKey(category.ToString()));
				subList.Sort(delegate (Card a, Card b)
				                 {
					return a.title.CompareTo(b.title);
				});
				foreach (Card card in subList)
				{
					AddCardToBalanceList(card, BalanceState.Character);
				}
			}
		}
	}

	/// <summary>
	/// Decides which cards appear in a list; Common, Character and any other state match no card.
	/// </summary>
	public static bool IsCardForBalanceList(Card card, BalanceState balanceList)
	{
		switch (balanceList)
		{
		case BalanceState.Income:
			// Counts bonus-adjusted income, and also a business still in process whose first
			// delayed entry has positive income.
			return (card.incomeWithBonus > 0 || (card.isBusinessInProcess && card.delayed[0].income > 0));
		case BalanceState.Expense:
			// Uses the raw income, not the bonus-adjusted value that AddCardToBalanceList
			// displays.
			return (card.income < 0);
		case BalanceState.Active:
			return (card.isActive);
		case BalanceState.Passive:
			return (card.isPassive);
		case BalanceState.Time:
			return (card.time != 0);
		default:
			return false;
		}
	}

	private void AddCardToBalanceList(Card card, BalanceState balanceList)
	{
		string title = card.title;
		int time = card.time;
		int income = card.incomeWithBonus;
		int price = card.price;

		// Stocks are valued by stockSum in these rows instead of their price.
		if (card.isStock) price = card.stockSum; //for balance list only!

		switch (balanceList)
		{
		case BalanceState.Income:
			// A business in process shows 0 income and its remaining delay in months. The delay is
			// blurred with the emotional offset when the current player has no business plan and
			// the card is predictable with zero income, and with the rational offset otherwise.
			if (card.isBusinessInProcess)
			{
				income = 0; //only business plan string in card
				if (!Player.currentPlayer.hasBusinessPlan() && card.predictable && card.income == 0)
				{
					title += " (" + Helpers.BlurStringFromInt(card.delay, false, -SettingsManager.blurOffsetEmotional) + " " + Localization.units.month + ")";
				}
				else
				{
					title += " (" + Helpers.BlurStringFromInt(card.delay, false, -SettingsManager.blurOffsetRational) + " " + Localization.units.month + ")";
				}
			}
			OutputElementRow(title, income, Localization.units.currency, false, card, true);
			break;
		case BalanceState.Expense:
			// Only one suffix is added: the delay if positive, otherwise the duration if positive,
			// otherwise the basket bonus as a whole percentage.
			if (card.delay > 0)
			{
				title += " (" + card.delay + " " + Localization.units.month + ")";
			}
			else if (card.duration > 0)
			{
				title += " (" + card.duration + " " + Localization.units.month + ")";
			}
			else if (card.isBasket)
			{
				title += " (" + string.Format("{0:p0}",card.bonusBasket) + ")";
			}
			OutputElementRow(title, income, Localization.units.currency, false, card, true);
			break;
		case BalanceState.Active:
			// The title shows the original cost, stockCount times minus priceOriginal. A short
			// position also flips the price sign, so with stockSum 500 an ordinary position shows
			// -500 and a short one shows 500, followed by its duration.
			if (card.isStock)
			{
				title += " (" + string.Format("{0:n0}",card.stockCount * (-card.priceOriginal)) + " " + Localization.units.currency + ")";
				if (card.shortPosition)
				{
					price = -price;
					title += " (" + card.duration + " " + Localization.units.month + ")";
				}
			}
			else if (card.isRealty)
			{
				title += " (" + string.Format("{0:n0}",-card.priceOriginal) + " " + Localization.units.currency + ")";
			}
			// Asset and liability rows show the negated price, so a price of -3000 appears as
			// 3,000.
			OutputElementRow(title, -price, Localization.units.currency, false, card, true);
			break;
		case BalanceState.Passive:
			OutputElementRow(title, -price, Localization.units.currency, false, card, true);
			break;
		case BalanceState.Time:
			if (card.isEducationInProcess)
			{
				// An education in progress shows its remaining delay, and if it would add time its
				// value is shown as 0.
				if (card.time > 0) time = 0;
				title += " (" + card.delay + " " + Localization.units.month + ")";
			}
			else if (card.duration > 0)
			{
				title += " (" + card.duration + " " + Localization.units.month + ")";
			}
			OutputElementRow(title, time, Localization.units.time, false, card, true);
			break;
		case BalanceState.Character:
			if (card.isEducationInProcess)
			{
				title += " (" + card.delay + " " + Localization.units.month + ")";
			}
			// Character rows show only the title and open the card on click, but cannot be
			// dragged.
			OutputElementRow(title, 0, string.Empty, true, card);
			break;
		}
	}

	private void OutputHeaderRow(string headerText)
	{
		// Header and category rows come from the pool, get their text and are parented under
		// content without keeping their world position.
		GameObject newRow = PoolObjects.instance.GetObject("headerView");
		newRow.GetComponent<Text>().text = headerText;
		RectTransform rectNewRow = newRow.GetComponent<RectTransform>();
		rectNewRow.SetParent(content, false);
	}

	private void OutputCategoryRow(string categoryText)
	{
		GameObject newRow = PoolObjects.instance.GetObject("categoryView");
		newRow.GetComponent<Text>().text = categoryText;
		RectTransform rectNewRow = newRow.GetComponent<RectTransform>();
		rectNewRow.SetParent(content, false);
	}

	private void OutputElementRow(string elementText, long value, string unit, bool onlyTitle = false, Card openCard = null, bool draggable = false)
	{
		// Numbers get group separators and no decimals, e.g. 1234567 becomes "1,234,567" under an
		// English culture.
		OutputElementRow(elementText, string.Format("{0:n0}", value), unit, onlyTitle, openCard, draggable);
	}

	private void OutputElementRow(string elementText, string value, string unit, bool onlyTitle = false, Card openCard = null, bool draggable = false)
	{
		// Pooled element rows must carry BalanceRow, Draggable and Button components, with the
		// title Text on child 0 and the value Text on child 1; each row records the state of the
		// list that built it.
		GameObject newRow = PoolObjects.instance.GetObject("elementView");
		newRow.GetComponent<BalanceRow>().openCard = openCard;
		newRow.GetComponent<BalanceRow>().balanceSheet = state;
		RectTransform rectNewRow = newRow.GetComponent<RectTransform>();

		string formattedValue = string.Empty;

		rectNewRow.GetChild(0).GetComponent<Text>().text = elementText;
		// The unit is appended after a space only when it is not empty; title-only rows leave the
		// value text blank.
		if (!onlyTitle)
		{
			formattedValue = value;
			if (unit != string.Empty) formattedValue += " " + unit;
		}

		// Taking mode wins over removing mode, and its rows can be neither clicked nor dragged. In
		// removing mode only draggable rows become drag sources that report drops to the
		// bookkeeper. All other rows are buttons, clickable only when they have a card to open.
		if (UIManager.instance.bookKeeper.isTaking)
		{
			newRow.GetComponent<Draggable>().enabled = false;
			newRow.GetComponent<Button>().interactable = false;
			newRow.GetComponent<Button>().enabled = true;
		}
		else if (UIManager.instance.bookKeeper.isRemoving && draggable)
		{
			newRow.GetComponent<Draggable>().dropDelegate = UIManager.instance.bookKeeper.ItemDroppedInside;
			newRow.GetComponent<Draggable>().enabled = true;
			newRow.GetComponent<Button>().enabled = false;
		}
		else
		{
			newRow.GetComponent<Draggable>().enabled = false;
			newRow.GetComponent<Button>().interactable = (openCard != null);
			newRow.GetComponent<Button>().enabled = true;
		}

		rectNewRow.GetChild(1).GetComponent<Text>().text = formattedValue;
		rectNewRow.SetParent(content, false);
	}

	/// <summary>
	/// Returns the tab rect for Income, Expense, Active, Passive or Time, and null for any other
	/// state.
	/// </summary>
	public RectTransform RectOfButton(BalanceState state)
	{
		RectTransform target = null;
		switch (state)
		{
		case BalanceState.Income:
			target = incomeRect;
			break;
		case BalanceState.Expense:
			target = expenseRect;
			break;
		case BalanceState.Active:
			target = activeRect;
			break;
		case BalanceState.Passive:
			target = passiveRect;
			break;
		case BalanceState.Time:
			target = timeRect;
			break;
		default:
			break;
		}
		return target;
	}
}
