using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bots' decisions, each worked out from the bot's own state and recorded with AIDecision.
/// A bot plays carefully: it takes what its money (or a loan that Player allows) covers, what fits
/// its free time, and what keeps its cashflow from going below zero.
/// </summary>
public class AIManager : MonoBehaviour {
	public static AIManager instance;

	// The only stocks a bot buys, besides the mutual fund.
	const string goldID = "золото";
	const string silverID = "серебро";
	// Months of expenses a bot keeps aside before it buys stocks or pays a loan early; other
	// purchases leave one month.
	const int reserveMonths = 3;

	void Awake() {
		instance = this;
	}

	public static bool IsStockGoldSilverOrPIF(Card card) {
		string id = Helpers.idFromRandomString(card.id);
		return id == goldID || id == silverID || id == SettingsManager.mutualFundCardID;
	}

	// Money above the reserve; expense is negative.
	static long SpareMoney(Player player) {
		return player.money + (long)player.expense * reserveMonths;
	}

	static int LoanYears(Card card) {
		return card.loanYearsMax <= 0 ? SettingsManager.loanYearsMax : card.loanYearsMax;
	}

	/// <summary>
	/// The careful player's check: its money, or its money and a loan that Player allows (loanSum,
	/// the smallest step that does), pays the cost and leaves a month of expenses for the costs that
	/// it cannot refuse; the free time fits; and the cashflow stays at or above zero, or the card's
	/// botRate share of income, unless the card does not lower it.
	/// </summary>
	static bool Affordable(Card card, long cost, bool loanAllowed, Player player, AIDecision decision, out int loanSum) {
		long reserve = -player.expense;
		bool moneyEnough = cost <= 0 || player.money - cost >= reserve;
		loanSum = 0;
		if (!moneyEnough && loanAllowed && card.hasLoan) {
			foreach (int sum in Helpers.MoneySteps(card.loanSumMin, player.MaxAllowedLoanForCard(card), SettingsManager.loanRoundFactor)) {
				if (player.money + sum - cost >= reserve) {
					loanSum = sum;
					break;
				}
			}
		}
		int loanMonthly = loanSum == 0 ? 0 : Helpers.MoneyCeil(loanSum / (12 * LoanYears(card))) + Helpers.MoneyCeil(loanSum * card.loanPercent / 12);
		bool timeEnough = Mathf.Clamp(player.time, 0, 999) >= -card.time;
		int change = card.income - loanMonthly;
		int floor = Mathf.RoundToInt(card.botRate * player.income);
		bool cashflowKept = change >= 0 || player.cashflow + change >= floor;
		if (decision != null) {
			decision.Assert(moneyEnough || loanSum > 0, "money " + player.money + " and a loan of " + loanSum + " pay " + cost + " and leave " + reserve)
				.Assert(timeEnough, "free time " + player.time + " fits " + -card.time)
				.Assert(cashflowKept, "cashflow " + player.cashflow + " changed by " + change + " stays at or above " + floor);
		}
		return (moneyEnough || loanSum > 0) && timeEnough && cashflowKept;
	}

	static bool Affordable(Card card, long cost, bool loanAllowed, Player player, AIDecision decision) {
		int loanSum;
		return Affordable(card, cost, loanAllowed, player, decision, out loanSum);
	}

	// A random one of the cards that the bot can afford, or null. EducationView's list holds a null
	// before each subcategory.
	static Card PickAffordable(IEnumerable<Card> cards, bool loanAllowed, Player player) {
		List<Card> fits = new List<Card>();
		foreach (Card card in cards) {
			if (card != null && Affordable(card, -card.price, loanAllowed, player, null)) {
				fits.Add(card);
			}
		}
		return fits.Count == 0 ? null : fits[UnityEngine.Random.Range(0, fits.Count)];
	}

	List<IncomeScale> AffordableScales(IncomeType type, Player player, AIDecision decision) {
		List<IncomeScale> scales = new List<IncomeScale>();
		foreach (IncomeScale scale in Enum.GetValues(typeof(IncomeScale))) {
			CardCategory category = (CardCategory)Enum.Parse(typeof(CardCategory), type.ToString() + scale);
			bool fits = PickAffordable(CardsDeck.instance.GetAllowedDeck(category, player), true, player) != null;
			decision.Assert(fits, category + " has an allowed card that it can afford");
			if (fits) {
				scales.Add(scale);
			}
		}
		return scales;
	}

	/// <summary>
	/// Business or realty where some scale has a card that it can afford, else a stock (which it
	/// may decline at no cost).
	/// </summary>
	public IncomeType ChooseIncomeType(Player player) {
		AIDecision decision = new AIDecision(player).Begin("income type");
		List<IncomeType> types = new List<IncomeType>();
		foreach (IncomeType type in new IncomeType[] {IncomeType.Business, IncomeType.Realty}) {
			if (AffordableScales(type, player, decision).Count > 0) {
				types.Add(type);
			}
		}
		IncomeType chosen = types.Count > 0 ? types[UnityEngine.Random.Range(0, types.Count)] : IncomeType.Stock;
		decision.Note("chooses " + chosen);
		return decision.EndAndReturn(chosen);
	}

	public IncomeScale ChooseBusinessScale(Player player) {
		return ChooseScale(IncomeType.Business, player);
	}

	public IncomeScale ChooseRealtyScale(Player player) {
		return ChooseScale(IncomeType.Realty, player);
	}

	// A scale that it can afford; the small one, whose card it will then reject, when none.
	IncomeScale ChooseScale(IncomeType type, Player player) {
		AIDecision decision = new AIDecision(player).Begin(type + " scale");
		List<IncomeScale> scales = AffordableScales(type, player, decision);
		IncomeScale chosen = scales.Count > 0 ? scales[UnityEngine.Random.Range(0, scales.Count)] : IncomeScale.Small;
		decision.Note("chooses " + chosen);
		return decision.EndAndReturn(chosen);
	}

	/// <summary>
	/// A course that it is not taking yet and that has an allowed card it can pay for; else the
	/// first course it is not taking, where it will decline.
	/// </summary>
	public CardCategory ChooseEducationType(Player player) {
		AIDecision decision = new AIDecision(player).Begin("education type");
		List<CardCategory> free = new List<CardCategory>();
		List<CardCategory> fits = new List<CardCategory>();
		foreach (CardCategory category in new CardCategory[] {CardCategory.HighEducation, CardCategory.Workshop, CardCategory.TimeManagement}) {
			if (player.isStudying(category)) {
				continue;
			}
			free.Add(category);
			bool fit = PickAffordable(CardsDeck.instance.GetAllowedDeck(category, player), false, player) != null;
			decision.Assert(fit, category + " has an allowed course that it can afford");
			if (fit) {
				fits.Add(category);
			}
		}
		CardCategory chosen = fits.Count > 0 ? fits[UnityEngine.Random.Range(0, fits.Count)] : (free.Count > 0 ? free[0] : CardCategory.HighEducation);
		decision.Note("chooses " + chosen);
		return decision.EndAndReturn(chosen);
	}

	// Courses are paid at once, without a loan; null declines.
	public Card ChooseEducationCard(CardCategory category, List<Card> cards, Player player) {
		AIDecision decision = new AIDecision(player).Begin("education card " + category);
		Card chosen = PickAffordable(cards, false, player);
		decision.Assert(chosen != null, "a course that it can afford", "no course that it can afford");
		return decision.EndAndReturn(chosen);
	}

	public bool TakeOrRejectCard(Card card, Player player) {
		AIDecision decision = new AIDecision(player).Begin("take or reject " + card.id);
		if (!card.reject) {
			decision.True("the card cannot be rejected");
			return decision.EndAndReturn(true);
		}
		int loanSum;
		bool take = Affordable(card, -card.price, true, player, decision, out loanSum);
		if (take && loanSum > 0) {
			// It borrows the cushion too, so EventView.Ok, seeing the money there, borrows no more.
			player.TakeLoan(loanSum, LoanYears(card), card);
		}
		return decision.EndAndReturn(take);
	}

	/// <summary>
	/// Gold, silver or the fund for at most half its spare money, while its cashflow is not
	/// negative.
	/// </summary>
	public int StockCountForTaking(Card card, Player player) {
		AIDecision decision = new AIDecision(player).Begin("stock count " + card.id);
		int price = -StockManager.instance.StockPriceForID(card.id);
		long budget = SpareMoney(player) / 2;
		bool buys = IsStockGoldSilverOrPIF(card) && player.cashflow >= 0 && budget >= price;
		decision.Assert(buys, "half its spare money " + budget + " buys " + card.id + " at " + price);
		return decision.EndAndReturn(buys ? (int)(budget / price) : 0);
	}

	/// <summary>
	/// The lot furthest under its card's value among those that its money covers and that it may
	/// take; opportunities (priced above the card) and lots already bought are left.
	/// </summary>
	public MarketLot ChooseMarketLotForBuying(List<MarketLot> lots, Player player) {
		AIDecision decision = new AIDecision(player).Begin("market lot");
		MarketLot chosen = null;
		foreach (MarketLot lot in lots) {
			if (lot.seller == player || lot.onTransit || lot.isOpportunity || lot.card.options.Count > 0
				|| !player.canGetACard(lot.card) || player.HasLoanForCard(lot.card)) {
				continue;
			}
			bool cheap = lot.price < -lot.card.price;
			decision.Assert(cheap, lot.card.id + " at " + lot.price + " is under its value " + -lot.card.price);
			if (cheap && Affordable(lot.card, lot.price, false, player, decision)
				&& (chosen == null || (float)lot.price / -lot.card.price < (float)chosen.price / -chosen.card.price)) {
				chosen = lot;
			}
		}
		return decision.EndAndReturn(chosen);
	}

	// The loan with the biggest monthly payment whose rest its spare money covers; null keeps all.
	public Card ChooseLoanForClosing(Player player) {
		AIDecision decision = new AIDecision(player).Begin("loan closing");
		Card chosen = null;
		foreach (Card loan in player.decks[(int)CardCategory.Loan]) {
			long rest = (long)loan.loanMonthlyMain * loan.duration;
			bool covers = rest <= SpareMoney(player);
			decision.Assert(covers, "spare money covers the rest " + rest + " of " + loan.id);
			if (covers && (chosen == null || loan.income < chosen.income)) {
				chosen = loan;
			}
		}
		return decision.EndAndReturn(chosen);
	}
}
