/*
 * Shows the player's debt as a two-step screen. Setup records the debt and shows step one,
 * LetsDoIt switches to step two, and UpdateUI shows how much of the debt is now covered. Continue
 * is enabled once money is zero or above. ContinueGame then closes the screen, while GameOver ends
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailView : MonoBehaviour
{
	[SerializeField] Text headerLabel;
	[SerializeField] Text totalSumLabel;
	[SerializeField] Text closedSumLabel;
	[SerializeField] Text remainSumLabel;
	[SerializeField] Button continueButton;
	[SerializeField] GameObject step1Object;
	[SerializeField] GameObject step2Object;

	long totalSum;
	long closedSum;
	long remainSum;

	public FadeInOut fader;

	public bool isOn
	{
		get { return isActiveAndEnabled && !fader.isFadingOut; } 
	}

	public void Show()
	{
		fader.FadeIn();
		UIManager.instance.ActivateView(this.gameObject);
		UpdateUI();
	}

	public void Hide()
	{
		fader.FadeOut();
	}
	
	public void Setup()
	{
		// Setup must run while money is negative so the debt is positive.
		totalSum = -Player.currentPlayer.money;
		step1Object.SetActive(true);
		step2Object.SetActive(false);
	}

	public void UpdateUI()
	{
		// Covered part is the debt minus the remaining deficit, kept between zero and the debt.
		// Example: debt 500 and money -200 give 300 covered and 200 left.
		closedSum = (long)Mathf.Clamp(totalSum + Player.currentPlayer.money, 0, totalSum);
		remainSum = totalSum - closedSum;
		
		totalSumLabel.text = totalSum.ToString("N0") + "\u00a0" + Localization.units.currency;
		closedSumLabel.text = closedSum.ToString("N0") + "\u00a0" + Localization.units.currency;
		remainSumLabel.text = remainSum.ToString("N0") + "\u00a0" + Localization.units.currency;
		
		continueButton.interactable = (Player.currentPlayer.money >= 0);
	}
	
	public void LetsDoIt()
	{
		UpdateUI();

		step1Object.SetActive(false);
		step2Object.SetActive(true);
	}

	public void GameOver()
	{
		Hide();
		UIManager.instance.ShowGameOver(false);
	}

	public void ContinueGame()
	{
		gameObject.SetActive(false);
		LogManager.instance.Message(Localization.StringForKey("logFailPassed"), null);
		GameManager.instance.checkQueue = true;
	}
}
