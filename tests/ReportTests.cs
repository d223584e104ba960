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
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", "reports-" + System.Guid.NewGuid().ToString("N"));
		// The port of settings.json's reportUrl.
		ReportReceiver receiver = ReportReceiver.Start(8765, folder);
		try {
			IssueReporter.SendReport();
		} finally {
			receiver.Stop();
		}
		string report = File.ReadAllText(Directory.GetFiles(folder).Single());
		Assert.Contains(IssueReporter.GetDebugForPlayer().Split('\n')[0], report);
		Assert.Contains("money = " + Player.currentPlayer.money, report);
		Assert.Contains(GameManager.instance.players[1].GetComponent<Player>().title + " (bot)", report);

		// With no receiver the send fails quietly and the game goes on.
		IssueReporter.SendReport();
		Harness.Wait(0.5f);
		Assert.Null(UnityEngine.Headless.lastException);
	}
}
