/*
 * Checks the game's card data and rules through a full start-up: each test boots a fresh engine
 * with Harness, starts a game, then reads the shared CardsDeck.instance singleton and the players.
 * Static SettingsManager chances that a test changes are put back in a finally block, so later
 * tests see their usual values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CardsDeckTests
{
	static CardsDeck deck { get { return CardsDeck.instance; } }

	// The current human, made into the first character (a manager with a degree and a spouse).
	static Player Anna()
	{
		Player player = Player.currentPlayer;
		player.SetupFromCharacterCard(deck.characterCards[0]);
		return player;
	}

	[Fact]
	public void DatabaseLoadsAndEveryPlayerGetsOwnCharacter()
	{
		Harness.Boot();
		// Loan, Deposit and Black are exempt; every other category must hold at least one card.
		foreach (CardCategory category in Enum.GetValues(typeof(CardCategory)))
			if (category != CardCategory.Loan && category != CardCategory.Deposit && category != CardCategory.Black)
				Assert.True(deck.GetDeck(category).Count > 0, category.ToString());
		Assert.Contains(deck.GetDeck(CardCategory.Workshop), card => card.IsCardGiveVar(SettingsManager.businessPlanVar));

		// Three humans and a bot; four distinct titles then show that no two players got the same
		// character.
		Harness.NewGame(false, false, false, true);
		Assert.NotNull(StockManager.instance.StockCardForID(SettingsManager.realtyCardID));
		Assert.NotNull(StockManager.instance.StockCardForID(SettingsManager.mutualFundCardID));
		List<Player> players = GameManager.instance.players.Select(p => p.GetComponent<Player>()).ToList();
		Assert.Equal(4, players.Select(p => p.title).Distinct().Count());
		foreach (Player player in players) {
			Assert.NotNull(player.dream);
			Assert.True(player.cards.Count > 1 && player.variables.Count > 0);
			Assert.DoesNotContain(player.cards, card => card.id == "@empty");
		}
	}

	[Fact]
	public void RefusedCardsAreNotDealt()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Anna();
		// Shield: a job is held, so no other job is offered.
		Assert.Empty(deck.GetAllowedDeck(CardCategory.Work, player));
		// Need: the factory wants a business plan.
		List<Card> big = deck.GetAllowedDeck(CardCategory.BusinessBig, player);
		Assert.DoesNotContain(big, card => card.id == "factory");
		Assert.Contains(big, card => card.id == "hotel");
		// Held already: the spouse; the child needs one and is offered.
		var routine = deck.GetAllowedDeckProcess(CardCategory.People, player);
		// The routine fills player.cardPerTurn as it runs, so it must be driven to the end before
		// that set is read.
		while (routine.MoveNext()) { }
		Assert.Equal(new[] { "child" }, player.cardPerTurn.Select(card => card.id));
		// An empty list yields the "@empty" card rather than null.
		Assert.Equal("@empty", deck.GetRandomCardInList(new List<Card>()).id);
	}

	[Fact]
	public void MonthlyWorkEventComesAfterTheMonthCardAndBothPay()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Anna();
		Card work = player.GetWork(), bonus = deck.GetCardByID("bonus");
		EventView view = UIManager.instance.eventView;
		EventMonth month = Harness.Find<EventMonth>();
		int fired = SettingsManager.chanceFired, up = SettingsManager.chanceUp;
		try {
			// Two rises (both kept: the salary gains 10% twice), then the job is lost with its pay.
			SettingsManager.chanceUp = 100;
			// With chanceUp at 100, chance 0 gives a rise on each of the first two passes. The 100
			// on the third pass fires the player. chance / 100 is integer division: 0 adds no
			// dismissal pay, 100 adds priceFiredWork once.
			foreach (int chance in new[] { 0, 0, 100 }) {
				SettingsManager.chanceFired = chance;
				int salary = chance == 0 ? player.salary + work.income / 10 : 0;
				long money = player.money + bonus.price + chance / 100 * work.priceFiredWork;
				player.cardPerTurn = new HashSet<Card> { bonus };
				// The month cell counts up to the job's interval.
				player.kLastActionWork = work.actionInterval - 1;
				month.ActivateEvent();
				Assert.Equal(0, player.kLastActionWork);
				Assert.Equal("bonus", view.card.id);
				Harness.Call("EventView.Ok");
				Harness.Wait(1);
				Assert.True(view.isOn);
				// Only the part before '#' is compared, since the card id may carry a suffix.
				Assert.Equal(chance == 0 ? "@workup" : "@fired", view.card.id.Split('#')[0]);
				Harness.Call("EventView.Ok");
				Harness.Wait(1);
				Assert.Equal(money, player.money);
				Assert.Equal(salary, player.salary);
			}
			Assert.Null(player.GetWork());
			Assert.Null(Headless.lastException);
		} finally {
			SettingsManager.chanceFired = fired;
			SettingsManager.chanceUp = up;
		}
	}

	[Fact]
	public void QuittingTheJobCostsAndDismissalPays()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Anna();
		Card work = player.GetWork();
		long money = player.money;
		UIManager.instance.cardView.Show(work);
		Harness.Wait(0.5f);
		Assert.Equal(string.Empty, Runner.Execute("click CardView.dropButton"));
		Assert.Null(player.GetWork());
		// priceQuitWork is zero or negative (checked below), so Math.Abs gives the amount lost:
		// -500 lowers money by 500.
		Assert.Equal(money - Math.Abs(work.priceQuitWork), player.money);
		// Every job's data: quitting costs, a dismissal pays.
		Assert.All(deck.GetDeck(CardCategory.Work), card => Assert.True(card.priceQuitWork <= 0 && card.priceFiredWork >= 0, card.id));
	}
}
