using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenuWithSaveAndContinueHidden()
	{
		Harness.Boot();
		Assert.True(UIManager.instance.menuView.isOn);
		Assert.Equal(GameState.NoGame, GameManager.instance.state);
		Assert.False(Runner.Widget("MenuView.saveButton").activeSelf);
		Assert.False(Runner.Widget("MenuView.continueButton").activeSelf);
		Assert.False(Runner.Widget("MenuView._sendReportButton").activeSelf);
		Assert.True(Runner.Widget("MenuView.NewGame").activeInHierarchy);
		Assert.Null(Headless.lastException);
	}

	[Fact]
	public void NewGameGoesThroughThePlayersAndCharacterScreensToTheFirstTurn()
	{
		Harness.Boot();
		Harness.NewGame(false, true);
		Assert.True(UIManager.instance.balanceView.isOn);
		Assert.False(UIManager.instance.menuView.isOn);
		Assert.Equal(2, GameManager.instance.players.Count);
		Assert.False(Player.currentPlayer.isBot);
		Assert.Equal(UIState.Free, UIManager.instance.state);
		Assert.True(Runner.Widget("UIManager.turnButton").activeInHierarchy);
		Assert.Null(Headless.lastException);
	}

	[Fact]
	public void TheExampleSessionPlaysATurnWithoutErrors()
	{
		Harness.Boot();
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "start", "example.txt")))
			dir = dir.Parent;
		var output = File.ReadAllLines(Path.Combine(dir.FullName, "start", "example.txt")).Select(Runner.Execute).ToList();
		Assert.DoesNotContain(output, line => line.Contains("error") || line.Contains("not pressed"));
		Assert.Equal(2, GameManager.instance.players.Count);
		Assert.True(GameManager.instance.players.Exists(p => p.GetComponent<Player>().turnsPassed > 0));
	}

	[Fact]
	public void AHiddenButtonIsNotPressed()
	{
		Harness.Boot();
		Assert.Equal("not pressed: hidden", Runner.Execute("click MenuView.continueButton"));
		Assert.True(UIManager.instance.menuView.isOn);
	}
}
