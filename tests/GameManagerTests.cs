/*
 * Drives whole games through GameManager, the UI windows and the runner's commands on the headless
 * engine. It covers the first roll and a month's pay, a queued notification and the autosave, the
 * bankruptcy of a human and of a bot, a win and a surrender, kicking and resetting a party, and
 * saving and loading. Each test boots a fresh game. Until steps frames and cancels any open dialog
 * until its condition holds, and Place puts a player on a cell with a chosen first cached die so
 * that moves can be predicted. Play runs runner lines and expects each one to answer with an empty
 * string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameManagerTests
{
	/// <summary>
	/// A getter, so each use reads GameManager.instance anew rather than a value kept from an
	/// earlier test.
	/// </summary>
	static GameManager gm { get { return GameManager.instance; } }

	// Runs frames, answering every window that opens on the way, until done holds.
	static void Until(Func<bool> done)
	{
		// At most 6000 frames. Cancelling dialogs keeps windows that wait for an answer from
		// stalling the game, and the asserts after the loop fail the test when the condition never
		// came or an exception was caught.
		for (int i = 0; i < 6000 && !done(); i++) {
			if (UIManager.instance.OpenWindow())
				UIManager.instance.CancelDialogs();
			Headless.Frame();
		}
		Assert.True(done());
		Assert.Null(Headless.lastException);
	}

	/// <summary>
	/// cellIndex and the token's position are set together so they agree. The throw goes into the
	/// first cached die, which the next roll uses, as the month test shows: from the second-last
	/// cell a 3 ends on cell 1.
	/// </summary>
	static void Place(Player player, int cell, int throw_)
	{
		player.cellIndex = cell;
		player.transform.localPosition = gm.boardCells[cell].transform.localPosition;
		player.dicesCache[0] = throw_;
	}

	static bool Shows(string text)
	{
		return Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == text);
	}

	[Fact]
	public void PartyOfTwoPlaysTurns()
	{
		Harness.Boot();
		Harness.NewGame(false, true);
		Player human = Player.currentPlayer;
		Player bot = gm.players[1].GetComponent<Player>();
		Assert.Equal(SettingsManager.dicesCacheSize, human.dicesCache.Count);
		Assert.All(human.dicesCache, d => Assert.InRange(d, 1, SettingsManager.dicesSides));

		// from the last cells over the month cell 0 to cell 1
		Place(human, gm.boardCells.Length - 2, 3);
		long money = human.money;
		int cashflow = human.cashflow;
		// Space rolls; one frame later the player is moving and the dice cache is back at full
		// size.
		Input.PressKey(KeyCode.Space);
		Headless.Frame();
		Assert.Equal(GameState.Moving, gm.state);
		Assert.Equal(SettingsManager.dicesCacheSize, human.dicesCache.Count);
		Until(() => human.cellIndex == 1);
		// Crossing cell 0 pays one month: money grows by exactly the cashflow read before the
		// roll.
		Assert.Equal(money + cashflow, human.money);

		// a queued notification holds the turn until it is done
		var item = new QueueItem(QueueItemType.Notification, human, null);
		item.notificationTitle = "Queued title";
		item.notificationText = "Queued text";
		gm.actionsQueue.Add(item);
		// Flags the queue for checking; the turn stays with the human while the notification is
		// open.
		gm.checkQueue = true;
		Until(() => UIManager.instance.notificationView.isOn && Shows("Queued title"));
		Assert.Same(human, Player.currentPlayer);
		Harness.Call("NotificationView.Done");
		// Done closes the notification, and the turn then passes to the bot.
		Until(() => Player.currentPlayer == bot);
		Assert.Equal(1, human.turnsPassed);
		// cell 0 is an autosave cell: saved with the bot to play
		Assert.Contains(SaveLoad.savedGames, g => g.auto && g.gameId == gm.gameId && g.currentPlayerIndex == 1);

		// the bot rolls and plays by itself
		Until(() => Player.currentPlayer == human && gm.state == GameState.Waiting);
		Assert.Equal(1, bot.turnsPassed);
	}

	[Fact]
	public void BankruptHumanMeetsFailViewAndGoesOnOnlyOutOfDebt()
	{
		Harness.Boot();
		Harness.NewGame(false, true);
		Player human = Player.currentPlayer;
		human.TakeCard(CardsDeck.instance.GetCardByID("coffee_stand"));
		// Money goes to -1000000 after a business card is taken, so there is something to sell.
		human.moneyOp(-human.money - 1000000, false);
		Place(human, 2, 1);
		Input.PressKey(KeyCode.Space);
		Until(() => UIManager.instance.failView.isOn);
		Assert.Same(human, Player.currentPlayer);
		// out of the move, so the sheet's rows and the services answer; no roll meanwhile
		Assert.Equal(UIState.Free, UIManager.instance.state);
		// MakeTurn must not start a roll while the fail view is up, so the state stays Waiting.
		gm.MakeTurn();
		Assert.Equal(GameState.Waiting, gm.state);
		// a card sold to cover the debt is booked at once, over the fail view
		UIManager.instance.cardView.Show(human.FindCard("coffee_stand"));
		Harness.Wait(0.5f);
		// Runner.Execute answers an empty string on success, so both clicks are checked at once by
		// joining their answers.
		Assert.Equal(string.Empty, Runner.Execute("click CardView.Sell") + Runner.Execute("click CardView.confirmButton"));
		Harness.Wait(0.5f);
		Assert.True(UIManager.instance.bookKeeper.isOn);
		Assert.Null(human.FindCard("coffee_stand"));
		Harness.Call("BookkeeperView.Hint");
		Harness.Wait(0.5f);
		Assert.False(UIManager.instance.bookKeeper.isOn);
		Assert.True(UIManager.instance.failView.isOn);

		// Adding 2000000 to -1000000 takes the human out of debt, after which ContinueGame passes
		// the turn on.
		human.moneyOp(2000000, false);
		Harness.Call("FailView.ContinueGame");
		Until(() => Player.currentPlayer != human);
		Assert.True(Player.currentPlayer.isBot);
	}

	[Fact]
	public void WinnerLeavesForTheNextHumanAndTheLastOneGivesUpToTheMenu()
	{
		Harness.Boot();
		Harness.NewGame(false, false);
		Player winner = Player.currentPlayer;
		Player other = gm.players[1].GetComponent<Player>();
		// Holding the winning total and stepping from the last cell onto cell 0 with a 1 ends the
		// game in a win.
		winner.moneyOp(SettingsManager.totalMoneyForWin, false);
		Place(winner, gm.boardCells.Length - 1, 1);
		Input.PressKey(KeyCode.Space);
		for (int i = 0; i < 600 && !UIManager.instance.gameOverView.isOn; i++)
			Headless.Frame();
		Assert.True(Shows(Localization.StringForKey("gameover_winTitle")));
		// After the list choice, GoToMenu takes the winner out, leaving only the other human, who
		// becomes current with the HUD shown.
		Harness.Call("GameOverView.ListItemSelected", "5");
		Harness.Call("GameOverView.GoToMenu");
		Assert.Single(gm.players);
		Assert.Same(other, Player.currentPlayer);
		Assert.True(UIManager.instance.balanceView.isOn);

		// GameOver from the fail view is the last human giving up; with no one left, GoToMenu ends
		// the game and opens the menu.
		Harness.Call("FailView.GameOver");
		Assert.True(Shows(Localization.StringForKey("gameover_failTitle")));
		Harness.Call("GameOverView.GoToMenu");
		Assert.Equal(GameState.NoGame, gm.state);
		Assert.True(UIManager.instance.menuView.isOn);
		Assert.Null(Headless.lastException);
	}

	[Fact]
	public void BankruptBotLeavesAtItsTurnEnd()
	{
		Harness.Boot();
		Harness.NewGame(false, true);
		Player human = Player.currentPlayer;
		GameObject bot = gm.players[1];
		// A billion is taken from the bot; the human's roll starts the round that brings the bot's
		// turn and its end.
		bot.GetComponent<Player>().moneyOp(-1000000000, false);
		Input.PressKey(KeyCode.Space);
		Until(() => gm.players.Count == 1 && gm.state == GameState.Waiting);
		// Compares as null once destroyed, as Unity's objects do, so this checks that the bot's
		// object is gone.
		Assert.True(bot == null);
		Assert.Same(human, Player.currentPlayer);
		Assert.Same(human, gm.firstPlayer);
	}

	[Fact]
	public void DroppedBusinessClosesItsLoanThroughTheQueue()
	{
		Harness.Boot();
		Harness.NewGame(false);
		Player human = Player.currentPlayer;
		Card business = CardsDeck.instance.GetRandomCardInCategory(CardCategory.BusinessSmall);
		human.TakeCard(business);
		// The loan is tied to the business; the first Until lets the queued booking windows close
		// before money is read.
		Card loan = human.TakeLoan(120000, 1, business);
		Until(() => gm.actionsQueue.Count == 0 && !UIManager.instance.OpenWindow());
		long money = human.money;

		human.DropCard(human.FindCard(business.id));
		Until(() => gm.actionsQueue.Count == 0 && !UIManager.instance.OpenWindow());
		Assert.Null(human.FindCard(loan.id));
		// Dropping the business closes its loan through the queue, at a cost of twelve monthly
		// main payments.
		Assert.Equal(money - loan.loanMonthlyMain * 12, human.money);
		Assert.Equal(GameState.Waiting, gm.state);
	}

	[Fact]
	public void KickPlayerAndResetPartyLeaveTheRightState()
	{
		Harness.Boot();
		// Human, bot, human: the next real player after the first human is the third slot,
		// skipping the bot.
		Harness.NewGame(false, true, false);
		GameObject first = gm.players[0], bot = gm.players[1], last = gm.players[2];
		Assert.Same(last.GetComponent<Player>(), gm.nextRealPlayer);

		gm.KickPlayer(Player.currentPlayer);
		// A frame must pass before the kicked player's object is gone; the bot then becomes both
		// current and first.
		Headless.Frame();
		Assert.True(first == null);
		Assert.Equal(new[] { bot, last }, gm.players);
		Assert.Same(bot, gm.currentPlayer);
		Assert.Same(bot.GetComponent<Player>(), gm.firstPlayer);

		gm.ResetParty();
		Headless.Frame();
		Assert.True(bot == null && last == null);
		Assert.Empty(gm.players);
		Assert.Empty(gm.actionsQueue);
		Assert.Equal(GameState.NoGame, gm.state);
	}

	[Fact]
	public void SavedGameComesBackAfterARestart()
	{
		Harness.Boot();
		// Bot in slot 0 and human in slot 1, so the current index saved is 1.
		Harness.NewGame(true, false);
		Player human = Player.currentPlayer;
		Assert.Equal(1, gm.players.IndexOf(gm.currentPlayer));
		string title = human.title;
		long money = human.money;
		var cards = new System.Collections.Generic.List<string>();
		foreach (Card card in human.cards)
			cards.Add(card.id);
		string gameId = gm.gameId;
		SaveLoad.SaveGame();

		// the same data folder, a new start
		SaveLoad.savedGames.Clear();
		Headless.Reset();
		Runner.Start();
		Harness.Call("MenuView.LoadGame");
		// The manual save of this game, not an autosave.
		int row = SaveLoad.savedGames.FindIndex(g => g.gameId == gameId && !g.auto);
		// from the start menu a load asks nothing
		Harness.Call("LoadGameView.RowSelected", row.ToString());
		Headless.Frame();

		Assert.Equal(gameId, gm.gameId);
		Assert.Equal(2, gm.players.Count);
		Assert.True(gm.players[0].GetComponent<Player>().isBot);
		Player loaded = Player.currentPlayer;
		Assert.Same(gm.players[1], gm.currentPlayer);
		Assert.Equal(title, loaded.title);
		Assert.Equal(money, loaded.money);
		var loadedCards = new System.Collections.Generic.List<string>();
		foreach (Card card in loaded.cards)
			loadedCards.Add(card.id);
		Assert.Equal(cards.Count, loadedCards.Count);
		// Card ids are compared by count and membership, not by order.
		Assert.All(cards, id => Assert.Contains(id, loadedCards));
		Assert.Equal(GameState.Waiting, gm.state);
		Assert.True(UIManager.instance.balanceView.isOn);
	}

	static void Play(params string[] lines)
	{
		foreach (string line in lines)
			Assert.Equal(string.Empty, Runner.Execute(line));
	}

	[Fact]
	public void WindowFromTheQueueBlocksTheHudAndTheRoll()
	{
		Harness.Boot();
		Harness.NewGame(false);
		// the loan's booking opens from the queue once the bank closes
		Play("click BalanceView.HUD/bankButton", "wait 1", "click BankView.checkoutButton", "click BankView.Close", "wait 1");
		// The bookkeeper window from the queue blocks the UI, so the Space below starts no roll.
		Assert.True(UIManager.instance.bookKeeper.isOn);
		Assert.Equal(UIState.Blocked, UIManager.instance.state);
		Play("key Space");
		Assert.Equal(GameState.Waiting, gm.state);
		Play("call BookkeeperView.Hint");
		Assert.Equal(UIState.Free, UIManager.instance.state);
	}

	[Fact]
	public void LoadedSaveGoesOnAsSaved()
	{
		Harness.Boot();
		Harness.NewGame(false);
		// the only save in the list
		SaveLoad.savedGames.Clear();
		long money = Player.currentPlayer.money;
		var prices = StockManager.instance.stockCards.ConvertAll(card => card.price);
		// Saves, then loads that save from the in-game menu. With a game running the load asks
		// first, and Yes answers.
		Play("click BalanceView.HUD/menuButton", "click MenuView.saveButton", "click BalanceView.HUD/menuButton",
			"click MenuView.LoadGame", "click LoadGameView.content/SaveItem(Clone)", "click DialogYesNo.Yes");
		Assert.Equal(money, Player.currentPlayer.money);
		// Stock prices come back with the save too, element by element.
		Assert.Equal(prices, StockManager.instance.stockCards.ConvertAll(card => card.price));
		Assert.Equal(GameState.Waiting, gm.state);
	}
}
