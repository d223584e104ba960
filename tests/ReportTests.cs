/*
 * Checks that a sent issue report reaches a local receiver with the player's debug text, money and
 * the bot's title. It then checks that sending from the menu with no receiver running only logs a
 * warning and leaves the game playable.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Utils;
using Xunit;

public class ReportTests
{
	[Fact]
	public void ReportArrivesWithThePlayersState()
	{
		Harness.Boot();
		Harness.NewGame(false, true);
		// A fresh folder for each run, so Single below sees only this run's report.
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", "reports-" + System.Guid.NewGuid().ToString("N"));
		ReportReceiver receiver = ReportReceiver.Start(new Uri(SettingsManager.reportUrl).Port, folder);
		try {
			IssueReporter.SendReport();
		} finally {
			// Stopped in finally so the receiver is gone even if sending throws; the menu send
			// further down needs it gone.
			receiver.Stop();
		}
		string report = File.ReadAllText(Directory.GetFiles(folder).Single());
		Assert.Contains(IssueReporter.GetDebugForPlayer().Split('\n')[0], report);
		Assert.Contains("money = " + Player.currentPlayer.money, report);
		Assert.Contains(GameManager.instance.players[1].GetComponent<Player>().title + " (bot)", report);

		// With no receiver the send from the menu only logs a warning, and play goes on.
		Harness.Wait(1);
		Runner.Execute("key Escape");
		Harness.Wait(1);
		Runner.Execute("click MenuView._sendReportButton");
		Harness.Wait(1);
		var log = new StringWriter();
		var error = Console.Error;
		Console.SetError(log);
		try {
			Assert.Equal(string.Empty, Runner.Execute("click DialogYesNo.Yes"));
		} finally {
			Console.SetError(error);
		}
		Assert.Contains("Report not sent to " + SettingsManager.reportUrl, log.ToString());
		Harness.Wait(1);
		Assert.Equal(UIState.Free, UIManager.instance.state);
		Runner.Execute("key Space");
		Assert.Equal(GameState.Moving, GameManager.instance.state);
	}
}
