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
		foreach (CardCategory category in Enum.GetValues(typeof(CardCategory)))
			if (category != CardCategory.Loan && category != CardCategory.Deposit && category != CardCategory.Black)
				Assert.True(deck.GetDeck(category).Count > 0, category.ToString());
		Assert.Contains(deck.GetDeck(CardCategory.Workshop), card => card.IsCardGiveVar(SettingsManager.businessPlanVar));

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
		while (routine.MoveNext()) { }
		Assert.Equal(new[] { "child" }, player.cardPerTurn.Select(card => card.id));
		Assert.Equal("@empty", deck.GetRandomCardInList(new List<Card>()).id);
	}

	[Fact]
	public void MonthlyWorkEventFiresAndRaises()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Anna();
		Card work = player.GetWork();
		int fired = SettingsManager.chanceFired, up = SettingsManager.chanceUp;
		try {
			// Two rises are both kept: the salary gains 10% twice.
			SettingsManager.chanceFired = 0;
			SettingsManager.chanceUp = 100;
			for (int i = 0; i < 2; i++) {
				deck.ActionWork(true);
				Harness.Call("EventView.Ok");
			}
			Assert.Equal(work.income + work.income / 5, player.salary);

			// The month cell counts up to the job's interval, then the job is lost.
			SettingsManager.chanceFired = 100;
			EventMonth month = Harness.Find<EventMonth>();
			month.PrepareCards();
			player.kLastActionWork = work.actionInterval - 1;
			month.ActivateEvent();
			Assert.Equal("@fired", UIManager.instance.eventView.card.id);
			Assert.Equal(0, player.kLastActionWork);
			Harness.Call("EventView.Ok");
			Assert.Null(player.GetWork());
			Assert.Equal(0, player.salary);
			Assert.Null(Headless.lastException);
		} finally {
			SettingsManager.chanceFired = fired;
			SettingsManager.chanceUp = up;
		}
	}
}
