/*
 * Checks Localization and language switching: key lookups and the placeholder for a missing key,
 * open texts and card titles redrawn in the new language, Russian and English year words, mood
 * words, colour tags, and a scene label bound to a key.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
	[Fact]
	public void LanguageSwitchChangesTextsCardsAndOpenViews()
	{
		Harness.Boot();
		Harness.NewGame(false);
		SettingsManager.instance.SetLanguage("ru");
		Assert.Equal("Деньги", Localization.StringForKey("balance_money"));
		Assert.Equal("Базовые расходы", Player.currentPlayer.basket.title);
		Assert.Contains("Деньги", BalanceTexts());

		SettingsManager.instance.SetLanguage("en");
		Assert.Equal("Money", Localization.StringForKey("balance_money"));
		Assert.Equal("Basic costs", Player.currentPlayer.basket.title);
		// the open balance sheet is redrawn in the new language
		Assert.Contains("Money", BalanceTexts());
		Assert.DoesNotContain("Деньги", BalanceTexts());
	}

	[Fact]
	public void YearWordFollowsTheNumber()
	{
		Harness.Boot();
		SettingsManager.instance.SetLanguage("ru");
		// Russian picks the form by the last digits: 1 and 21 take one form, 3 another, and 5, 12
		// and 111 the third, since endings from 11 to 14 take the many form.
		Assert.Equal(new[] { "год", "года", "лет", "лет", "год", "лет" },
			new[] { 1, 3, 5, 12, 21, 111 }.Select(n => Localization.units.yearForValue(n)));
		SettingsManager.instance.SetLanguage("en");
		Assert.Equal("year", Localization.units.yearForValue(1));
		Assert.Equal("years", Localization.units.yearForValue(21));
	}

	[Fact]
	public void MissingKeyShowsPlaceholder()
	{
		Harness.Boot();
		SettingsManager.instance.SetLanguage("en");
		Assert.Equal("#en:noSuchKey", Localization.StringForKey("noSuchKey"));
		// an explicit language wins over the current one
		Assert.Equal("Деньги", Localization.StringForKey("balance_money", "ru"));
	}

	[Fact]
	public void MoodWordByBand()
	{
		Harness.Boot();
		SettingsManager.instance.SetLanguage("en");
		Assert.Equal(new[] { "awful", "low", "steady", "good", "great" },
			new[] { 0, 39, 50, 79, 100 }.Select(Localization.StringFromMood));
	}

	[Fact]
	public void TaggedStringGetsColour()
	{
		Harness.Boot();
		// Each ^ and letter closes the colour before it and opens its own; an unknown letter, Q
		// here, gives the colour of the second case.
		Assert.Equal("a<color=#E04848>b</color><color=#3CB44B>c</color>", Localization.RichStrFromTaggedStr("a^Rb^Gc"));
		Assert.Equal("<color=#FFFFFF>x</color>", Localization.RichStrFromTaggedStr("^Qx"));
	}

	[Fact]
	public void SceneLabelFollowsLanguage()
	{
		Harness.Boot();
		var label = new GameObject("label").AddComponent<Text>();
		// A text set to # and a key follows later language changes.
		label.text = "#ui_quit";
		SettingsManager.instance.SetLanguage("en");
		Assert.Equal("Quit", label.text);
		SettingsManager.instance.SetLanguage("ru");
		Assert.Equal("Выход", label.text);
	}

	static string[] BalanceTexts()
	{
		Transform view = UIManager.instance.balanceView.transform;
		// Of every Text found, keeps those that are the balance view or lie below it.
		return Object.FindObjectsOfType<Text>().Where(t => UnderView(t.transform, view)).Select(t => t.text).ToArray();
	}

	static bool UnderView(Transform t, Transform view)
	{
		for (; t != null; t = t.parent)
			if (t == view) return true;
		return false;
	}
}
