using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewsTests
{
	static string LastLogLine()
	{
		return LogManager.instance.text.text.Split('\n').Last();
	}

	[Fact]
	public void LogEntryGetsItsVars()
	{
		Harness.Boot();
		Harness.NewGame();
		LogManager.instance.Message("@who pays @player", new Dictionary<string, string> { { "who", "The bank" } });
		Assert.Equal("The bank pays " + Player.currentPlayer.title, LastLogLine());
	}

	[Fact]
	public void CourseTakenThroughTimeViewLandsInDeckAndBalance()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Player.currentPlayer;
		player.moneyOp(1000000, false);
		UIManager.instance.ShowTime();
		TimeView view = UIManager.instance.timeView;
		BtnTime course = view.buttons.First(b => b.access);
		course.btn.onClick.Invoke();
		long money = player.money;
		Card card = CardsDeck.instance.GetCardByID(course.nameBtn);
		view.Ok();
		Assert.Contains(player.decks[(int)CardCategory.TimeManagement], c => c.id == course.nameBtn);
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
		GameManager.instance.checkQueue = false;
		UIManager.instance.timeView.Cancel();
		Assert.True(GameManager.instance.checkQueue);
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
		int rows = content.childCount + pool.childCount;
		int shown = content.Cast<Transform>().Count(t => t.gameObject.activeSelf);
		Harness.Call("BalanceView.UpdateUIFromButton", "1");
		Assert.Equal(rows, content.childCount + pool.childCount);
		Assert.Equal(shown, content.Cast<Transform>().Count(t => t.gameObject.activeSelf));
	}
}
