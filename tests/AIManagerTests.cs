/*
 * Tests the bots' choices in AIManager. One test lets only bots play for 300 seconds and reads the
 * log and their cards. The others make the human current player hold a set amount of money and a
 * monthly flow through Someone. They then ask AIManager directly about offers, market lots, loans,
 * stocks and courses, lowering the money with SetMoney to see each answer turn. Someone boots a
 * fresh game on every call, so no test leans on another's state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AIManagerTests
{
	// The current (human) player, with this much money and this monthly income (or expense).
	static Player Someone(long money, int income)
	{
		Harness.Boot();
		Harness.NewGame(false);
		Player player = Player.currentPlayer;
		player.MoneyOpValue(money - player.money);
		player.TakeCard(new Card("test_flow") { category = CardCategory.Other, income = income });
		return player;
	}

	static void SetMoney(Player player, long money)
	{
		player.MoneyOpValue(money - player.money);
	}

	/// <summary>
	/// Negative prices are costs, as throughout these tests; with reject true the bot may turn the
	/// card down, and the last check of the take-or-reject test shows that false makes it take even
	/// a card it cannot pay for.
	/// </summary>
	static Card Offer(string id, int price, int income = 0, int time = 0)
	{
		return new Card(id) { category = CardCategory.BusinessSmall, reject = true, price = price, income = income, time = time };
	}

	[Fact]
	public void BotsAlonePlayManyTurnsTakingAndRejectingCards()
	{
		Harness.Boot();
		Harness.NewGame(true, true);
		List<Player> bots = GameManager.instance.players.Select(p => p.GetComponent<Player>()).ToList();
		// The checks below need at least ten turns from each bot within this time and no caught
		// exception.
		Harness.Wait(300);
		Assert.Null(Headless.lastException);
		string log = LogManager.instance.text.text;
		foreach (Player bot in bots)
		{
			Assert.True(bot.turnsPassed >= 10, bot.title + " played " + bot.turnsPassed + " turns");
			Assert.True(bot.history.money.Count > 0);
		}
		// rejections and takings both show in the log
		string Before(string key) => Localization.StringForKey(key).Split('@')[1].Substring("player".Length);
		Assert.True(log.Contains(Before("logRejectedPurchase")) || log.Contains(Before("logRejectedOther")), log);
		Assert.True(bots.Any(b => b.cards.Any(c => c.takedCellIndex != 0 || c.isLoan || c.isStock)), log);
	}

	[Fact]
	public void TakeOrRejectFollowsMoneyLoanTimeAndCashflow()
	{
		// With 1000000 in hand, a 5000 buy with income 100 is taken, but not the same buy with
		// time -1000, nor an expense one more than the cashflow, nor one less than it at botRate
		// 0.5.
		Player player = Someone(1000000, 100000);
		var ai = AIManager.instance;
		Assert.True(ai.TakeOrRejectCard(Offer("a", -5000, 100), player));
		Assert.False(ai.TakeOrRejectCard(Offer("b", -5000, 100, -1000), player));
		Assert.False(ai.TakeOrRejectCard(Offer("c", -5000, -(player.cashflow + 1)), player));
		var expense = Offer("d", -5000, -(player.cashflow - 1));
		expense.botRate = 0.5f;
		Assert.False(ai.TakeOrRejectCard(expense, player));

		// 5000 cannot be paid from 1000, and this card offers no loan.
		SetMoney(player, 1000);
		Assert.False(ai.TakeOrRejectCard(Offer("e", -5000, 100), player));
		var withLoan = Offer("f", -20000, 100);
		withLoan.loanSumMin = 10000;
		withLoan.loanSumMax = 100000;
		// With 15000 in hand and a price of 20000, the bot must borrow between 10000 and 100000;
		// the check after it wants at least the month's expenses (reserve, with expense negative)
		// left once the 20000 is paid.
		SetMoney(player, 15000);
		int loans = player.decks[(int)CardCategory.Loan].Count, reserve = -player.expense;
		Assert.True(ai.TakeOrRejectCard(withLoan, player));
		// it borrows enough to keep a month of expenses after paying
		Assert.Equal(loans + 1, player.decks[(int)CardCategory.Loan].Count);
		Assert.True(player.money - 20000 >= reserve);
		var mustTake = Offer("g", -5000000);
		mustTake.reject = false;
		Assert.True(ai.TakeOrRejectCard(mustTake, player));
	}

	[Fact]
	public void LotLoanStockAndCourseWhenAffordableOnly()
	{
		Player player = Someone(1000000, 100000);
		var ai = AIManager.instance;
		Player other = null;
		// Each card is worth 10000 (price -10000). Among the lots of others, 6000 is the cheapest
		// and 12000 is over the value; the 1000 lot is the player's own, so cheap is the one
		// chosen.
		var dear = new MarketLot(Offer("lot1", -10000, 100), other, 9000, -1);
		var cheap = new MarketLot(Offer("lot2", -10000, 100), other, 6000, -1);
		var over = new MarketLot(Offer("lot3", -10000, 100), other, 12000, -1);
		var own = new MarketLot(Offer("lot4", -10000, 100), player, 1000, -1);
		var lots = new List<MarketLot> { dear, cheap, over, own };
		Assert.Same(cheap, ai.ChooseMarketLotForBuying(lots, player));

		player.TakeLoanMonths(12000, 12, null);
		Assert.Same(player.decks[(int)CardCategory.Loan].Single(), ai.ChooseLoanForClosing(player));

		Card gold = StockManager.instance.StockCardForID("золото");
		Assert.True(ai.StockCountForTaking(gold, player) > 0);
		Assert.Equal(0, ai.StockCountForTaking(StockManager.instance.realty, player));

		// The null entry must be passed over, not chosen.
		var courses = new List<Card> { null, Offer("course", -5000) };
		Assert.Same(courses[1], ai.ChooseEducationCard(CardCategory.Workshop, courses, player));

		// At 5000 nothing fits: the cheapest lot costs 6000 and the loan was 12000. For the course
		// the money then drops to 4000, because a 5000 course is still payable with 5000.
		SetMoney(player, 5000);
		Assert.Null(ai.ChooseMarketLotForBuying(lots, player));
		Assert.Null(ai.ChooseLoanForClosing(player));
		Assert.Equal(0, ai.StockCountForTaking(gold, player));
		SetMoney(player, 4000);
		Assert.Null(ai.ChooseEducationCard(CardCategory.Workshop, courses, player));
	}

	[Fact]
	public void BotInDebtShownAStockBuysNone()
	{
		// With -50000 in cash, the stock event shown to a bot must leave both its stock deck and
		// its money untouched.
		Player bot = Someone(-50000, 0);
		bot.isBot = true;
		UIManager.instance.ShowEvent(CardsDeck.instance.GetCardByID("золото"));
		Assert.Empty(bot.decks[(int)CardCategory.Stock]);
		Assert.Equal(-50000, bot.money);
	}

	[Fact]
	public void ChoicesFallBackWhenNothingIsAffordable()
	{
		// With a billion in hand and a million a month, stock income is not chosen, and the chosen
		// course type has a card the player can pay for.
		Player player = Someone(1000000000, 1000000);
		var ai = AIManager.instance;
		Assert.NotEqual(IncomeType.Stock, ai.ChooseIncomeType(player));
		CardCategory course = ai.ChooseEducationType(player);
		Assert.Contains(CardsDeck.instance.GetAllowedDeck(course, player), c => player.money >= -c.price);

		SetMoney(player, 0);
		// With nothing in hand and three million owed each month, each choice falls back: stock
		// income, small business and realty, and higher education.
		player.TakeCard(new Card("test_debt") { category = CardCategory.Other, income = -3000000 });
		Assert.Equal(IncomeType.Stock, ai.ChooseIncomeType(player));
		Assert.Equal(IncomeScale.Small, ai.ChooseBusinessScale(player));
		Assert.Equal(IncomeScale.Small, ai.ChooseRealtyScale(player));
		Assert.Equal(CardCategory.HighEducation, ai.ChooseEducationType(player));
	}
}
