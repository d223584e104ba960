/*
 * Checks that an achievement counted from taken cards starts over on ResetData and writes its log
 * line only once after its count is reached.
 */
using System.Linq;
using Achievements;
using Assets.Scripts.Utils;
using Xunit;

public class AchievementsTests
{
	[Fact]
	public void ListedCardTakenCountTimesLogsOnceAndResetCountsAgain()
	{
		Harness.Boot();
		Harness.NewGame();
		Player player = Player.currentPlayer;
		Card dentist = CardsDeck.instance.GetCardByID("dentist");
		string log = "Achievement: a healthy smile";
		System.Func<int> logged = () => LogManager.instance.text.text.Split('\n').Count(line => line.Contains(log));

		// achievements.json: three dentist visits.
		MonoBehaviourSingleton<AchievementsManager>.Instance.ResetData();
		player.TakeCard(dentist);
		player.TakeCard(dentist);
		MonoBehaviourSingleton<AchievementsManager>.Instance.ResetData();
		player.TakeCard(dentist);
		player.TakeCard(dentist);
		// Only the two takes after the reset count, one short of the three.
		Assert.Equal(0, logged());
		player.TakeCard(dentist);
		player.TakeCard(dentist);
		// The third take reaches the count and the fourth adds nothing, so there is exactly one
		// line.
		Assert.Equal(1, logged());
	}
}
