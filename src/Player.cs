/*
 * Models one game participant, human or bot: board position, money, mood, free time, owned cards
 * kept in per-category decks, named integer variables and market lots. Cards arrive through
 * SetupStats or TakeCard and leave through RemoveCardWithID, which also removes the cards that
 * depend on them. UpdateBalance then rebuilds income, expense, assets, liabilities, time and the
 * giveCache flag set from every deck, and nearly every change ends by calling it. FixedUpdate
 * drives movement: Move sets a target, MoveEnd advances the cell and runs MonthlyUpdate on month
 * cells. Card conditions are strings evaluated by ConditionStringToBool, and messages to the human
 * go into GameManager's actionsQueue, with checkQueue toggled to let it run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Achievements;
using Assets.Scripts.Utils;

/// <summary>
/// Most members read GameManager.instance, UIManager.instance, SettingsManager,
/// StockManager.instance or LogManager.instance, so those must exist before a player is set up or
/// moved.
/// </summary>
public class Player : MonoBehaviour {
	/// <summary>
	/// Callback type with no arguments; the prepareCard field of this type is invoked last in
	/// MonthlyUpdate when it is set.
	/// </summary>
	public delegate void PrepareCard();
	public List<int> dicesCache = new List<int>();
	
	public bool isBot = false;
	public int cellIndex = 0;
	public int turnsPassed = 0;
	/// <summary>
	/// Backing field for cellsPassed; MoveEnd adds one to it for each cell stepped.
	/// </summary>
	private int _cellsPassed = 0;
	public int cellsPassed {
		get {
			return _cellsPassed;
		}
		// Any value that is a whole multiple of a year's cells (cellsInMonth times 12) clears
		// dreamPassedInThisYear, and so does 0. With 4 cells per month that happens at 48, 96, and
		// so on.
		set {
			if (value % (GameManager.instance.cellsInMonth * 12f) == 0) {
				dreamPassedInThisYear = false;
			}

			_cellsPassed = value;
		}
		
	}
	/// <summary>
	/// Whole years from the cell count, rounded down: with 4 cells per month, 50 cells give 1 year.
	/// </summary>
	public int yearsPassed {
		get {return Mathf.FloorToInt(cellsPassed / GameManager.instance.cellsInMonth / 12f);}
	}
	/// <summary>
	/// Builds text such as "1 year 3 months", joined by non-breaking spaces. The month part comes
	/// from MonthForCellIndex of the cells left after subtracting yearsPassed times the board
	/// length. It is left out when it is zero and at least one year has passed, so zero elapsed
	/// time still reads as "0 month".
	/// </summary>
	public string yearsPassedToString {
		get {
			string dateString = string.Empty;
			if (yearsPassed > 0) {
				dateString += yearsPassed + "\u00A0" + Localization.units.yearForValue(yearsPassed);
			}
			int monthsPassed = GameManager.instance.MonthForCellIndex(cellsPassed - yearsPassed * GameManager.instance.boardCells.Length);
			if (monthsPassed > 0 || yearsPassed == 0) {
				if (yearsPassed > 0) {
					dateString += "\u00A0";
				}
				dateString += monthsPassed + "\u00A0" + Localization.units.month;
			}
			return dateString;
		}
	}

	public string avatarName;
	
	public string title;
	public GameObject titleLabel;
	
	public string description;

	/// <summary>
	/// Inactive label objects for floating money text. FixedUpdate moves one at a time from this
	/// pool into animatedStringsBusy.
	/// </summary>
	public List<GameObject> animatedStringsPool;
	public List<GameObject> animatedStringsBusy = new List<GameObject>();
	/// <summary>
	/// Texts that MoneyEffect queues and FixedUpdate shows, oldest first.
	/// </summary>
	public List<string> animatedStringsQueue = new List<string>();
	/// <summary>
	/// FixedUpdate pushes a label only while this is false, and sets it to true after each push.
	/// </summary>
	public bool animatedStringJustPushed = false;
	
	/// <summary>
	/// Label colours: red for texts starting with "-", green for all others.
	/// </summary>
	[SerializeField] private UnityEngine.Color greenSumColor;
	[SerializeField] private UnityEngine.Color redSumColor;
	
	/// <summary>
	/// Changed only through MoneyOpValue, which adds with overflow-safe long arithmetic.
	/// </summary>
	private long _money = 0;
	/// <summary>
	/// One set per CardCategory, indexed by the enum's integer value. Awake creates them.
	/// </summary>
	public List<HashSet<Card>> decks;

	public Card dream;
	
	public Dictionary<int, Card> lastDropCards = new Dictionary<int, Card>();

	/// <summary>
	/// Lower-cased flag names from the give strings of owned cards. UpdateBalance clears and
	/// rebuilds it, and prefixes a flag with "!" while its card is still busy (business or
	/// education in progress).
	/// </summary>
	public HashSet<string> giveCache = new HashSet<string>();

	/// <summary>
	/// This player's own lots on the market. TurnBeginUpdate settles them or expires them.
	/// </summary>
	public List<MarketLot> lots = new List<MarketLot>();
	
	/// <summary>
	/// Synthetic card created in SetupStats. UpdateBalance sets its income to minus a share of
	/// total income, so it acts as a recurring expense.
	/// </summary>
	public Card basket;
	
	/// <summary>
	/// time, income, expense, active and passive are all recomputed from scratch by UpdateBalance.
	/// expense holds the sum of negative card incomes, so it is zero or below.
	/// </summary>
	public int time = 0;
	public int income = 0;
	public int expense = 0;

	public int active = 0;
	public int passive = 0;
	
	private int _mood = 0;
	/// <summary>
	/// Adds to the balance without sound, floating text or a balance refresh; a zero value is
	/// ignored.
	/// </summary>
	public void MoneyOpValue(long value) {
		if (value == 0) {return;}

		this._money = Helpers.SafeLongAddition(this._money, value);
	}

	/// <summary>
	/// Full money change: update the balance, show the effect, then recompute everything through
	/// UpdateBalance. Every call therefore rebuilds the whole balance.
	/// </summary>
	public void moneyOp(long value, bool sound = true) {
		MoneyOpValue(value);
		MoneyEffect(value, sound);
		UpdateBalance();
	}
	
	/// <summary>
	/// Effects apply only to humans and only for non-zero amounts. The "{0:n0}" format already puts
	/// "-" in front of negative values, so only positive ones get "+"; FixedUpdate picks the red
	/// colour from that leading "-".
	/// </summary>
	private void MoneyEffect(long value, bool sound) {
		if (sound && !isBot && value != 0) {
			if (sound && !isBot) {
				SoundManager.instance.PlayMoney();                
			}
			animatedStringsQueue.Add((value > 0 ? "+" : string.Empty) + string.Format("{0:n0}", value) + "\u00A0" + Localization.units.currency);
		}
	}
	
	/// <summary>
	/// Negative cash counts as bankrupt, whatever assets are owned.
	/// </summary>
	public bool isBankrupt {
		get {return this._money < 0;}
	}
	public long money {
		get {return this._money;}
	}
	/// <summary>
	/// Cash plus the sums locked in deposits. Deposit cards store the deposited amount as a
	/// negative price (see OpenLongDeposit), so -price adds it back.
	/// </summary>
	public long allMoney {
		get {
			int activeMoney = 0;
			foreach (Card card in this.decks[(int)CardCategory.Deposit]) {
				activeMoney += -card.price;
			}
			return this.money + activeMoney;
		}
	}
	
	/// <summary>
	/// The cashflow thresholds set a first level: the highest index i whose threshold is met gives
	/// level i+1. The money thresholds can then only raise it, because they require i &gt;= level.
	/// Example: cashflow thresholds [100, 500], money thresholds [1000, 5000]. Cashflow 200 gives
	/// level 1; money 6000 then raises it to 2, while money 2000 leaves it at 1.
	/// </summary>
	public int success {
		get {
			int level = 0;
			for (int i = SettingsManager.successCashflow.Count - 1; i >= 0; i--) {
				if (SettingsManager.successCashflow[i] <= cashflow) {
					level = i + 1;
					break;
				}
			}
			for (int i = SettingsManager.successMoney.Count - 1; i >= 0; i--) {
				if (SettingsManager.successMoney[i] <= money && i >= level) {
					level = i + 1;
					break;
				}
			}
			return level;
		}
	}
	
	public bool moodChanged = false;
	/// <summary>
	/// Every assignment sets moodChanged, and that makes the next MonthlyUpdate skip its drift
	/// toward the base mood. The stored value is clamped to 0..100.
	/// </summary>
	public int mood {
		get {return this._mood;}
		set {
			this.moodChanged = true;
			this._mood = Mathf.Clamp(value, 0, 100);
		}
	}
	/// <summary>
	/// Stored mood plus the bonusMood of every owned card, clamped to 0..moodMax. Conditions and
	/// TimeBonusByMood read this value, not mood.
	/// </summary>
	public int moodWithBonus {
		get {
			int mood = this.mood;
			foreach (Card card in this.cards) {
				if (card.bonusMood != 0) {
					mood += card.bonusMood;
				}
			}
			return Mathf.Clamp(mood, 0, SettingsManager.moodMax);
		}
	}
	
	/// <summary>
	/// Sum of incomeWithBonus over the Work deck.
	/// </summary>
	public int salary {
		get {
			int salary = 0;
			foreach (Card card in this.decks[(int)CardCategory.Work]) {
				salary += card.incomeWithBonus;
			}
			return salary;
		}
	}
	
	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, a player wins either through the whole dream set
	/// or through isWinnerMoney alone. The dream set is: the dream card is owned, allMoney reaches
	/// moneyForWin, time is at least timeFree, and cashflow &gt; -expense. That last test means
	/// income exceeds twice the expenses: with expense -1000, income must be above 2000.
	/// </summary>
	public bool isWinner {
		get {
			return this.dream != null && this.FindCard(this.dream.id) != null
				&& this.allMoney >= SettingsManager.moneyForWin
				&& this.time >= SettingsManager.timeFree
				&& this.cashflow > -this.expense || this.isWinnerMoney;
		}
	}

	public bool isWinnerMoney {
		get {
			// Cash plus the asset total that UpdateBalance last computed.
			return SettingsManager.totalMoneyForWin <= money + active;
		}
	}
	
	public bool dreamPassedInThisYear = false;

	/// <summary>
	/// A loan is possible when the card allows one and the largest affordable sum is at least the
	/// smallest sum needed to buy it.
	/// </summary>
	public bool canTakeLoanForCard (Card card) {
		return card.hasLoan && MaxAllowedLoanForCard(card) >= MinAllowedLoanForCard(card);
	}
	/// <summary>
	/// Builds a new set on each call, so callers such as MonthlyUpdate and RemoveCardsThatGivesVars
	/// can remove cards from the decks while iterating over it.
	/// </summary>
	public HashSet<Card> cards {
		get {
			HashSet<Card> fullDeck = new HashSet<Card>();
			foreach (HashSet<Card> deck in this.decks) {
				foreach (Card card in deck) {
					fullDeck.Add(card);
				}
			}
			return fullDeck;
		}
	}
	/// <summary>
	/// Exact lookup with no lower-casing, so the key must match the lower-cased form that
	/// UpdateBalance stores.
	/// </summary>
	public bool haveVarCache (string value) {
		return this.giveCache.Contains(value);
	}
	public bool isStudying (CardCategory category) {
		foreach (Card card in this.cards) {
			if (card.category == category && card.isEducationInProcess) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Income divided by the hours taken by income cards that cost time (negative time), truncated
	/// to an int. Example: income 3000 and two jobs with time -40 and -20 give 3000 / 60 = 50. With
	/// no such cards it returns 0 instead of dividing by zero.
	/// </summary>
	public int hourPrice {
		get {
			int hours = 0;
			foreach (Card card in this.cards) {
				if (card.income > 0 && card.time < 0) {
					hours += -card.time;
				}
			}
			if (hours > 0) {
				return (int)((float)this.income / hours);
			} else {
				return 0;
			}
		}
	}
	/// <summary>
	/// expense is zero or below, so this is the net monthly result.
	/// </summary>
	public int cashflow {
		get {
			return income + expense;
		}
	}
	public int kLastActionWork = 0;

	/// <summary>
	/// Set by Move and cleared by MoveEnd; FixedUpdate steps toward targetPosition only while it is
	/// true.
	/// </summary>
	private bool moving = false;
	public float speed = 3.0F;
	private Vector3 targetPosition;
	private Transform _transform;

	/// <summary>
	/// Velocity state that Vector3.SmoothDamp carries from frame to frame.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	public HashSet<Card> cardPerTurn;
	/// <summary>
	/// Invoked at the very end of MonthlyUpdate, after the balance snapshot.
	/// </summary>
	public PrepareCard prepareCard;

	/// <summary>
	/// The decks must exist before SetupStats, FindCard or any balance property is used.
	/// </summary>
	void Awake() {
		this.decks = CardsDeck.EmptyCardsDecks();
		this._transform = GetComponent<Transform>();
	}
	
	public static Player currentPlayer {
		get {
			return GameManager.instance.currentPlayerScript;
		}
	}
	
	/// <summary>
	/// Works on a Copy of the character card. The order matters: SetupStats sets cellIndex and
	/// creates the basket, SetupDescription may then replace an out-of-range cellIndex, and
	/// UpdateBalance needs the basket to exist.
	/// </summary>
	public void SetupFromCharacterCard(CharacterCard characterCard) {
		CharacterCard character = characterCard.Copy();
		SetupStats(character);
		SetupDescription(character);
		UpdateBalance();
	}
	
	/// <summary>
	/// An empty avatar name gets a random sprite name, an out-of-range cell gets a random board
	/// cell, and an empty dreamID gets a random card from the Dream category.
	/// </summary>
	private void SetupDescription(CharacterCard character) {
		this.title = character.title;
		this.avatarName = character.avatarName;
		this.description = character.description;
		List<Sprite> avatars = UIManager.instance.avatars;
		if (character.avatarName == string.Empty) {
			avatarName = avatars[UnityEngine.Random.Range(0, avatars.Count)].name;
		}
		if (this.cellIndex < 0 || this.cellIndex >= GameManager.instance.boardCells.Length) {
			this.cellIndex = UnityEngine.Random.Range(0, GameManager.instance.boardCells.Length);
		}
		if (character.dreamID == string.Empty) {
			this.dream = CardsDeck.instance.GetRandomCardInCategory(CardCategory.Dream);
		} else {
			this.dream = CardsDeck.instance.GetCardByID(character.dreamID);
		}
	}
	
	/// <summary>
	/// Named counters with lower-cased keys. Add and Set remove a key when its value becomes 0, so
	/// a missing key and zero mean the same.
	/// </summary>
	public Dictionary<string, int> variables = new Dictionary<string, int>();
	/// <summary>
	/// Resets the player to the character's starting state. It sets money, mood and variables,
	/// clears the flags and decks, rebuilds the decks from the card IDs, then adds the basket.
	/// </summary>
	public void SetupStats(CharacterCard character) {
		this.cellIndex = character.cellNumber;
		time = SettingsManager.timeFree;
		// Adds the difference so the result equals character.money: with 500 held and a starting
		// 2000, it adds 1500.
		this.MoneyOpValue(-this.money + character.money);	// Обход звука МАНИ
		// Drops any floating texts left over from earlier play.
		this.animatedStringsQueue.Clear();
		
		this.variables = character.variables;
		// A negative mood on the character means the configured base mood.
		if (character.mood < 0) {
			this.mood = SettingsManager.moodBase;
		} else {
			this.mood = character.mood;
		}
		
		this.giveCache.Clear();
		foreach (HashSet<Card> deck in decks) {
			deck.Clear();
		}
		
		// Unknown IDs are replaced by an empty card so the rest of the list still loads.
		foreach (string cardID in character.cardIDs) {
			Card sourceCard = CardsDeck.instance.GetCardByID(cardID);
			if (sourceCard == null) {
				sourceCard = CardsDeck.instance.GetEmptyCard();
			}
			Card card = sourceCard.DeepCopy();
			// A start card skips its delayed events: it takes the state of the last one at once,
			// and the list is emptied so MonthlyUpdate does not fire them again.
			if (card.delayed.Count > 0) {
				card.UpdateForDelayed(card.delayed[card.delayed.Count - 1]);
				card.delayed.Clear();
			}
			// Applies, in order, every upgrade whose need holds right now. giveCache was cleared
			// above and UpdateBalance has not run yet, so flag conditions find no flags here; only
			// month names and variable or stat comparisons can pass.
			for (int i = 0; i < card.upgrades.Count; i++) {
				BusinessUpgrade upgrade = card.upgrades[i];
				if (this.ConditionStringToBool(upgrade.need)) {
					card.upgradeLevel += 1;
					card.income = upgrade.income;
					card.time = upgrade.time;
					// Realty upgrades change basePrice; all other cards change price.
					if (card.isRealty) {
						card.basePrice = upgrade.price;
					} else {
						card.price = upgrade.price;
					}
					card.delayed.AddRange(upgrade.delayed); 
				}
			}
			this.decks[(int)card.category].Add(card);
		}

		// The basket has category Other but goes into the Black deck, because it is added by
		// explicit index and not by its category.
		basket = new Card("@basket");
		basket.category = CardCategory.Other;
		basket.SetTitleDict(Localization.DictionaryForKey("basketCardTitle"));
		basket.SetDescriptionDict(Localization.DictionaryForKey("basketCardDescription"));
		basket.bonusBasket = SettingsManager.basketDefaultPercent;
		this.decks[(int)CardCategory.Black].Add(this.basket);
	}

	/// <summary>
	/// Movement pauses while the UI is in the Menu state. SmoothDamp uses the frame's deltaTime as
	/// smoothing time and speed as maximum speed. MoveEnd fires within 0.15 units, measured in x
	/// and y only.
	/// </summary>
	private void FixedUpdate() {
		if (moving) {
			if (UIManager.instance.state != UIState.Menu) {
				_transform.localPosition = Vector3.SmoothDamp (_transform.localPosition, targetPosition, ref velocity, Time.deltaTime, speed);                
				if (Vector2.Distance(_transform.localPosition,targetPosition)<0.15f){ 
					MoveEnd();
				}
			}
		}
		
		// At most one floating label starts per tick, and only when a pooled object is free;
		// otherwise texts wait in the queue.
		if (!animatedStringJustPushed && animatedStringsQueue.Count > 0 && animatedStringsPool.Count > 0) {
			GameObject animatedString = animatedStringsPool[0];
			animatedStringsPool.RemoveAt(0);
			animatedStringsBusy.Add(animatedString);
			
			Text animatedText = animatedString.GetComponent<Text>();
			animatedText.text = animatedStringsQueue[0];
			animatedStringsQueue.RemoveAt(0);
			animatedStringJustPushed = true;
			animatedText.color = (animatedText.text.Substring(0,1) == "-") ? redSumColor : greenSumColor;
			animatedString.SetActive(true);
			animatedString.GetComponent<Animator>().Play("MoneyAnimation");
		}
	}
	
	/// <summary>
	/// Starts a one-cell step. cellIndex still names the old cell until MoveEnd, so the step sound
	/// is chosen from the cell being left.
	/// </summary>
	public void Move() {
		GameObject oldCell = GameManager.instance.boardCells[this.cellIndex];
		oldCell.GetComponent<BoardCell>().TurnLight(false);
		GameObject cell = GameManager.instance.NextCell(oldCell);
		targetPosition = cell.transform.localPosition;
		SoundManager.instance.PlayStep(this.cellIndex);
		moving = true;
	}
	
	/// <summary>
	/// Finishes a step. cellsPassed goes up (which may clear the yearly dream flag), the cell
	/// advances, and only the first player can request an autosave. A cell with an EventMonth
	/// component runs the monthly update. The action queue stays paused for cellDelay seconds.
	/// </summary>
	private void MoveEnd() {
		this.cellsPassed += 1;
		cellIndex = GameManager.instance.NextCellIndex(this.cellIndex);
		if (isFirst && SettingsManager.autosaveCells.Contains(cellIndex)) {
			GameManager.instance.needForAutosave = true;
		}
		EventMonth monthEvent = GameManager.instance.boardCells[cellIndex].GetComponent<EventMonth>();
		if (monthEvent != null) {
			MonthlyUpdate();
		}
		moving = false;
		GameManager.instance.checkQueue = false;
		// Invoke finds the method by its name string, so renaming EnableCheckQueue silently breaks
		// the resume.
		Invoke("EnableCheckQueue", SettingsManager.cellDelay);
	}
	
	public void EnableCheckQueue() {
		GameManager.instance.checkQueue = true;
	}
	
	/// <summary>
	/// Applies a card's effects and, in most cases, adds it to the decks. It works on a DeepCopy of
	/// the card. A card is stored only when no card with its ID is owned and its duration is not 0,
	/// yet the effects below also run for duplicates and duration-0 cards.
	/// </summary>
	public void TakeCard(Card takeCard, bool book = false) {
		Card card = takeCard.DeepCopy();
		if (card.holy) {
			card.price = 0;
		}
		if (this.FindCard(card.id) == null && card.duration != 0) {
			card.takedCellIndex = this.cellIndex;
			decks[(int)card.category].Add(card);
		}
		if (card.targets.Length > 0 && card.stockTrend != StockTrend.None) {
			StockManager.instance.StartTrend(card.targets, card.stockTrend, card.stockTrendFactor);
		}
		// Adds the salary bonus to current work cards. UpdateBalance later sets bonusSalary from
		// BonusForCard for work cards with non-zero income, replacing these sums.
		if (card.bonusSalary != 0) {
			foreach (Card workCard in this.decks[(int)CardCategory.Work]) {
				workCard.bonusSalary += card.bonusSalary;
			}
		}
		if (card.bonusBusiness != 0) {
			foreach (Card businessUnitCard in this.decks[(int)CardCategory.BusinessSmall]) {
				businessUnitCard.bonusBusiness += card.bonusBusiness;
			}
			foreach (Card businessUnitCard in this.decks[(int)CardCategory.BusinessMedium]) {
				businessUnitCard.bonusBusiness += card.bonusBusiness;
			}
			foreach (Card businessUnitCard in this.decks[(int)CardCategory.BusinessBig]) {
				businessUnitCard.bonusBusiness += card.bonusBusiness;
			}
		}
		// Taking a job sets both the after-fired and quit-job counters to 0, which removes them.
		if (card.isWork) {
			this.SetValueToVariableForKey(0, SettingsManager.kAfterFired);
			this.SetValueToVariableForKey(0, SettingsManager.kByeWork);
		}
		if (card.isRealty) {
			card.price = card.price;
			card.bonusRealty = StockManager.instance.realtyBonus;
			this.mood += SettingsManager.moodRealty;
		} else if (card.isBusiness) {
			this.mood += SettingsManager.moodBusiness;
		} else if (card.isEducational) {
			this.mood += SettingsManager.moodEducational;
		}
		// Order: give variables, then the card's action, then cascading removals, then a full
		// balance refresh. Only humans get a booking entry, placed at the front of the queue.
		this.ReadCustomVariables(card.give);
		card.action?.Invoke();
		this.RemoveCardsThatGivesVars(card.remove);
		UpdateBalance();
		if (book && card.book && !this.isBot) {
			GameManager.instance.actionsQueue.Insert(0, Bookkeeper.BookTaking(card));
			GameManager.instance.checkQueue = true;
		}

		MonoBehaviourSingleton<AchievementsManager>.Instance.CheckIncomingCard(card);
	}

	/// <summary>
	/// Only entries containing "=" are used. The key is the trimmed text before the first "=", and
	/// the number after it is added to the variable (0 if it fails to parse). Example: "debt=3"
	/// adds 3 and "debt=-2" subtracts 2. Entries without "=" are flags, which UpdateBalance puts
	/// into giveCache.
	/// </summary>
	public void ReadCustomVariables (string give) {
		List<string> giveArray = Helpers.SeparateString(give);
		foreach (string giveElement in giveArray) {
			if (giveElement.Contains("=")) {
				int charIndex = giveElement.IndexOf("=");
				string key = giveElement.Substring(0, charIndex).Trim();
				int value = 0;
				Int32.TryParse(giveElement.Substring(charIndex + 1), out value);
				this.AddValueToVariableForKey(value, key);
			}
		}
	}

	/// <summary>
	/// Removes every owned card whose give matches one of the comma-separated names. Blank or null
	/// input does nothing.
	/// </summary>
	public void RemoveCardsThatGivesVars (string searchVarsString) {
		if (searchVarsString == null || searchVarsString.Length == 0) {
			return;
		}

		var cardsToRemove = new List<Card>();
		var searchVars = searchVarsString
			.Split(',')
			.Select(x => x.Trim())
			.Where(x => !string.IsNullOrEmpty(x))
			.ToList();
		foreach (Card card in this.cards) {
			foreach(var searchVar in searchVars) {
				// A card matching two names is collected twice; the second RemoveCardWithID finds
				// no card and returns.
				if (card.IsCardGiveVar(searchVar))
					cardsToRemove.Add(card);
			}
		}
		foreach(var card in cardsToRemove) {
			RemoveCardWithID(card.id, true, true);
		}
	}
	
	/// <summary>
	/// Removes the first card with the ID from the deck of its category. Unless removeDepends is
	/// false or the card is a stock, it then recursively removes every non-loan card whose targets
	/// name this card or one of its give entries. Those cascaded removals are not booked. Example:
	/// removing a card that gives "store" also removes a card whose targets list "store".
	/// </summary>
	public void RemoveCardWithID(string cardID, bool book = false, bool removeDepends = true) {
		Card card = this.FindCard(cardID);
		if (card == null) {return;}
		this.decks[(int)card.category].Remove(card);
		if (removeDepends && !card.isStock) {
			foreach (Card depended in this.cards) {
				if (depended.targets.Length > 0 && !depended.isLoan) {
					bool independent = true;
					List<string> giveArray = Helpers.SeparateString(card.give);
					List<string> targetsArray = Helpers.SeparateString(depended.targets);
					// The card is removed when the flag ends false, i.e. when its targets name this
					// card or one of its given vars.
					independent = !targetsArray.Contains(card.id);
					// Give entries are compared only as whole entries of the targets list.
					if (targetsArray.Count >= 1) {
						foreach (string giveValue in giveArray) {
							foreach (string target in targetsArray) {
								if (target == giveValue) {
									independent = false;
									break;
								}
							}
						}
					}
					if (!independent) {
						this.RemoveCardWithID(depended.id, false, true);
					}
				}
			}
		}
		// Removing a higher-education card lowers its count variable, which a start card may
		// never have given.
		if (card.category == CardCategory.HighEducation) {
			// Tested as a substring of the give string, and skipped when removeDepends is false.
			if (removeDepends && card.give.Contains("вышка")) {
				this.AddValueToVariableForKey(-1, "вышка");
			}
		}
		// Booked removal of a business or realty card queues, at the front, the closing of the
		// first loan whose targets equals this card's ID.
		if (book && !card.isLoan && (card.isBusiness || card.isRealty)) {
			Card loanToClose = null;
			foreach (Card depended in this.decks[(int)CardCategory.Loan]) {
				if (depended.targets == card.id) {
					loanToClose = depended;
					break;
				}
			}
			if (loanToClose != null) {
				GameManager.instance.actionsQueue.Insert(0, new QueueItem(QueueItemType.CloseLoan, this, loanToClose));
			}
		}
		// A card that leaves the decks is also taken off the market.
		WithDrawLot(card);
		if (book && card.book && !this.isBot) {
			GameManager.instance.actionsQueue.Insert(0, Bookkeeper.BookRemoving(card));
			GameManager.instance.checkQueue = true;
		}
	}
	
	public void WithDrawLot (Card card) {
		MarketLot lot = this.LotForCardOnSale(card);
		if (lot != null) {
			this.lots.Remove(lot);
		}
	}
	
	/// <summary>
	/// Linear scan over all decks; returns the first card with the ID, or null.
	/// </summary>
	public Card FindCard (string searchCardID) {
		foreach (HashSet<Card> deck in this.decks) {
			foreach (Card card in deck) {
				if (card.id == searchCardID) {
					return card;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// For bots, stock cards are limited to the kinds AIManager accepts. Otherwise all of these
	/// must hold: the card is not owned or is reusable; its need holds with busy flags ignored; its
	/// shield does not hold, with busy "!" flags counting; and, if it has options, at least one
	/// option passes.
	/// </summary>
	public bool canGetACard (Card getCard) {
		if (isBot && getCard.category == CardCategory.Stock) {
			return AIManager.IsStockGoldSilverOrPIF(getCard);
		}

		bool notTook = this.FindCard(getCard.id) == null || getCard.reuse;
		bool readyToTakeFromMe = this.ConditionStringToBool(getCard.need);
		bool readyToDropToShield = getCard.shield.Length > 0 && this.ConditionStringToBool(getCard.shield, false);
		bool havePosibleOption = true;
		if (getCard.options.Count > 0) {
			havePosibleOption = false;
			foreach (CardOption option in getCard.options) {
				if (this.canGetACardOption(option)) {
					havePosibleOption = true;
					break;
				}
			}
		}
		if (readyToTakeFromMe && !readyToDropToShield && notTook) {
			if (havePosibleOption) {
				// apply card
				return true;
			}
		}
		// need re-roll
		return false;
	}
	
	public bool canGetACardOption(CardOption option) {
		return this.ConditionStringToBool(option.need) && !(option.shield.Length > 0 && this.ConditionStringToBool(option.shield, false));
	}
	
	/// <summary>
	/// Condition syntax: "," joins parts with AND, "/" joins them with OR, parentheses nest, and
	/// each leaf goes to hasVar. An empty or null condition is true. Splitting happens only at
	/// depth 0, each part is evaluated recursively, and the last part is evaluated when the final
	/// character is read.
	/// </summary>
	public bool ConditionStringToBool(string conditionString, bool checkForReadiness = true) {
		if (string.IsNullOrEmpty(conditionString)) {
			return true;
		}
		bool effectCondition = true;
		bool haveGroups = false;
		bool isOr = false;
		List<bool> groups = new List<bool>();
		StringBuilder group = new StringBuilder(32);
		// Parenthesis depth. The outermost "(" and ")" are not copied into the group, so "(a/b),c"
		// gives the parts "a/b" and "c".
		int depth = 0;
		conditionString = conditionString.Trim();
		for (int i = 0; i < conditionString.Length; i++) {
			char character = conditionString[i];
			switch (character) {
				case '(':
					if (depth > 0) {
						group.Append(character);
					}
					depth += 1;
					break;
				case ')':
					depth -= 1;
					if (depth > 0) {
						group.Append(character);
					}
					// A closing parenthesis as the last character ends the final part, just as a
					// final ordinary character does.
					if (i == conditionString.Length - 1) {
						if (!haveGroups) {
							effectCondition = this.hasVar(group.ToString(), checkForReadiness);
						} else {
							groups.Add(this.ConditionStringToBool(group.ToString(), checkForReadiness));
						}
					}
					break;
				case ',':
					if (depth == 0) {
						haveGroups = true;
						groups.Add(this.ConditionStringToBool(group.ToString(), checkForReadiness));
						// isOr keeps only the most recent top-level separator, so one operator
						// combines all the parts: "a,b/c" is read as a OR b OR c.
						isOr = false;
						group = new StringBuilder(32);
					} else {
						group.Append(character);
					}
					break;
				case '/':
					if (depth == 0) {
						haveGroups = true;
						groups.Add(this.ConditionStringToBool(group.ToString(), checkForReadiness));
						isOr = true;
						group = new StringBuilder(32);
					} else {
						group.Append(character);
					}
					break;
				default :
					group.Append(character);
					if (i == conditionString.Length - 1) {
						if (!haveGroups) {
							effectCondition = this.hasVar(group.ToString(), checkForReadiness);
						} else {
							groups.Add(this.ConditionStringToBool(group.ToString(), checkForReadiness));
						}
					}
					break;
			}
		}
		
		// Without any top-level separator, effectCondition already holds the single hasVar result.
		if (haveGroups && isOr) {
			effectCondition = false;
			foreach (bool condition in groups) {
				if (condition) {effectCondition = true;}
			}
		} else if (haveGroups && !isOr) {
			effectCondition = true;
			foreach (bool condition in groups) {
				if (!condition) {effectCondition = false;}
			}
		}
		return effectCondition;
	}
	
	/// <summary>
	/// A leaf is true when it equals the current month name. Otherwise, if it contains "&gt;",
	/// "&lt;" or "=" (checked in that order), the text before the operator names a value and the
	/// text after it is an integer, compared strictly. Otherwise it is a flag lookup. With
	/// checkForReadiness, only a ready flag counts; without it, a busy "!" flag also counts.
	/// </summary>
	private bool hasVar(string variable, bool checkForReadiness = false) {
		if (variable == Helpers.months[this.GetCurrentMonth()]) {
			return true;
		}
		string conditionType = null;
		if (variable.Contains(">")) {
			conditionType = ">";
		} else if (variable.Contains("<")) {
			conditionType = "<";
		} else if (variable.Contains("=")) {
			conditionType = "=";
		}
		if (conditionType == null) {
			if (checkForReadiness) {
				return this.giveCache.Contains(variable);
			} else {
				return this.giveCache.Contains(variable) || this.giveCache.Contains("!" + variable);
			}
		}
		int charIndex = variable.IndexOf(conditionType);
		string key = variable.Substring(0, charIndex).Trim();
		int value = 0;
		Int32.TryParse(variable.Substring(charIndex + 1), out value);
		// The variable value is replaced for built-in keys: money, income, expense, cashflow,
		// success, time, hour price, cell, years and mood (mood uses moodWithBonus). Example:
		// "money>1000" is true at 1500 and false at exactly 1000.
		long mutableValue = VariableValueForKey(key);
		if (key == SettingsManager.kMoney) {
			mutableValue = money;
		} else if (key == SettingsManager.kIncome) {
			mutableValue = income;
		} else if (key == SettingsManager.kExpense) {
			mutableValue = expense;
		} else if (key == SettingsManager.kCashflow) {
			mutableValue = cashflow;
		} else if (key == SettingsManager.kSuccess) {
			mutableValue = success;
		} else if (key == SettingsManager.kTime) {
			mutableValue = time;
		} else if (key == SettingsManager.kHourPrice) {
			mutableValue = hourPrice;
		} else if (key == SettingsManager.kCellIndex) {
			mutableValue = cellIndex;
		} else if (key == SettingsManager.kYearsPassed) {
			mutableValue = yearsPassed;
		} else if (key == SettingsManager.kMood) {
			mutableValue = moodWithBonus;
		}
		bool status = false;
		if (conditionType == ">") {
			status = mutableValue > value;
		} else if (conditionType == "<") {
			status = mutableValue < value;
		} else if (conditionType == "=") {
			status = mutableValue == value;
		}
		return status;
	}
	
	/// <summary>
	/// Recomputes all derived state from the decks in this order: stock prices, basket reset and
	/// description, flags, per-card totals, the mood time bonus, then the basket expense. It
	/// finishes by refreshing open UI views.
	/// </summary>
	public void UpdateBalance() {
		this.time = SettingsManager.timeFree;
		this.income = 0;
		this.expense = 0;
		this.active = 0;
		this.passive = 0;
		foreach (Card card in this.decks[(int)CardCategory.Stock]) {
			// Stock IDs carry a "#" suffix; the part before it is the market ID. IDs without "#",
			// or starting with it, keep their old price.
			int separatorIndex = card.id.IndexOf("#");
			if (separatorIndex <= 0) {continue;}
			string uniqueId = card.id.Substring(0, separatorIndex);
			int currentPrice = StockManager.instance.StockPriceForID(uniqueId);
			if (card.price != currentPrice) {
				card.price = currentPrice;
			}
		}
		// Zeroing the basket income first means the loop below adds nothing from the basket to
		// expense before its new size is set.
		this.basket.income = 0;
		this.basket.bonusBasket = SettingsManager.basketDefaultPercent;
		// The description dictionary has one entry per language key. Each entry gets a line for
		// the base percentage, then one for every card that adds a basket bonus.
		Dictionary<string, string> cardDescription = Localization.DictionaryForKey("basketCardDescription");
		List<string> cardDescriptionKeys = new List<string>(cardDescription.Keys);
		foreach (string key in cardDescriptionKeys) {
			cardDescription[key] = cardDescription[key] + "\n• " + this.basket.title + "\u00A0" + string.Format("{0:p0}", this.basket.bonusBasket);
		}
		// Cleared here, so flag conditions see only the cards present at the time of the last
		// rebuild.
		this.giveCache.Clear();
		foreach (Card card in this.cards) {
			if (card.bonusBasket != 0 && card != this.basket) {
				this.basket.bonusBasket += card.bonusBasket;
				cardDescriptionKeys = new List<string>(cardDescription.Keys);
				foreach (string key in cardDescriptionKeys) {
					cardDescription[key] = cardDescription[key] + "\n• " + card.title + "\u00A0" + string.Format("{0:p0}", card.bonusBasket);
				}
			}
			// Business cards still being built get no bonus; finished business cards and work
			// cards get theirs from BonusForCard.
			if (card.income != 0) {
				if (card.isBusiness) {
					if (card.isBusinessInProcess) {
						card.bonusBusiness = 0;
					} else {
						card.bonusBusiness = BonusForCard(card);
					}
				}
				if (card.isWork) {
					card.bonusSalary = BonusForCard(card);
				}
			}
			if (card.income > 0) {
				this.income = Helpers.SafeIntAddition(this.income, card.incomeWithBonus);
			} else if (card.income < 0) {
				this.expense = Helpers.SafeIntAddition(this.expense, card.incomeWithBonus);
			}
			// Stock assets use stockSum, negated for long positions and kept as is for short ones.
			// Other assets and liabilities add -price.
			if (card.isActive) {
				if (card.isStock) {
					long stockProfit = card.shortPosition ? card.stockSum : -card.stockSum;
					this.active = Helpers.SafeIntAddition(this.active, stockProfit);
				} else {
					this.active = Helpers.SafeIntAddition(this.active, -card.price);
				}
			} else if (card.isPassive) {
				this.passive = Helpers.SafeIntAddition(this.passive, -card.price);
			}
			// Card times are summed onto timeFree, so time-consuming cards have negative time.
			this.time += card.time;
			List<string> variables = Helpers.SeparateString(card.give);
			// Flags from busy cards are stored with a "!" prefix, which readiness checks do not
			// accept.
			bool isCardBusyOnTheNextMonth = card.isBusinessInProcess || card.isEducationInProcess;
			foreach (string variable in variables) {
				if (!variable.Contains("=")) {
					this.giveCache.Add((isCardBusyOnTheNextMonth ? "!" : string.Empty) + variable.ToLower());
				}
			}
		}
		this.time += TimeBonusByMood();
		this.basket.SetDescriptionDict(cardDescription);
		// Example: income 10000 and basket percentage 0.2 give 2000 after MoneyRound. If
		// basketMinSize is 3000, it becomes 3000, and expense falls by that amount.
		int baketSize = Helpers.MoneyRound(this.income * this.basket.bonusBasket);
		if (baketSize < SettingsManager.basketMinSize) {baketSize = SettingsManager.basketMinSize;}
		this.basket.income = -baketSize;
		this.expense = this.expense + this.basket.income;

		// The balance and fail views refresh only when they show this player; the other views
		// refresh when they are open.
		if (UIManager.instance.balanceView.player == this) {
			UIManager.instance.balanceView.UpdateUI(BalanceState.Undefined);
			UIManager.instance.failView.UpdateUI();
		}
		if (UIManager.instance.eventView.isOn) {
			UIManager.instance.eventView.UpdateUI();
		}
		if (UIManager.instance.educationView.isOn) {
			UIManager.instance.educationView.UpdateUI();
		}
		if (UIManager.instance.cardView.isOn) {
			UIManager.instance.cardView.UpdateUI();
		}
	}
	
	/// <summary>
	/// Runs when the player lands on a month cell. The order is: win check, time penalty, mood
	/// drift, then for each card upgrades, delayed events, duration and realty income. After that
	/// it applies the month's cashflow, records history and calls prepareCard. A win does not stop
	/// the rest of the update.
	/// </summary>
	public void MonthlyUpdate() {
		if (this.isWinner) {
			SoundManager.instance.PlayMessage();
			GameManager.instance.checkQueue = false;
			LogManager.instance.Message(Localization.StringForKey("logWin", null));
			if (this.isBot) {
				GameManager.instance.actionsQueue.Insert(0, new QueueItem(QueueItemType.Kick, Player.currentPlayer, null));
				GameManager.instance.NotificateGlobal(Localization.StringForKey("notificationBotWinTitle"), Helpers.StringWithVars(Localization.StringForKey("notificationBotWinText")));
			} else {
				UIManager.instance.ShowGameOver(true);
			}
		}
		if (time < 0) {
			// Negative time costs money in proportion to the time deficit, capped at timeMin.
			// Example: income 10000, basket 0.2, timeMin -20 and time -5 give 10000 × 0.8 / -20 ×
			// -5 = 2000 taken.
			int lockTime = Mathf.Clamp(time, SettingsManager.timeMin, 0);
			int penalty = (int)(income * (1 - basket.bonusBasket) / SettingsManager.timeMin * lockTime);
			moneyOp(-penalty);
			string penaltyStr = string.Format("{0:n0}", penalty) + "\u00A0" + Localization.units.currency;
			LogManager.instance.Message(Localization.StringForKey("logMonthlyPenalty"), new Dictionary<string, string>() {
				{"penalty", penaltyStr}
			});
		}
		// Reaching this branch means the flag was set by a mood assignment since the last month.
		if (moodChanged) {
			moodChanged = false;
			// пропускаем если меняли настроение
		} else {
			int moodBase = SettingsManager.moodBase;
			// Moves mood by moodMonthlyStep toward moodBase, snapping to the base when closer than
			// one step. With base 50 and step 10, mood 55 becomes 50 and mood 80 becomes 70.
			if (mood > moodBase) {
				if (mood - moodBase < SettingsManager.moodMonthlyStep) {
					mood = moodBase;
				} else {
					mood -= SettingsManager.moodMonthlyStep;
				}
			} else if (mood < moodBase) {
				if (moodBase - mood < SettingsManager.moodMonthlyStep) {
					mood = moodBase;
				} else {
					mood += SettingsManager.moodMonthlyStep;
				}
			}
			// The drift itself is no mood change: the next month drifts again.
			moodChanged = false;
		}

		// Building Upgrade
		foreach (Card card in this.cards) {
			// Each month only the next upgrade level can apply, and not while the business is
			// still being built. Its delay counts down only in months when its need holds, and it
			// applies when the delay reaches 0.
			if (card.upgradeLevel < card.upgrades.Count && !card.isBusinessInProcess) {
				BusinessUpgrade upgrade = card.upgrades[card.upgradeLevel];
				if (ConditionStringToBool(upgrade.need)) {
					if (upgrade.delay > 0) {
						upgrade.delay--;
					}
					if (upgrade.delay == 0) {
						// The changes are measured against the old values before the card is
						// overwritten. Realty price changes are scaled by realtyFactor and rounded
						// up to realtyRoundFactor.
						int incomeDelta = upgrade.income - card.income;
						int timeDelta = upgrade.time - card.time;
						int priceDelta = card.isRealty ? Helpers.MoneyCeil((card.basePrice - upgrade.price) * StockManager.instance.realtyFactor, SettingsManager.realtyRoundFactor) : card.price - upgrade.price;
						
						card.upgradeLevel += 1;
						card.income = upgrade.income;
						card.time = upgrade.time;
						if (card.isRealty) {
							card.basePrice = upgrade.price;
						} else {
							card.price = upgrade.price;
						}
						card.delayed.AddRange(upgrade.delayed); 
						string notification = Helpers.StringWithVars(Localization.StringForKey("notificationBusinessUpgradeText"), Helpers.VarsDictWithCard(card));
						if (incomeDelta != 0) {
							notification += Helpers.StringWithVars(Localization.StringForKey("notificationBusinessUpgradeTextIncome"), new Dictionary<string, string>() {
								{"incomeDelta", string.Format("{0:n0}", incomeDelta) + "\u00A0" + Localization.units.currency}
							});
						}
						if (timeDelta != 0) {
							notification += Helpers.StringWithVars(Localization.StringForKey("notificationBusinessUpgradeTextTime"), new Dictionary<string, string>() {
								{"timeDelta", timeDelta + "\u00A0" + Localization.units.time}
							});
						}
						if (priceDelta != 0) {
							notification += Helpers.StringWithVars(Localization.StringForKey("notificationBusinessUpgradeTextPrice"), new Dictionary<string, string>() {
								{"priceDelta", priceDelta.ToString("#,#", CultureInfo.InvariantCulture) + "\u00A0" + Localization.units.currency}
							});
						}
						Notificate(Localization.StringForKey("notificationBusinessUpgradeTitle"), notification);
						LogManager.instance.Message(Localization.StringForKey("logBusinessUpgrade"), Helpers.VarsDictWithCard(card));
						mood += SettingsManager.moodBusinessUpgrade;
					}
				}
			}

			// Delayed Event
			List<DelayedEvent> delayedCopy = new List<DelayedEvent>(card.delayed);
			// The loop runs over a copy, because events that come due are removed from
			// card.delayed inside it.
			foreach (DelayedEvent delayed in delayedCopy) {
				delayed.delay--;
				if (delayed.delay <= 0) {
					card.delayed.Remove(delayed);
					// A due event is removed in every case but takes effect only if chance is at
					// least a random number from 0 to 1, so a chance of 1 always fires.
					if (delayed.chance >= UnityEngine.Random.Range(0f, 1f)) {
						RemoveCardsThatGivesVars(delayed.remove);
						ReadCustomVariables(delayed.give);
						moneyOp(delayed.price);
						Card savedCard = card;
						Card newCard = card.DeepCopy();
						// Bots change the owned card at once. For humans, Bookkeeper entries go to
						// the queue front one by one; if any exist, only the copy newCard is
						// changed here and the owned card keeps its values. Otherwise the owned
						// card is changed.
						if (this.isBot) {
							savedCard.UpdateForDelayed(delayed);
							newCard = savedCard;
						} else {
							var queueItems = Bookkeeper.BookDelayed(newCard, delayed);
							foreach(QueueItem item in queueItems) {
								GameManager.instance.actionsQueue.Insert(0, item);
							}
							if (queueItems.Count > 0) {
								newCard.UpdateForDelayed(delayed);
							} else {
								savedCard.UpdateForDelayed(delayed);
								newCard = savedCard;
							}
						}
						if (newCard.isBusiness) {
							newCard.bonusBusiness = BonusForCard(newCard);
						}
						Dictionary<string, string> varsDict = new Dictionary<string, string>() {
							{ "oldIncome", string.Format("{0:n0}", savedCard.incomeWithBonus) + "\u00A0" + Localization.units.currency},
							{ "oldTime", string.Format("{0:n0}", savedCard.time) + "\u00A0" + Localization.units.time},
							{ "deltaIncome", string.Format("{0:n0}", newCard.incomeWithBonus - savedCard.incomeWithBonus) + "\u00A0" + Localization.units.currency},
							{ "deltaTime", string.Format("{0:n0}", newCard.time - savedCard.time) + "\u00A0" + Localization.units.time},
						};
						if (delayed.log.Length > 0) {
							LogManager.instance.Message(delayed.log, Helpers.VarsDictWithCard(newCard).MergeLeft(varsDict));
						}
						if (delayed.notification.Length > 0) {
							Notificate(newCard.title, Helpers.StringWithVars(delayed.notification, Helpers.VarsDictWithCard(newCard).MergeLeft(varsDict)));
						}
						if (delayed.targets.Length > 0 && delayed.trend != StockTrend.None) {
							StockManager.instance.StartTrend(delayed.targets, delayed.trend, delayed.trendFactor);
						}
					}
				}
			}
			
			// Card Duration
			if (card.duration > 0) {
				// Only positive durations count down. At 0 the card is removed with booking, and
				// the settlement below reads the removed card's values.
				card.duration--;
				if (card.duration == 0) {
					RemoveCardWithID(card.id, true, true);
					// A short position pays stockCount × (price − priceOriginal).
					if (card.shortPosition) {
						moneyOp(card.stockCount * -(card.priceOriginal - card.price));
						Notificate(Localization.StringForKey(CardCategory.Stock.ToString()) + "\u001C\u001C «" + card.title + "»", Helpers.StringWithVars(Localization.StringForKey("notificationStockSaledShort"), Helpers.VarsDictWithCard(card)));
						LogManager.instance.Message(Localization.StringForKey("logStockSaledShort"), Helpers.VarsDictWithCard(card));
					} else if (card.isLoan) {
						Notificate(card.title, Helpers.StringWithVars(Localization.StringForKey("notificationLoanClosed"), Helpers.VarsDictWithCard(card)));
						LogManager.instance.Message(Localization.StringForKey("logLoanClosedTotalInTime"), Helpers.VarsDictWithCard(card));
					} else if (card.isDeposit) {
						// A deposit returns its principal (-price) plus interest truncated to an
						// int. A 10000 deposit, stored as price -10000 at loanPercent 0.1, pays
						// 10000 and then 1000.
						moneyOp(-card.price);
						moneyOp((int)(-(float)card.price * card.loanPercent));
						Notificate(card.title, Helpers.StringWithVars(Localization.StringForKey("notificationDepositLongClosed"), Helpers.VarsDictWithCard(card)));
						LogManager.instance.Message(Localization.StringForKey("logDepositLongClosed"), Helpers.VarsDictWithCard(card));
					} else if (card.isEducational) {
						Notificate(card.title, Helpers.StringWithVars(Localization.StringForKey("educationClosed")));
						LogManager.instance.Message(Localization.StringForKey("educationClosedLog"));
					}
				}
			}

			// Realty Update
			bool buyedInThisMonth = GameManager.instance.MonthForCellIndex(cellIndex) == GameManager.instance.MonthForCellIndex(card.takedCellIndex);
			// Realty income follows the market realtyBonus once a year, in the month matching the
			// month of the cell where the card was taken. A notice appears only when the income
			// actually changes.
			if (card.isRealty && buyedInThisMonth) {
				if (card.income > 0) {
					int oldIncome = card.incomeWithBonus;
					card.bonusRealty = StockManager.instance.realtyBonus;
					if (oldIncome != card.incomeWithBonus) {
						Dictionary<string, string> varsDict = new Dictionary<string, string>() {
							{"oldIncome", string.Format("{0:n0}", oldIncome) + "\u00A0" + Localization.units.currency},
							{"deltaIncome", (card.incomeWithBonus - oldIncome > 0 ? "+" : string.Empty) + string.Format("{0:n0}", card.incomeWithBonus - oldIncome) + "\u00A0" + Localization.units.currency}
						};
						Notificate(card.title, Helpers.StringWithVars(Localization.StringForKey("notificationRealtyReload"), Helpers.VarsDictWithCard(card).MergeLeft(varsDict)));
					}
				}
			}
		}
		
		// Money
		if (cashflow > 0) {
			LogManager.instance.Message(Localization.StringForKey("logMonthlyIncome"));
		} else if (cashflow < 0) {
			LogManager.instance.Message(Localization.StringForKey("logMonthlyExpense"));
		}
		// Each moneyOp above already ran UpdateBalance, so this cashflow reflects the cards as
		// they stand after this month's upgrades, events and removals.
		moneyOp(cashflow);
		
		// Recorded after the cashflow is applied, so the history shows the balance at the end of
		// the month.
		MakeSnapForHistory();
		
		prepareCard?.Invoke();
	}
	
	/// <summary>
	/// Begins a player's turn. The first player moves the stock market one month, then every
	/// player's balance is rebuilt so stock prices are current. After that the player's lots are
	/// settled, and bots make their market and loan moves.
	/// </summary>
	public void TurnBeginUpdate() {
		if (isFirst) {
			StockManager.instance.MonthlyUpdate();
			foreach (GameObject player in GameManager.instance.players) {
				player.GetComponent<Player>().UpdateBalance();
			}
		}
		List<MarketLot> cleanup = new List<MarketLot>();
		// Runs backwards because SellLot removes lots from the list during the loop. An exception
		// inside one lot is logged, and the remaining lots still run.
		for (int i = lots.Count - 1; i > -1; i--) {
			try {
				MarketLot curLot = lots[i];
				int chance = (int)(Marketplace.ChanceForPrice(curLot.price, curLot.card) * 100);
				int random = Helpers.GetRandomNumber();
				Debug.Log(chance + " " + random);
				// Opportunity lots never sell by chance. A lot in transit was bought through
				// BuyLot and is settled here, which pays this player.
				bool saled = !curLot.isOpportunity && random <= chance;
				if (curLot.onTransit || saled) {
					SellLot(curLot);
					Notificate(
						Localization.StringForKey("notificationLotSaledTitle"),
						Helpers.StringWithVars(
							Localization.StringForKey("notificationLotSaledText"),
							Helpers.VarsDictWithLot(curLot)
						)
					);
					if (saled) {
						LogManager.instance.Message(Localization.StringForKey("logLotSaled"), Helpers.VarsDictWithLot(curLot));
					}
				} else {
					// Only opportunity lots lose lifetime. A lot is withdrawn when its lifetime is
					// exactly 0.
					if (curLot.isOpportunity) {
						curLot.lifetime -= 1;
					}
					if (curLot.lifetime == 0) {
						cleanup.Add(curLot);
						WithDrawLot(curLot.card);
						UIManager.instance.marketView.Setup(false);
						Notificate(
							Localization.StringForKey("notificationLotSaleOffTitle"),
							Helpers.StringWithVars(
								Localization.StringForKey("notificationLotSaleOffText"),
								Helpers.VarsDictWithLot(curLot)
							)
						);
					}
				}
			}
			catch {
				Debug.LogWarning("lot null");
			}
		}
		cleanup.ForEach(delegate(MarketLot lot) {
			lots.Remove(lot);
		});
		if (this.isBot) {
			MarketLot buyLot = AIManager.instance.ChooseMarketLotForBuying(Marketplace.instance.lots, this);
			if (buyLot != null) {
				BuyLot(buyLot);
			}
			Card loan = AIManager.instance.ChooseLoanForClosing(this);
			if (loan != null) {
				CloseLoan(loan, loan.duration);
			}
		}
	}
	/// <summary>
	/// Largest loan the current cashflow can carry. It scans the money steps from the top and
	/// returns the first sum whose monthly principal plus interest is strictly below cashflow, or 0
	/// if none is. Example: 120000 over 10 years at 0.12 costs 1000 + 1200 = 2200 a month, so
	/// cashflow must exceed 2200.
	/// </summary>
	public int MaxAllowedLoanForCard(Card card, int years = 0) {
		if (years == 0) {
			// Without a card or a positive card-specific limit, the global maximum term is used.
			years = card == null ? SettingsManager.loanYearsMax : (card.loanYearsMax <= 0 ? SettingsManager.loanYearsMax : card.loanYearsMax);
		}
		float percent = card == null ? SettingsManager.loanPercent : card.loanPercent;
		int sumMin = Helpers.MoneyCeil(card == null ? SettingsManager.loanSumMin : card.loanSumMin, SettingsManager.loanRoundFactor);
		int sumMax = Helpers.MoneyCeil(card == null ? SettingsManager.loanSumMax : card.loanSumMax, SettingsManager.loanRoundFactor);
		List<int> steps = Helpers.MoneySteps(sumMin, sumMax, SettingsManager.loanRoundFactor);
		int sumAllowed = 0;
		for (int i = steps.Count - 1; i >= 0; i--) {
			int sum = steps[i];
			int monthlyMain = Helpers.MoneyCeil((float)sum / years / 12, 1);
			int monthlyPercent = Helpers.MoneyCeil(sum * percent / 12, 1);
			int monthlySum = monthlyMain + monthlyPercent;
			if (cashflow > monthlySum) {
				sumAllowed = sum;
				break;
			} else {
				sumAllowed = 0;
			}
		}
		return sumAllowed;
	}
	/// <summary>
	/// Smallest loan needed to buy the card. With no card, it is the smallest step. With a card, it
	/// is the smallest step s where money + s covers -price, and -price itself if no step does.
	/// Example: money 3000, price -10000, steps 5000 and 10000 give 10000, because 8000 is short.
	/// </summary>
	public int MinAllowedLoanForCard(Card card, int years = 0) {
		if (years == 0) {
			years = card == null ? SettingsManager.loanYearsMax : (card.loanYearsMax <= 0 ? SettingsManager.loanYearsMax : card.loanYearsMax);
		}
		int sumMin = Helpers.MoneyCeil(card == null ? SettingsManager.loanSumMin : card.loanSumMin, SettingsManager.loanRoundFactor);
		int sumMax = Helpers.MoneyCeil(card == null ? SettingsManager.loanSumMax : card.loanSumMax, SettingsManager.loanRoundFactor);
		List<int> steps = Helpers.MoneySteps(sumMin, sumMax, SettingsManager.loanRoundFactor);
		int sumAllowed = card == null ? steps[steps.Count - 1] : -card.price;
		for (int i = 0; i < steps.Count; i++) {
			int sum = steps[i];
			if (card == null || money + sum >= -card.price) {
				sumAllowed = sum;
				break;
			}
		}
		return sumAllowed;
	}
	public Card TakeLoan(int sum, int years, Card card) {
		return this.TakeLoanMonths(sum, years * 12, card);
	}
	/// <summary>
	/// Rejects a non-positive sum or term by logging and returning null. Otherwise it adds the sum
	/// to money and takes a loan card with a random ID suffix.
	/// </summary>
	public Card TakeLoanMonths (long sum, int months, Card card) {
		if (sum <= 0 || months <= 0) {
			Debug.Log("TakeLoan error: sum=" + sum + " months=" + months + " card=" + card + " bot=" + this.isBot);
			Debug.Log("TakeLoan player money:" + money + " income:" + income + " expense:" + expense);
			return null;
		}
		Card loan = new Card();
		loan.category = CardCategory.Loan;
		float percent = SettingsManager.loanPercent;
		// A loan for a card uses the card's rate and stores its ID in targets; RemoveCardWithID
		// and HasLoanForCard find the loan through that link.
		if (card == null) {
			loan.id = "@loan_common#" + Helpers.RandomString(8);
			loan.SetTitleDict(Localization.DictionaryForKey("loanCommonCardTtile"));
		} else {
			percent = card.loanPercent;
			loan.targets = card.id;
			loan.id = "@loan_target#" + Helpers.RandomString(8);
			loan.SetTitleDict(card.GetTitleDict());
		}
		// sum / months is long integer division before rounding up, and interest is the annual
		// rate on the full sum divided by 12.
		int monthlyMain = Helpers.MoneyCeil((sum / months));
		int monthlyPercent = Helpers.MoneyCeil(sum * percent / 12);
		loan.duration = months;
		loan.loanMonthlyMain = monthlyMain;
		loan.loanMonthlyPercent = monthlyPercent;
		loan.loanPercent = percent;
		moneyOp(sum);
		TakeCard(loan, true);
		string sumStr = string.Format("{0:n0}", sum) + "\u00A0" + Localization.units.currency;
		LogManager.instance.Message(
			Localization.StringForKey("logLoanTaked"),
			Helpers.VarsDictWithCard(loan).MergeLeft(
				new Dictionary<string, string>() {
					{"sum", sumStr}
				}
			)
		);
		return loan;
	}
	/// <summary>
	/// Repays only principal: months × loanMonthlyMain. Example: 1000 a month, 24 months left,
	/// closing 6 pays 6000 and leaves 18. Repaying the full remaining term also removes the loan
	/// card.
	/// </summary>
	public void CloseLoan(Card loan, int months) {
		int monthlyMainSum = loan.loanMonthlyMain * months;
		moneyOp(-monthlyMainSum);
		if (months == loan.duration) {
			RemoveCardWithID(loan.id, true, true);
			string monthlyMainSumStr = string.Format("{0:n0}", monthlyMainSum) + "\u00A0" + Localization.units.currency;
			LogManager.instance.Message(
				Localization.StringForKey("logLoanClosedTotal"),
				Helpers.VarsDictWithCard(loan).MergeLeft(
					new Dictionary<string, string>() {
						{"sum", monthlyMainSumStr}
					}
				)
			);
		} else {
			string monthlyMainSumStr = string.Format("{0:n0}", monthlyMainSum) + "\u00A0" + Localization.units.currency;
			LogManager.instance.Message(
				Localization.StringForKey("logLoanClosedPartly"),
				Helpers.VarsDictWithCard(loan).MergeLeft(
					new Dictionary<string, string>() {
						{"sum", monthlyMainSumStr}
					}
				)
			);
		}
		loan.duration -= months;
		UpdateBalance();
	}
	/// <summary>
	/// Locks the sum for 12 months as a card with price -sum. On expiry MonthlyUpdate returns the
	/// principal plus loanPercent interest.
	/// </summary>
	public void OpenLongDeposit (int sum) {
		Card deposit = new Card();
		deposit.category = CardCategory.Deposit;
		deposit.id = "@deposit_long#" + Helpers.RandomString(8);
		deposit.SetTitleDict(Localization.DictionaryForKey("depositLongCardTitle"));
		deposit.price = -sum;
		deposit.duration = 12;
		deposit.loanPercent = SettingsManager.depositLongPercent;
		moneyOp(-sum);
		TakeCard(deposit, true);
		UpdateBalance();
		LogManager.instance.Message(Localization.StringForKey("logDepositLongOpened"), Helpers.VarsDictWithCard(deposit));
	}
	/// <summary>
	/// Early closing returns only the principal (-price), without interest.
	/// </summary>
	public void CloseLongDeposit (Card deposit) {
		moneyOp(-deposit.price);
		RemoveCardWithID(deposit.id, true, true);
		LogManager.instance.Message(Localization.StringForKey("logDepositLongClosedImmediately"), Helpers.VarsDictWithCard(deposit));
		UpdateBalance();
	}
	public void ShortDepositOperation (int sum) {
		Card shortDeposit = FindCard("@deposit_short");
		bool takeDeposit = false;
		if (shortDeposit == null) {
			shortDeposit = new Card();
			shortDeposit.category = CardCategory.Deposit;
			shortDeposit.id = "@deposit_short";
			shortDeposit.SetTitleDict(Localization.DictionaryForKey("depositShortCardTitle"));
			shortDeposit.loanPercent = SettingsManager.depositShortPercent;
			takeDeposit = true;
		}
		moneyOp(-sum);
		// The price is stored negative, so withdrawing exactly the balance (sum equal to price,
		// e.g. -5000 against -5000) removes the card.
		if (shortDeposit.price == sum) {
			RemoveCardWithID(shortDeposit.id, true, true);
		} else {
			shortDeposit.price = Helpers.SafeIntAddition(shortDeposit.price, -sum);
			shortDeposit.income = Helpers.MoneyFloor(shortDeposit.loanPercent * -shortDeposit.price / 12);
			if (takeDeposit) {
				TakeCard(shortDeposit, true);
			}
		}
		string sumString = string.Format("{0:n0}", Mathf.Abs(sum)) + "\u00A0" + Localization.units.currency;
		LogManager.instance.Message(
			Localization.StringForKey(sum > 0 ? "logDepositShortPlus" : "logDepositShortMinus"), 
			Helpers.VarsDictWithCard(shortDeposit).MergeLeft(
				new Dictionary<string, string>() {
					{"sum", sumString}
				}
			)
		);
		UpdateBalance();
	}
	/// <summary>
	/// Long positions credit count × -price and short positions credit count × (price −
	/// priceOriginal). Selling every share removes the card; otherwise the share count drops.
	/// </summary>
	public void SellStock (Card stock, int count) {
		if (stock.shortPosition) {
			moneyOp(count * -(stock.priceOriginal - stock.price));
		} else {
			moneyOp(count * -stock.price);
		}
		if (stock.stockCount - count == 0) {
			RemoveCardWithID(stock.id, true, true);
		} else {
			stock.stockCount -= count;
		}
		UpdateBalance();
	}
	public MarketLot LotForCardOnSale (Card card) {
		MarketLot curLot = null;
		foreach(MarketLot lot in lots) {
			if (lot.card == card) {
				curLot = lot;
				break;
			}
		}
		return curLot;
	}
	public void AddLotToMarket (MarketLot lot) {
		lots.Add(lot);
		LogManager.instance.Message(Localization.StringForKey("logLotSaleOn"), Helpers.VarsDictWithLot(lot));
	}
	public void RemoveLotFromMarket (MarketLot lot) {
		lots.Remove(lot);
		LogManager.instance.Message(Localization.StringForKey("logLotSaleOff"), Helpers.VarsDictWithLot(lot));
	}
	/// <summary>
	/// Credits the lot price. Selling a non-opportunity lot at a ratio of price to card cost of at
	/// least salePercentForMood raises mood: 12000 for a card priced -10000 is 1.2. Non-opportunity
	/// lots also give up the card.
	/// </summary>
	public void SellLot (MarketLot lot, bool notificateNow = false) {
		moneyOp(lot.price);
		lots.Remove(lot);
		if (!lot.isOpportunity && (float)lot.price / -lot.card.price >= SettingsManager.salePercentForMood) {
			mood += SettingsManager.moodSale;
		}
		if (!lot.isOpportunity) {
			RemoveCardWithID(lot.card.id, true, true);
		}
	}
	/// <summary>
	/// onTransit makes the seller's next TurnBeginUpdate settle the sale. Opportunity lots cost the
	/// lot price plus the card cost.
	/// </summary>
	public void BuyLot (MarketLot lot) {
		lot.onTransit = true;
		if (lot.isOpportunity) {
			moneyOp(-(lot.price + -lot.card.price));
		} else {
			moneyOp(-lot.price);
		}
		LogManager.instance.Message(
			Localization.StringForKey("logLotSaledWithBuyer"),
			Helpers.VarsDictWithLot(lot).MergeLeft(
				new Dictionary<string, string>() {
					{"buyer", this.title}
				}
			)
		);
		TakeCard(lot.card, true);
	}

	public void DropCard (Card card) {
		RemoveCardWithID(card.id, true, true);
		LogManager.instance.Message(Localization.StringForKey("cardDropped"), Helpers.VarsDictWithCard(card));
	}
	public void LeaveEducation (Card education) {
		RemoveCardWithID(education.id, true, true);
		LogManager.instance.Message(Localization.StringForKey("educationAbandoned"), Helpers.VarsDictWithCard(education));
	}
	/// <summary>
	/// Removes the job and its dependent cards, and adds attempsBackToWork to the after-fired
	/// counter. Humans also get a notice, a log entry and the firing or quitting money. Quitting by
	/// choice sets the counter that HasLeftWorkManually reads; TakeCard of a new job resets it.
	/// </summary>
	public void FireFromWork (Card work, bool manually, bool fired = true) {
		RemoveCardWithID(work.id, true, true);
		this.AddValueToVariableForKey(SettingsManager.attempsBackToWork, SettingsManager.kAfterFired);
		if (!isBot) {
			if (fired && work.priceFiredWork != 0) {
				SettingsManager.instance.notifEventIgnore = true;
				Notificate(
					Localization.StringForKey("notificationFireWorkTitle"),
					Helpers.StringWithVars(
						Localization.StringForKey("notificationFireWorkText"),
						Helpers.VarsDictWithCard(work)
					)
				);
				LogManager.instance.Message(
					Helpers.StringWithVars(Localization.StringForKey("fireWorkLog"), Helpers.VarsDictWithCard(work))
				);
				moneyOp(work.priceFiredWork);
			} else if (!fired && work.priceQuitWork != 0) {
				SettingsManager.instance.notifEventIgnore = true;
				Notificate(
					Localization.StringForKey("notificationQuitWorkTitle"),
					Helpers.StringWithVars(
						Localization.StringForKey("notificationQuitWorkText"),
						Helpers.VarsDictWithCard(work)
					)
				);
				LogManager.instance.Message(
					Helpers.StringWithVars(Localization.StringForKey("quitWorkLog"), Helpers.VarsDictWithCard(work))
				);
				moneyOp(work.priceQuitWork);
			}
		}
		if (manually) {
			this.mood += SettingsManager.moodResign;
			this.SetValueToVariableForKey(1, SettingsManager.kByeWork);
			LogManager.instance.Message(Localization.StringForKey("firedManually"), Helpers.VarsDictWithCard(work));
		} else {
			this.mood += SettingsManager.moodFired;
			LogManager.instance.Message(Localization.StringForKey("firedByEmployer"), Helpers.VarsDictWithCard(work));
		}
	}
	public bool HasLeftWorkManually () {
		return this.VariableValueForKey(SettingsManager.kByeWork) > 0;
	}
	
	public HashSet<Card> GetRealty () {
		HashSet<Card> realtyCards = new HashSet<Card>(this.decks[(int)CardCategory.RealtySmall]);
		realtyCards.UnionWith(this.decks[(int)CardCategory.RealtyMedium]);
		realtyCards.UnionWith(this.decks[(int)CardCategory.RealtyBig]);
		return realtyCards;
	}
	
	/// <summary>
	/// Returns the first card in the Work deck's set order, or null when there is no job.
	/// </summary>
	public Card GetWork () {
		foreach (Card card in this.decks[(int)CardCategory.Work]) {
			return card;
		}
		return null;
	}
	
	/// <summary>
	/// Only the three business categories are searched; any other category returns null.
	/// </summary>
	public Card GetStartedBusiness (CardCategory category) {
		if (category == CardCategory.BusinessSmall || category == CardCategory.BusinessMedium || category == CardCategory.BusinessBig) {
			foreach (Card card in this.decks[(int)category]) {
				if (card.income > 0) {
					return card;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// A card's own reject text is used when present. The queue is resumed afterwards.
	/// </summary>
	public void RejectCard (Card card) {
		string rejectLog = card.logReject;
		if (rejectLog.Length == 0) {
			if (card.isBusiness || card.isRealty) {
				rejectLog = Localization.StringForKey("logRejectedPurchase");
			} else {
				rejectLog = Localization.StringForKey("logRejectedOther");
			}
		}
		LogManager.instance.Message(rejectLog, Helpers.VarsDictWithCard(card));
		GameManager.instance.checkQueue = true;
	}
	
	/// <summary>
	/// Zero-based month from the cell: with 4 cells per month, cell 9 is month 2. hasVar uses it to
	/// index Helpers.months.
	/// </summary>
	public int GetCurrentMonth () {
		return this.cellIndex / SettingsManager.cellsCountInMonth;
	}
	
	public bool isFirst {
		get {return this == GameManager.instance.firstPlayer;}
	}

	/// <summary>
	/// Bots get no notices. Each notice goes to the queue front, so several notices sent in one
	/// pass come out in reverse order.
	/// </summary>
	public void Notificate(string title, string text) {
		if (this.isBot) { return; }
		QueueItem item = new QueueItem(QueueItemType.Notification, this, null);
		item.notificationTitle = title;
		item.notificationText = text;
		GameManager.instance.actionsQueue.Insert(0, item);
		GameManager.instance.checkQueue = true;
	}
	
	/// <summary>
	/// Sums bonusSalary for a job, or bonusBusiness for a business, over the cards that target it,
	/// with a floor of -1. Bonuses of -0.7 and -0.6 give -1.
	/// </summary>
	public float BonusForCard(Card card) {
		float bonus = 0;
		if (card.isWork) {
			foreach (Card cardWithBonus in this.BonusCardsForCard(card)) {
				bonus += cardWithBonus.bonusSalary;
			}
		} else if (card.isBusiness) {
			foreach (Card cardWithBonus in this.BonusCardsForCard(card)) {
				bonus += cardWithBonus.bonusBusiness;
			}
		}
		if (bonus < -1) {
			bonus = -1;
		}
		return bonus;
	}
	
	private HashSet<Card> BonusCardsForCard(Card card) {
		HashSet<Card> bonusCards = new HashSet<Card>();
		foreach (Card cardWithBonus in this.cards) {
			// Work and business cards are skipped, so their bonuses, which UpdateBalance rewrites,
			// never feed into each other.
			if (cardWithBonus.isBusiness || cardWithBonus.isWork) {	continue; }
			if (card.isBusiness && cardWithBonus.bonusBusiness != 0 && cardWithBonus.IsCardHaveTarget(card.id)) {
				bonusCards.Add(cardWithBonus);
			} else if (card.isWork && cardWithBonus.bonusSalary != 0 && cardWithBonus.IsCardHaveTarget(card.id)) {
				bonusCards.Add(cardWithBonus);
			}
		}
		return bonusCards;
	}
	
	/// <summary>
	/// Readiness is required, so a business plan that is still busy does not count.
	/// </summary>
	public bool hasBusinessPlan () {
		return this.hasVar(SettingsManager.businessPlanVar, true);
	}
	
	/// <summary>
	/// Money and time are clamped at zero before recording; income, expense and the totals are
	/// stored as they are.
	/// </summary>
	public void MakeSnapForHistory () {
		history.money.Add((long)Mathf.Clamp(money, 0, Mathf.Abs(money)));
		history.income.Add(income);
		history.expense.Add(expense);
		history.active.Add(active);
		history.passive.Add(passive);
		history.time.Add(Mathf.Clamp(time, 0, Mathf.Abs(time)));
	}
	
	public BalanceHistory history = new BalanceHistory();
	
	/// <summary>
	/// Thresholds are checked from highest to lowest, and the first one at or below moodWithBonus
	/// gives the bonus. Example: with thresholds 30 and 70, mood 80 gets the bonus for 70, mood 50
	/// gets the one for 30, and mood 20 gets 0.
	/// </summary>
	public int TimeBonusByMood() {
		int timeBonus = 0;
		List<int> bonusMoods = new List<int>(SettingsManager.moodTimeBonuses.Keys);
		bonusMoods.Sort(delegate(int a, int b) {
			return (-1) * a.CompareTo(b);
		});
		foreach (int bonusMood in bonusMoods) {
			if (this.moodWithBonus >= bonusMood) {
				timeBonus = SettingsManager.moodTimeBonuses[bonusMood];
				break;
			}
		}
		return timeBonus;
	}
	
	/// <summary>
	/// Lower-cases the key; a missing key reads as 0.
	/// </summary>
	public int VariableValueForKey(string variableKey) {
		variableKey = variableKey.ToLower();
		int value = 0;
		this.variables.TryGetValue(variableKey, out value);
		return value;
	}
	/// <summary>
	/// The mood key adjusts mood within 0..moodMax. Other keys are clamped to the variable range
	/// and removed when they reach 0: a value of 2 plus -2 deletes the key.
	/// </summary>
	public void AddValueToVariableForKey (int addValue, string variableKey) {
		variableKey = variableKey.ToLower();
		if (variableKey == SettingsManager.kMood) {
			this.mood += addValue;
			this.mood = Mathf.Clamp(this.mood, 0, SettingsManager.moodMax);
		} else {
			int value = 0;
			this.variables.TryGetValue(variableKey, out value);
			value += addValue;
			value = Mathf.Clamp(value, SettingsManager.variableValueMin, SettingsManager.variableValueMax);
			if (value == 0) {
				this.variables.Remove(variableKey);
			} else {
				this.variables[variableKey] = value;
			}
		}
	}
	/// <summary>
	/// Same rules as AddValueToVariableForKey, but the value is replaced instead of added to.
	/// </summary>
	public void SetValueToVariableForKey (int newValue, string variableKey) {
		variableKey = variableKey.ToLower();
		if (variableKey == SettingsManager.kMood) {
			this.mood = newValue;
			this.mood = Mathf.Clamp(this.mood, 0, SettingsManager.moodMax);
		} else {
			if (newValue == 0) {
				this.variables.Remove(variableKey);
			} else {
				this.variables[variableKey] = Mathf.Clamp(newValue, SettingsManager.variableValueMin, SettingsManager.variableValueMax);
			}
		}
	}
	
	/// <summary>
	/// True when any loan's targets equals the card's ID; null gives false.
	/// </summary>
	public bool HasLoanForCard (Card target) {
		bool hasLoanForCard = false;
		if (target == null) {
			return false;
		}
		foreach (Card card in this.decks[(int)CardCategory.Loan]) {
			if (card.targets != string.Empty && card.targets == target.id) {
				hasLoanForCard = true;
			}
		}
		return hasLoanForCard;
	}
}
