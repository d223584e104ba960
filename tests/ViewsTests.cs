/*
 * Exercises the game's views headlessly: the time, event, choice, education, bookkeeper, stock,
 * bank, market, graph, hint and debug views, plus the balance sheet's row pool. Most tests start
 * from RichHuman, then press widgets through Click or ClickRow, book whatever the press queued
 * with BookAll, and check the player's money, decks and log. BookkeeperRows and DragTo read the
 * bookkeeper's pending rows and drag each onto a balance tab as a mouse would. Waits come between
 * presses because a window accepts input only after its fade.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewsTests
{
	static string LastLogLine()
	{
		// The log is one text joined with '\n', so the last element is the newest line.
		return LogManager.instance.text.text.Split('\n').Last();
	}

	[Fact]
	public void CourseTakenThroughTimeViewLandsInDeckAndBalance()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Player.currentPlayer;
		// A million in cash makes courses affordable, so at least one button has access set.
		player.moneyOp(1000000, false);
		UIManager.instance.ShowTime();
		TimeView view = UIManager.instance.timeView;
		BtnTime course = view.buttons.First(b => b.access);
		course.btn.onClick.Invoke();
		// Read after choosing but before Ok, so the difference below is only the course's price.
		long money = player.money;
		Card card = CardsDeck.instance.GetCardByID(course.nameBtn);
		view.Ok();
		Assert.Contains(player.decks[(int)CardCategory.TimeManagement], c => c.id == course.nameBtn);
		// Money changes by adding the card's price, so a price of -5000 lowers money by 5000.
		Assert.Equal(money + card.price, player.money);
		Assert.True(GameManager.instance.checkQueue);
		Harness.Wait(1);
		Assert.False(view.isOn);
	}

	[Fact]
	public void TimeViewCancelLogsAndFreesTheQueue()
	{
		Harness.Boot();
		Harness.NewGame();
		UIManager.instance.ShowTime();
		Harness.Wait(1);
		// Cleared first, so the assertion below proves Cancel set it again.
		GameManager.instance.checkQueue = false;
		UIManager.instance.timeView.Cancel();
		Assert.True(GameManager.instance.checkQueue);
		// The newest log line is the localized rejection text with its variables filled in.
		Assert.Equal(Helpers.StringWithVars(Localization.StringForKey("logRejectedEducation")), LastLogLine());
	}

	[Fact]
	public void PoolReusesRowsAcrossRedraws()
	{
		Harness.Boot();
		Harness.NewGame();
		Transform content = UIManager.instance.balanceView.content;
		Harness.Call("BalanceView.UpdateUIFromButton", "1");
		// Rows in use sit in the sheet, free ones may still sit in the pool.
		Transform pool = PoolObjects.instance.transform;
		// The count of rows in the sheet and the pool together before a second redraw of the same
		// tab.
		int rows = content.Cast<Transform>().Count() + pool.Cast<Transform>().Count();
		int shown = content.Cast<Transform>().Count(t => t.gameObject.activeSelf);
		Harness.Call("BalanceView.UpdateUIFromButton", "1");
		// An unchanged total after the redraw means rows came back from the pool instead of being
		// created.
		Assert.Equal(rows, content.Cast<Transform>().Count() + pool.Cast<Transform>().Count());
		Assert.Equal(shown, content.Cast<Transform>().Count(t => t.gameObject.activeSelf));
	}

	[Fact]
	public void RowsTakenBackFromThePoolComeInTheTabsOrder()
	{
		Harness.Boot();
		Harness.NewGame();
		// The overview's rows went back to the pool; the income tab takes them again.
		Harness.Call("BalanceView.UpdateUIFromButton", "2");
		// Every character has a job or a business: the heading, the total, then the first category.
		var rows = UIManager.instance.balanceView.content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
		// Only active rows count; names keep the prefab's "(Clone)" suffix.
		Assert.Equal(new[] { "HeaderRow(Clone)", "ElementRow(Clone)", "CategoryRow(Clone)" }, rows.Take(3));
	}

	// Jobs 4-10, played as the runner's player does: a rich human with every bookkeeping finished.
	static Player RichHuman()
	{
		Harness.Boot();
		Harness.NewGame();
		// A large sum so that no purchase in these tests is refused for lack of cash.
		Player.currentPlayer.moneyOp(1000000, false);
		return Player.currentPlayer;
	}

	// A player's press: after the window's fade, and it must be pressable.
	static void Click(string spec)
	{
		Harness.Wait(0.5f);
		Assert.Equal(string.Empty, Runner.Execute("click " + spec));
	}

	// Books whatever is queued through the hint, as a player with auto-balance does.
	static void BookAll()
	{
		GameManager.instance.checkQueue = true;
		// At most 40 passes of 0.25 s, ten simulated seconds, ending once the queue is empty and
		// the bookkeeper is closed.
		for (int i = 0; i < 40 && (GameManager.instance.actionsQueue.Count > 0 || UIManager.instance.bookKeeper.isOn); i++)
		{
			Harness.Wait(0.25f);
			if (UIManager.instance.bookKeeper.isOn)
				Harness.Call("BookkeeperView.Hint");
		}
		Harness.Wait(0.5f);
	}

	static void ClickRow(BalanceState tab, Card card)
	{
		Harness.Call("BalanceView.UpdateUIFromButton", ((int)tab).ToString());
		// Switches to the tab, then clicks the first row showing this card's id; First throws if
		// no row does.
		UIManager.instance.balanceView.content.Cast<Transform>().Select(t => t.GetComponent<BalanceRow>()).First(r => r != null && r.openCard != null && r.openCard.id == card.id).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Harness.Wait(0.5f);
	}

	[Fact]
	public void EventCardTakesItsOptionAndAShortCostsNothingNow()
	{
		Player player = RichHuman();
		Card shop = CardsDeck.instance.GetCardByID("online_shop");
		long money = player.money;
		UIManager.instance.ShowEvent(shop);
		// No option is chosen yet, so the event cannot be applied.
		Assert.False(UIManager.instance.eventView.CanBeApplied);
		Harness.Call("EventView.OptionSelected", "1");
		Click("EventView.okButton");
		// The chosen option's price is added to money the same way a card's is.
		Assert.Equal(money + shop.options[1].price, player.money);
		BookAll();
		UIManager.instance.ShowEvent(CardsDeck.instance.GetCardByID("техком"));
		Runner.Execute("set EventView.stockCountField 4");
		// Four shares taken with the down button become a short position.
		Click("EventView.stockDownButton");
		BookAll();
		Card held = player.decks[(int)CardCategory.Stock].Single();
		Assert.True(held.shortPosition);
		Assert.Equal(4, held.stockCount);
		Assert.Equal(SettingsManager.shortPositionDuration, held.duration);
		// Money equals its value before the short: the short charged nothing.
		Assert.Equal(money + shop.options[1].price, player.money);
	}

	[Fact]
	public void FiredFromAJobWithoutFirePayIsNotChargedTheQuitFee()
	{
		Player player = RichHuman();
		// A deep copy under a new id, so the shared deck card keeps its fire pay.
		Card job = CardsDeck.instance.GetCardByID("manager").DeepCopy();
		job.id = "test_job";
		job.priceFiredWork = 0;
		player.TakeCard(job);
		long money = player.money;
		player.FireFromWork(job, false, true);
		// With fire pay at zero, being fired leaves money unchanged.
		Assert.Equal(money, player.money);
	}

	[Fact]
	public void DegreeLeftWithoutItsCountVariableIsRemoved()
	{
		Player player = RichHuman();
		Card degree = CardsDeck.instance.GetCardByID("economics_degree").DeepCopy();
		degree.id = "test_degree";
		player.TakeCard(degree);
		// as a start card, whose give never ran
		player.variables.Remove("вышка");
		player.LeaveEducation(degree);
		Assert.Null(player.FindCard("test_degree"));
		// After leaving, the variable reads 0 even though it was missing before.
		Assert.Equal(0, player.VariableValueForKey("вышка"));
	}

	[Fact]
	public void OpportunityGoesBackFromAScaleAndDealsThatScalesCard()
	{
		RichHuman();
		UIManager.instance.ShowChoice(ChoiceType.Income);
		// Button 2 is opened and cancelled back to the choice; button 1 twice then deals a small
		// business.
		Click("ChoiceView.button2");
		Click("ChoiceView.Cancel");
		Click("ChoiceView.button1");
		Click("ChoiceView.button1");
		Assert.Equal(CardCategory.BusinessSmall, UIManager.instance.eventView.card.category);
		Assert.True(UIManager.instance.eventView.isOn);
	}

	[Fact]
	public void OpportunityDealsNoHeldCardAndNoneWhoseNeedIsNotMet()
	{
		// The hotel is held and the factory wants a business plan: no big business is left to deal.
		RichHuman().TakeCard(CardsDeck.instance.GetCardByID("hotel"));
		UIManager.instance.ShowChoice(ChoiceType.Business);
		Click("ChoiceView.button3");
		// "@empty" is the card id expected when nothing can be dealt.
		Assert.Equal("@empty", UIManager.instance.eventView.card.id);
	}

	[Fact]
	public void EducationGoesBackToTheChoiceAndTakesTheSelectedCourse()
	{
		Player player = RichHuman();
		// A finished degree lets the list go back to the choice.
		player.TakeCard(CardsDeck.instance.GetCardByID("engineering_degree").DeepCopy());
		foreach (Card degree in player.decks[(int)CardCategory.HighEducation])
			degree.delayed.Clear();
		// Balance is recomputed after the delays are cleared.
		player.UpdateBalance();
		UIManager.instance.ShowChoice(ChoiceType.Education);
		Click("ChoiceView.button2");
		Click("EducationView.previewButton");
		// Preview goes back to the choice screen instead of taking a course.
		Assert.True(UIManager.instance.choiceView.isOn);
		Click("ChoiceView.button2");
		Harness.Call("EducationView.ListItemSelected", "1");
		Card course = UIManager.instance.educationView.card;
		long money = player.money;
		Click("EducationView.okButton");
		BookAll();
		Assert.NotNull(player.FindCard(course.id));
		// Money moved by exactly the selected course's price once booked.
		Assert.Equal(money + course.price, player.money);
	}

	[Fact]
	public void BookkeeperRowsDroppedOnTheirTabsLetDoneFinish()
	{
		Player player = RichHuman();
		UIManager.instance.ShowEvent(CardsDeck.instance.GetCardByID("side_job"));
		Click("EventView.okButton");
		Harness.Wait(1);
		BookkeeperView book = UIManager.instance.bookKeeper;
		Assert.True(book.isOn);
		// The two lists run in parallel: targets[i] is the tab for rows[i].
		var (targets, rows) = BookkeeperRows();
		// A row dropped on another tab is not booked on the sheet and stays to be dragged again.
		DragTo(rows[0], targets[0] == BalanceState.Expense ? BalanceState.Income : BalanceState.Expense);
		Assert.True(rows[0].GetComponent<Draggable>().enabled);
		// Nothing was booked under the row's own tab by the wrong drop.
		Assert.False(UIManager.instance.balanceView.tempItems.ContainsKey(targets[0]));
		// Each row is then dropped on its own tab, which lets Done finish.
		for (int i = 0; i < rows.Count; i++)
			DragTo(rows[i], targets[i]);
		Click("BookkeeperView.doneButton");
		Assert.False(book.isOn);
		Assert.NotNull(player.FindCard("side_job"));
	}

	[Fact]
	public void HeldCardTakingMoreThanTheFreeTimeShowsTheTimeNeeded()
	{
		Player player = RichHuman();
		Card job = CardsDeck.instance.GetCardByID("side_job").DeepCopy();
		// The job takes 30 hours more than the free time: with 100 free hours it takes 130,
		// leaving -30.
		job.time = -(player.time + 30);
		player.TakeCard(job, true);
		GameManager.instance.checkQueue = true;
		Harness.Wait(1);
		var (targets, rows) = BookkeeperRows();
		DragTo(rows[targets.IndexOf(BalanceState.Time)], BalanceState.Time);
		// The shortfall of 30 appears next to the time-needed label in the screen dump.
		Assert.Contains(Localization.StringForKey("balance_timeNeed") + ": | -30", Runner.Execute("show"));
	}

	[Fact]
	public void DialogAnswersOnceThoughTheKeyComesAgainWhileItFades()
	{
		Harness.Boot();
		Harness.NewGame();
		int answers = 0;
		UIManager.instance.ShowDialogYesNo("title", "text", response => answers++);
		Harness.Wait(1);
		Runner.Execute("key Return");
		// The second Return arrives while the dialog is fading out and must not answer again.
		Runner.Execute("key Return");
		Assert.Equal(1, answers);
	}

	[Fact]
	public void GraphDrawsEveryPointWhereItsLabelsSay()
	{
		Harness.Boot();
		GraphView graph = Harness.Find<GraphView>();
		Transform content = graph.transform.Find("content");
		// 300 px high in 10 steps: a label every 30 px.
		System.Func<string, List<RectTransform>> drawn = name => content.Cast<RectTransform>().Where(t => t.name == name).ToList();
		// Steps of 20 and labels from 60: 250 stands 9.5 steps up.
		graph.Setup(new List<long> { 50, 250, 130 }, false, 3, 10);
		// One frame runs so the graph builds its labels and lines before they are read.
		Headless.Frame();
		Assert.Equal("60", drawn("PointerY(Clone)")[0].GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(9.5f * 30, drawn("Line(Clone)")[1].anchoredPosition.y, 3);
		// Padded to five points, the first is drawn too: 100 is the lowest label.
		graph.Setup(new List<long> { 100, 200, 300 }, false, 5, 10);
		Headless.Frame();
		Assert.Equal(0f, drawn("Line(Clone)")[0].anchoredPosition.y);
		// A flat zero series still has steps.
		graph.Setup(new List<long> { 0, 0, 0 }, false, 3, 10);
		Headless.Frame();
		// Every line of the all-zero series sits at 0.
		Assert.All(drawn("Line(Clone)"), line => Assert.Equal(0f, line.anchoredPosition.y));
	}

	[Fact]
	public void StockHoldingSoldInPartStaysChosenAndItsRowLit()
	{
		Player player = RichHuman();
		// Two separate purchases, of 1 and 3 shares, give two holdings of the same stock.
		foreach (string count in new[] { "1", "3" })
		{
			UIManager.instance.ShowEvent(CardsDeck.instance.GetCardByID("золото"));
			Runner.Execute("set EventView.stockCountField " + count);
			Click("EventView.stockUpButton");
			BookAll();
		}
		Card second = player.decks[(int)CardCategory.Stock].Single(c => c.stockCount == 3);
		var countField = UIManager.instance.stockView.transform.Find("sellPanel/countField").GetComponent<UnityEngine.UI.InputField>();
		ClickRow(BalanceState.Active, second);
		// The count field shows the clicked holding's share count.
		Assert.Equal("3", countField.text);
		Runner.Execute("set StockView.countField 1");
		Click("StockView.sellButton");
		// Selling 1 of 3 leaves 2, and the field follows the holding.
		Assert.Equal(2, second.stockCount);
		Assert.Equal("2", countField.text);
		int index = StockManager.instance.stockCards.FindIndex(c => c.id == "золото");
		// A row counts as lit when its button's normal colour is not fully transparent.
		var lit = UIManager.instance.stockView.transform.Find("listContent").Cast<Transform>().Select(t => t.GetComponent<UnityEngine.UI.Button>().colors.normalColor.a > 0);
		// Only the row at this stock's index in the stock list is lit.
		Assert.Equal(Enumerable.Range(0, StockManager.instance.stockCards.Count).Select(i => i == index), lit);
	}

	// The open bookkeeper's rows and the tab each one belongs on.
	static (List<BalanceState>, List<GameObject>) BookkeeperRows()
	{
		// Both lists are private instance fields of the view, read by reflection.
		var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		BookkeeperView book = UIManager.instance.bookKeeper;
		return ((List<BalanceState>)typeof(BookkeeperView).GetField("targets", flags).GetValue(book),
			(List<GameObject>)typeof(BookkeeperView).GetField("rows", flags).GetValue(book));
	}

	// The left button held on the row (its middle, on the screen) and let go on the tab.
	static void DragTo(GameObject row, BalanceState tab)
	{
		// Half the screen size is added to positions so that a point at the origin becomes the
		// screen centre.
		Vector3 middle = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		Vector3 from = row.transform.position + middle, to = UIManager.instance.balanceView.RectOfButton(tab).position + middle;
		// Invariant formatting keeps '.' as the decimal point whatever the current culture.
		Assert.Equal(string.Empty, Runner.Execute(System.FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}")));
	}

	[Fact]
	public void BalanceRowsOpenTheBankTheStockAndTheTimeView()
	{
		Player player = RichHuman();
		// A 10000 loan, opened below from the Passive tab.
		Card loan = player.TakeLoan(10000, 1, null);
		Card tm = CardsDeck.instance.GetCardByID("tm1").DeepCopy();
		player.TakeCard(tm, true);
		UIManager.instance.ShowEvent(CardsDeck.instance.GetCardByID("золото"));
		Runner.Execute("set EventView.stockCountField 1");
		Click("EventView.stockUpButton");
		BookAll();
		// A month on, the course gives its hours.
		player.MonthlyUpdate();
		BookAll();
		// Each row opens its own view: the loan the bank, the stock the stock view, the course the
		// time view.
		ClickRow(BalanceState.Passive, loan);
		Assert.True(UIManager.instance.bankView.isOn);
		ClickRow(BalanceState.Active, player.decks[(int)CardCategory.Stock].Single());
		Assert.True(UIManager.instance.stockView.isOn);
		Click("StockView.Close");
		ClickRow(BalanceState.Time, tm);
		Assert.True(UIManager.instance.timeView.isOn);
	}

	[Fact]
	public void CardSoldAsALotAtTheSlidersPriceThenWithdrawn()
	{
		Player player = RichHuman();
		Card wash = CardsDeck.instance.GetCardByID("car_wash").DeepCopy();
		player.TakeCard(wash, true);
		BookAll();
		ClickRow(BalanceState.Active, wash);
		Click("CardView.Sell");
		Runner.Execute("set CardView.chanceSlider 0.5");
		Click("CardView.confirmButton");
		// The lot's price is the slider's chance price rounded with MoneyRound.
		Assert.Equal(Helpers.MoneyRound(Marketplace.PriceForChance(0.5f, wash), 1f), player.lots.Single().price);
		Click("MarketView.Close");
		Click("CardView.stopButton");
		// Stopping the sale removes the lot.
		Assert.Empty(player.lots);
	}

	[Fact]
	public void LoanPaidPartlyAndLongDepositPaysItsInterestAfterAYear()
	{
		Player player = RichHuman();
		Click("Canvas/BalanceView/HUD/bankButton");
		// The slider at 0 for the loan's sum before checkout.
		Runner.Execute("set LoanNewView.sumSlider 0");
		Click("LoanNewView.checkoutButton");
		Click("BankView.Close");
		BookAll();
		Card loan = player.decks[(int)CardCategory.Loan].Single();
		int months = loan.duration;
		long money = player.money;
		Click("Canvas/BalanceView/HUD/bankButton");
		Runner.Execute("set BankView.panelLoan/contentLoan/LoanItem(Clone)/monthsSlider 2");
		// Paying two months: a 12-month loan drops to 10, and money falls by twice the monthly
		// principal.
		Click("BankView.panelLoan/contentLoan/LoanItem(Clone)/payButton");
		Assert.Equal(months - 2, loan.duration);
		Assert.Equal(money - 2 * loan.loanMonthlyMain, player.money);

		Click("BankView.depositTab");
		Runner.Execute("set BankView.panelDeposit/contentDeposit/DepositItem(Clone)/sumField 10000");
		Click("BankView.panelDeposit/contentDeposit/DepositItem(Clone)/plusButton");
		Click("BankView.Close");
		BookAll();
		// The long deposit is found by its id prefix.
		Card deposit = player.decks[(int)CardCategory.Deposit].Single(c => c.id.StartsWith("@deposit_long"));
		// Twelve monthly updates make the year after which the deposit closes.
		for (int i = 0; i < 12; i++)
			player.MonthlyUpdate();
		Assert.DoesNotContain(deposit, player.decks[(int)CardCategory.Deposit]);
		// The closing line in the log is filled with the deposit card's variables.
		Assert.Contains(Helpers.StringWithVars(Localization.StringForKey("logDepositLongClosed"), Helpers.VarsDictWithCard(deposit)), LogManager.instance.text.text);
	}

	[Fact]
	public void BankOpenedFromALotsCardLeavesTheLotAsItIs()
	{
		Harness.Boot();
		// These flags still give a second player, which owns the lot below.
		Harness.NewGame(false, false);
		Card club = CardsDeck.instance.GetCardByID("fitness_club");
		int price = club.price;
		var lot = new MarketLot(club, GameManager.instance.players[1].GetComponent<Player>(), 10000, Marketplace.LifetimeForOpportunity(club));
		UIManager.instance.cardView.Show(lot);
		Click("CardView.bankButton");
		Click("BankView.Close");
		Click("CardView.bankButton");
		// Opening the bank twice from the lot's card changes neither the card's price nor the
		// lot's.
		Assert.Equal(price, lot.card.price);
		Assert.Equal(10000, lot.price);
	}

	[Fact]
	public void MonthlyIncomeLineNamesTheSumPaidInTheMonthACardEnds()
	{
		Player player = RichHuman();
		Card job = CardsDeck.instance.GetCardByID("side_job").DeepCopy();
		// A duration of 1 makes this month the card's last.
		job.duration = 1;
		player.TakeCard(job);
		long money = player.money;
		player.MonthlyUpdate();
		// The sum is grouped in the current culture with a space before it and a non-breaking
		// space after: a 25000 gain reads " 25,000" plus that space under a culture that groups
		// with commas.
		Assert.Contains(" " + string.Format("{0:n0}", player.money - money) + "\u00A0", LastLogLine());
	}

	// The bank's part of the screen, as the runner shows it.
	static string BankShown()
	{
		// The text after the "[BankView]" heading, up to the next line that starts with '['.
		return Runner.Execute("show").Split("[BankView]")[1].Split("\n[")[0];
	}

	[Fact]
	public void LoanCheckoutRebuildsTheBankForTheNextOne()
	{
		RichHuman();
		Click("Canvas/BalanceView/HUD/bankButton");
		Click("LoanNewView.checkoutButton");
		Harness.Wait(0.5f);
		string shown = BankShown();
		Assert.Contains("LoanItem(Clone)", shown);
		Click("BankView.Close");
		BookAll();
		Click("Canvas/BalanceView/HUD/bankButton");
		// After booking, the reopened bank shows the same text as right after checkout.
		Assert.Equal(BankShown(), shown);
	}

	[Fact]
	public void HoveredButtonShowsItsHintBubbleAfterAWhile()
	{
		Harness.Boot();
		Harness.NewGame();
		Runner.Execute("hover UIManager.turnButton");
		// The other hints on the screen don't speed the wait up.
		Harness.Wait(HintBubble.delay / 2);
		Assert.False(HintBubble.isOn);
		// The other half plus 0.1 s shows it.
		Harness.Wait(HintBubble.delay / 2 + 0.1f);
		Assert.True(HintBubble.isOn);
		Assert.Equal(Localization.StringForKey("hint_turn"), HintBubble.titleText.text);
		// Hover with no target moves the pointer off the button.
		Runner.Execute("hover");
		Harness.Wait(1);
		Assert.False(HintBubble.bubbleRect.gameObject.activeSelf);
	}

	[Fact]
	public void DebugPanelGivesMoneyMovesTheStocksAndForcesTheDice()
	{
		// Set before Boot and cleared in finally, so the debug panel exists only for this test.
		System.Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1");
		try {
			Harness.Boot();
			Harness.NewGame();
			Player player = Player.currentPlayer;
			long money = player.money;
			Runner.Execute("click DebugView.MoreGold");
			// MoreGold adds 30000.
			Assert.Equal(money + 30000, player.money);
			int months = StockManager.instance.realty.stockHistory.Count;
			Runner.Execute("click DebugView.PokeStock");
			// PokeStock adds one entry to the realty history.
			Assert.Equal(months + 1, StockManager.instance.realty.stockHistory.Count);
			// Shift and a digit, on the board
			Runner.Execute("key LeftShift+Alpha3");
			Harness.Wait(3);
			// Shift and 3 put the token on cell 3.
			Assert.Equal(3, player.cellIndex);
		} finally {
			System.Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
		}
	}
}
