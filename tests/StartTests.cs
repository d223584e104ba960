/*
 * Drives the game headlessly from boot through its start and menu paths: the first menu state, a
 * new game up to the first turn, a scripted example session, settings kept across a restart, keys
 * repeated during fades, the in-game menu, the site link and quit, board scrolling and analytics
 * at exit. Each test boots first, then acts through Runner commands, Harness calls or simulated
 * keys, waiting between steps so fades can finish before the next press.
 */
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
		// At boot there is no game, so nothing that acts on one is offered.
		Assert.False(Runner.Widget("MenuView._sendReportButton").activeSelf);
		Assert.True(Runner.Widget("MenuView.NewGame").activeInHierarchy);
		Assert.Null(Headless.lastException);
	}

	[Fact]
	public void NewGameGoesThroughThePlayersAndCharacterScreensToTheFirstTurn()
	{
		Harness.Boot();
		// The two flags given here lead to the two players counted below, a human first and a bot.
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
		// Climbs from the test binaries' folder to the first ancestor that holds
		// start/example.txt.
		while (!File.Exists(Path.Combine(dir.FullName, "start", "example.txt")))
			dir = dir.Parent;
		// Each script line is run as a Runner command and its reply kept.
		var output = File.ReadAllLines(Path.Combine(dir.FullName, "start", "example.txt")).Select(Runner.Execute).ToList();
		// A reply containing "error" or "not pressed" marks a failed step.
		Assert.DoesNotContain(output, line => line.Contains("error") || line.Contains("not pressed"));
		Assert.Equal(2, GameManager.instance.players.Count);
		// At least one player has finished a turn by the end of the script.
		Assert.True(GameManager.instance.players.Exists(p => p.GetComponent<Player>().turnsPassed > 0));
	}

	[Fact]
	public void SettingsComeBackAtTheNextStart()
	{
		Harness.Boot();
		Harness.Call("MenuView.Settings");
		Harness.Wait(1);
		foreach (var line in new[] { "set SettingsView.musicSlider 0.25", "set SettingsView.fullscreenToggle false",
			"set SettingsView.resolutionDropdown 0", "set SettingsView.languageDropdown 0", "click SettingsView.Done" })
			Assert.Equal(string.Empty, Runner.Execute(line));

		// the same data folder, a new start
		Headless.Reset();
		Runner.Start();
		// Each value read after the restart must match what was set before it, so it came from the
		// saved settings.
		Assert.Equal(0.25f, SettingsManager.instance.musicVolume);
		Assert.False(Screen.fullScreen);
		Assert.Equal(SettingsManager.allowedResolutions[0].width, Screen.width);
		// Index 0 of the language dropdown is expected to be "ru".
		Assert.Equal("ru", Localization.currentLanguage);
	}

	[Fact]
	public void EnterPressedAgainWhileAScreenFadesOutCountsOnce()
	{
		Harness.Boot();
		Harness.Call("MenuView.NewGame");
		Harness.Wait(1);
		// Next on the players screen, then the dream on the character screen
		Runner.Execute("key Return");
		Runner.Execute("key Return");
		Harness.Wait(1);
		// the dream taken, and Enter again as the screen goes
		Runner.Execute("key Return");
		// The second press comes while the character screen is still fading out.
		Runner.Execute("key Return");
		Harness.Wait(2);
		Assert.Null(Headless.lastException);
		// Only one Player exists: the extra press did not make a second one.
		Assert.Single(Headless.LiveObjects().OfType<Player>());
		Assert.Equal(GameState.Waiting, GameManager.instance.state);
	}

	[Fact]
	public void EscapeInAGameOpensTheMenuWhereANewGameAsksFirstAndStartsAfresh()
	{
		Harness.Boot();
		Harness.NewGame();
		LogManager.instance.Message("from the old party");
		// after the character screen's fade, which takes Escape as its own Back
		Harness.Wait(1);
		Input.PressKey(KeyCode.Escape);
		Harness.Wait(1);
		Assert.True(UIManager.instance.menuView.isOn);
		// With a game running, Continue is offered, unlike the state checked at boot.
		Assert.True(Runner.Widget("MenuView.continueButton").activeSelf);
		Runner.Execute("click MenuView.NewGame");
		Harness.Wait(1);
		// New game during a game asks for confirmation first.
		Assert.True(UIManager.instance.dialogYesNoView.isOn);
		Runner.Execute("click DialogYesNo.No");
		Harness.Wait(1);
		Assert.True(UIManager.instance.menuView.isOn);
		// Escape with the menu open returns to the game in its free state.
		Input.PressKey(KeyCode.Escape);
		Harness.Wait(1);
		Assert.False(UIManager.instance.menuView.isOn);
		Assert.Equal(UIState.Free, UIManager.instance.state);

		Input.PressKey(KeyCode.Escape);
		Harness.Wait(1);
		Runner.Execute("click MenuView.NewGame");
		Harness.Wait(1);
		Runner.Execute("click DialogYesNo.Yes");
		Harness.Wait(1);
		// The next button is taken without changing the count, so the new game below has a single
		// player.
		Harness.Call("PlayersCountView.ClickOnNextButton");
		Harness.Call("CharacterView.NextCharacter");
		Harness.Wait(1);
		Assert.Single(GameManager.instance.players);
		Assert.True(UIManager.instance.balanceView.isOn);
		// The old game's log line is gone, so the log was cleared for the new game.
		Assert.DoesNotContain("from the old party", LogManager.instance.text.text);
	}

	[Fact]
	public void SiteLinkOpensAndQuitGoesOnlyAfterAYes()
	{
		Harness.Boot();
		var output = new StringWriter();
		var console = Console.Out;
		// Console output is caught so the URL the link prints can be checked.
		Console.SetOut(output);
		Runner.Execute("click MenuView.Site");
		Console.SetOut(console);
		Assert.StartsWith("OpenURL: http", output.ToString());
		Runner.Execute("click MenuView.Quit");
		Harness.Wait(1);
		Runner.Execute("click DialogYesNo.No");
		// No leaves the quit flag unset; only the Yes further down sets it.
		Assert.False(Headless.quitRequested);
		Harness.Wait(1);
		Runner.Execute("click MenuView.Quit");
		Harness.Wait(1);
		Runner.Execute("click DialogYesNo.Yes");
		Assert.True(Headless.quitRequested);
	}

	[Fact]
	public void TheBoardGlidesToTheTokenScrollsDragsAndStaysInBounds()
	{
		Harness.Boot();
		Harness.NewGame();
		Harness.Wait(1);
		Transform board = GameManager.instance.transform;
		Vector3 token = Player.currentPlayer.transform.localPosition;
		// the token's corner of the board comes toward the camera as far as the bounds let it
		Assert.True(board.position.x > 0 && board.position.y > 0);
		Vector3 view = Camera.main.transform.position;
		// The token's world position is nearer the camera than half the token's offset within the
		// board.
		Assert.True(Vector2.Distance(Player.currentPlayer.transform.position, view) < Vector2.Distance(token, view) / 2);
		Vector3 corner = board.position;

		// The pointer at the rightmost pixel column scrolls the board until its x is the mirror of
		// the starting x.
		Runner.Execute("mouse " + (Screen.width - 1) + " 540");
		Harness.Wait(1);
		Assert.Equal(-corner.x, board.position.x, 3);
		Runner.Execute("mouse 960 540");
		// A drag from y 540 to y 440 lowers the board while x stays where the scroll left it.
		Runner.Execute("drag 960 540 960 440");
		Assert.True(board.position.y < corner.y);
		Assert.Equal(-corner.x, board.position.x, 3);
	}

	[Fact]
	public void AnalyticsAreWrittenWhenTheProgramEndsAndNoneWhileOff()
	{
		Harness.Boot();
		var (input, error, written) = (Console.In, Console.Error, new StringWriter());
		Console.SetError(written);
		// Main reads this script from standard input: one analytics call, then quit.
		Console.SetIn(new StringReader("call UnityAnalytics.SendEvent on players 2\nquit\n"));
		UnityEngine.Analytics.Analytics.enabled = false;
		// Sent while analytics are disabled, this "off" event must leave no line.
		Harness.Call("UnityAnalytics.SendEvent", "off", "players", "1");
		Headless.Reset();
		Program.Main();
		Console.SetIn(input);
		Console.SetError(error);
		// Exactly one line starts with "Analytics", and it is the event from Main's run.
		Assert.Equal("Analytics event on: players = 2", Assert.Single(written.ToString().Split('\n'), l => l.StartsWith("Analytics")).Trim());
	}
}
