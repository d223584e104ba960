/*
 * Runs the bank screen with two tabs, loans and deposits. Each tab is a panel whose scroll content
 * is rebuilt from the current player's decks. SelectTab and SelectCard both set the tab and call
 * UpdateUI, which recolors the tab buttons, shows one panel, moves its content to the top and
 * recreates the item rows. SelectCard also stores the card, and the next FixedUpdate scrolls to
 * the row holding it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BankView : MonoBehaviour
{
	public enum BankTab
	{
		Loan, Deposit
	}

	private BankTab tab;

	[SerializeField] private Button creditTab;
	[SerializeField] private Button depositTab;
	[SerializeField] private RectTransform panelLoan;
	[SerializeField] private RectTransform panelDeposit;
	[SerializeField] private RectTransform contentLoan;
	[SerializeField] private RectTransform contentDeposit;
	[SerializeField] private LoanNewView loanNewView;
	[SerializeField] private GameObject loanItemViewPrefab;
	[SerializeField] private DepositShortView depositShortView;
	[SerializeField] private GameObject depositLongViewPrefab;

	private ColorBlock tabColorsNormal;
	private ColorBlock tabColorsSelected;

	private Card scrollToCard;

	/// <summary>
	/// A view that is still visible but fading out counts as off.
	/// </summary>
	public bool isOn
	{
		get { return isActiveAndEnabled && !fader.isFadingOut; }
	}

	public FadeInOut fader;
	public void Show()
	{
		fader.FadeIn();
		UIManager.instance.ActivateView(gameObject);
	}

	public void Hide()
	{
		// Only fades out; the tab and the built rows stay as they are until the next UpdateUI.
		fader.FadeOut();
	}

	void Awake()
	{
		creditTab.onClick.AddListener(() => { SelectTab(BankTab.Loan); });
		depositTab.onClick.AddListener(() => { SelectTab(BankTab.Deposit); });
		// The selected style is the normal ColorBlock with normalColor replaced by pressedColor,
		// so the chosen tab looks pressed while at rest; both blocks come from the credit tab and
		// are applied to both tabs.
		tabColorsNormal = creditTab.GetComponent<Button>().colors;
		tabColorsSelected = tabColorsNormal;
		tabColorsSelected.normalColor = tabColorsSelected.pressedColor;
	}

	public void SelectCard(Card card)
	{
		if (card == null)
		{
			return;
		}

		BankTab newTab;
		// Deposit is tested before loan, so a card flagged as both opens the deposit tab; a card
		// with neither flag is ignored and sets no scroll target.
		if (card.isDeposit)
		{
			newTab = BankTab.Deposit;
		}
		else if (card.isLoan)
		{
			newTab = BankTab.Loan;
		}
		else
		{
			return;
		}
		// The lists are rebuilt only when the view is inactive, the tab changes, or the card id
		// contains "@deposit_short"; otherwise the existing rows are kept and only the scroll
		// target changes.
		bool needUpdate = !gameObject.activeSelf || newTab != tab || card.id.Contains("@deposit_short");//Позитивный хак чтобы заново отрисовывать всегда новый список
		if (needUpdate)
		{
			tab = newTab;
			UpdateUI();
		}
		// Set after any rebuild, so FixedUpdate searches the rows just created.
		scrollToCard = card;
	}

	void FixedUpdate()
	{
		// Scrolling waits for FixedUpdate, and scrollToCard is cleared after one pass whether or
		// not a row held the card.
		if (scrollToCard != null)
		{
			if (scrollToCard.isDeposit)
			{
				foreach (RectTransform child in contentDeposit)
				{
					if (child.GetComponent<DepositLongView>() != null && child.GetComponent<DepositLongView>().card == scrollToCard)
					{
						// For example, with row offsetMax.y -300, a panel 400 high and a row 100
						// high, this gives 300 + 150 = 450. The result is then clamped between 0
						// and the content height.
						float yOffset = -child.offsetMax.y + (panelDeposit.sizeDelta.y / 2.0f - child.sizeDelta.y / 2.0f);
						yOffset = Mathf.Clamp(yOffset, 0.0f, contentDeposit.sizeDelta.y);
						contentDeposit.offsetMax = new Vector2(contentDeposit.offsetMax.x, yOffset);
						break;
					}
				}
			}
			else if (scrollToCard.isLoan)
			{
				foreach (RectTransform child in contentLoan)
				{
					if (child.GetComponent<LoanItemView>() != null && child.GetComponent<LoanItemView>().card == scrollToCard)
					{
						float yOffset = -child.offsetMax.y + (panelLoan.sizeDelta.y / 2.0f - child.sizeDelta.y / 2.0f);
						yOffset = Mathf.Clamp(yOffset, 0.0f, contentLoan.sizeDelta.y);
						contentLoan.offsetMax = new Vector2(contentLoan.offsetMax.x, yOffset);
						break;
					}
				}
			}
			scrollToCard = null;
		}
	}

	public void SelectTab(BankTab _tab)
	{
		tab = _tab;
		UpdateUI();
	}

	public void UpdateUI()
	{
		depositTab.GetComponent<Button>().colors = (tab == BankTab.Deposit) ? tabColorsSelected : tabColorsNormal;
		creditTab.GetComponent<Button>().colors = (tab == BankTab.Loan) ? tabColorsSelected : tabColorsNormal;
		panelDeposit.gameObject.SetActive(tab == BankTab.Deposit);
		panelLoan.gameObject.SetActive(tab == BankTab.Loan);

		if (tab == BankTab.Loan)
		{
			// Each branch first puts the content back at the top. It then destroys only rows
			// carrying that list's row component, so any other child of the content stays.
			contentLoan.offsetMax = new Vector2(contentLoan.offsetMax.x, 0.0f);
			List<GameObject> children = new List<GameObject>();
			foreach (RectTransform child in contentLoan)
			{
				if (child.GetComponent<LoanItemView>() != null)
				{
					children.Add(child.gameObject);
				}
			}
			children.ForEach(child => Destroy(child));

			// The loan offer is for the card of the first open view in this order: the event view
			// unless its card is a stock, then the education view, then the card view's lot.
			Card card = null;
			if (UIManager.instance.eventView.isOn && !UIManager.instance.eventView.card.isStock)
			{
				card = UIManager.instance.eventView.card;
			}
			else if (UIManager.instance.educationView.isOn)
			{
				card = UIManager.instance.educationView.card;
			}
			else if (UIManager.instance.cardView.isOn)
			{
				// A copy: the loan covers the lot price too, while the lot's own card stays as it is.
				card = UIManager.instance.cardView.lot.card.DeepCopy();
				// With a card price of -1000 and a lot price of 200, the copy ends with price
				// -1200 and loanSumMax raised by 200.
				card.price -= UIManager.instance.cardView.lot.price;
				card.loanSumMax += UIManager.instance.cardView.lot.price;
			}

			bool hasLoanForCard = card != null && Player.currentPlayer.HasLoanForCard(card);
			// A new loan is offered only for a cost (negative price) with a positive maximum sum
			// and term. An existing loan for the card hides the form; otherwise the form is shown
			// with no card.
			bool canAddLoan = card != null && card.price < 0 && card.loanSumMax > 0 && card.loanYearsMax > 0;
			if (hasLoanForCard)
			{
				loanNewView.gameObject.SetActive(false);
			}
			else if (canAddLoan)
			{
				loanNewView.gameObject.SetActive(true);
				loanNewView.Setup(card);
			}
			else
			{
				loanNewView.gameObject.SetActive(true);
				loanNewView.Setup(null);
			}

			// Adds one row per card in the player's loan deck. Parenting with false keeps the
			// prefab's local layout values.
			foreach (Card loanCard in Player.currentPlayer.decks[(int)CardCategory.Loan])
			{
				var go = GameObject.Instantiate<GameObject>(loanItemViewPrefab);
				go.transform.SetParent(contentLoan, false);
				go.GetComponent<LoanItemView>().Setup(loanCard);
			}
		}
		else if (tab == BankTab.Deposit)
		{
			contentDeposit.offsetMax = new Vector2(contentDeposit.offsetMax.x, 0.0f);
			List<GameObject> children = new List<GameObject>();
			foreach (RectTransform child in contentDeposit)
			{
				if (child.GetComponent<DepositLongView>() != null)
				{
					children.Add(child.gameObject);
				}
			}
			children.ForEach(child => Destroy(child));

			// The short deposit view is reset with 0 on every rebuild. The two base deposit ids
			// are skipped below, so only other deposit cards get long rows.
			depositShortView.Setup(0);

			foreach (Card depositCard in Player.currentPlayer.decks[(int)CardCategory.Deposit])
			{
				if (depositCard.id == "@deposit_short" || depositCard.id == "@deposit_long")
				{
					continue;
				}
				var go = GameObject.Instantiate<GameObject>(depositLongViewPrefab);
				go.transform.SetParent(contentDeposit, false);
				go.GetComponent<DepositLongView>().Setup(depositCard);
				go.SetActive(true);
			}
			// новый вклад
			var goNew = GameObject.Instantiate<GameObject>(depositLongViewPrefab);
			// This row with a null card always comes last, after the existing deposits.
			goNew.transform.SetParent(contentDeposit, false);
			goNew.GetComponent<DepositLongView>().Setup(null);
			goNew.SetActive(true);
		}
	}
}
