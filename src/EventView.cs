/*
 * Presents one event card to the current player and applies the player's choice. ShowWithCard
 * first runs SetupCard, which copies the card, resets the stock and option state and sets up the
 * fixed widgets. It then lets a bot decide at once, or fades the panel in for a human. UpdateUI
 * rebuilds the option buttons and stat rows inside content on every selection, and recomputes
 * which buttons are shown or enabled and which notice is visible. Ok, Cancel, BuyStock and
 * ConfirmSell each hide the panel, apply their effect to the current player and set the game
 * manager's checkQueue flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System;
using Random = UnityEngine.Random;


public class EventView : MonoBehaviour
{
	[SerializeField] private RectTransform content;
	[SerializeField] private GameObject rowPrefab;
	[SerializeField] private GameObject optionButtonPrefab;
	[SerializeField] private GameObject dreamRow;
	[SerializeField] private Image dreamImage;
	[SerializeField] private GameObject stockRow;
	[SerializeField] private Text stockSumLabel;
	[SerializeField] private Text stockPriceLabel;
	[SerializeField] private InputField stockCountField;
	[SerializeField] private Text title;
	[SerializeField] private Text description;
	[SerializeField] private Image image;
	[SerializeField] private Button okButton;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Button stockUpButton;
	[SerializeField] private Button stockDownButton;
	[SerializeField] private Button bankButton;
	[SerializeField] private Button marketButton;
	[SerializeField] private GameObject marketPanel;
	[SerializeField] private GameObject sellGroup;
	[SerializeField] private InputField marketPriceField;
	[SerializeField] private Button confirmButton;
	[SerializeField] private GameObject redNotifObject;
	[SerializeField] private GameObject yellowNotifObject;
	[SerializeField] private GameObject biplanNotifObject;
	[SerializeField] private Text redNotifText;
	[SerializeField] private Image backgroundImage;
	[SerializeField] private Image borderImage;

	public List<Sprite> backgroundSprites;
	public List<Color> backgroundColors;

	public FadeInOut fader;
	
	/// <summary>
	/// Per-share price read from StockManager for stock cards, and zero otherwise. The code treats
	/// it as a negative cost, negating it for labels and when dividing money by it.
	/// </summary>
	private int stockPrice;
	private int stockCount;
	
	/// <summary>
	/// Holds the copy made in SetupCard. UpdateForOption, BuyStock and the realty bonus all write
	/// into this instance.
	/// </summary>
	public Card card;
	/// <summary>
	/// -1 means no option is chosen. UpdateUI also treats any value at or past options.Count as no
	/// choice.
	/// </summary>
	public int optionIndex;

	/// <summary>
	/// True while the view is active and not fading out, so a panel that is closing counts as off.
	/// </summary>
	public bool isOn
	{
		get { return isActiveAndEnabled && !fader.isFadingOut; } 
	}

	/// <summary>
	/// Total for the entered share count. With a negative price the product is negative: BuyStock
	/// passes it straight to moneyOp, and StockCountChanged negates it for the label.
	/// </summary>
	private int stockSum
	{
		get { return Helpers.SafeIntMultiply(stockCount, stockPrice); }
	}

	/// <summary>
	/// Once this is true, UpdateUI hides every unchosen option and locks the option, cancel, market
	/// and bank buttons, while OK stays enabled, so the choice can no longer change.
	/// </summary>
	private bool loanTaked
	{
		get
		{
			return Player.currentPlayer.HasLoanForCard(card);
		}
	}

	public bool CanBeCanceled
	{
		get { return cancelButton.isActiveAndEnabled; }
	}

	public bool CanBeApplied
	{
		get { return okButton.interactable; }
	}

	/// <summary>
	/// Bots never see the panel; MakeBotDesicion ends in Ok, Cancel or BuyStock. SetupCard must run
	/// first because the bot logic reads the copied card and stockPrice.
	/// </summary>
	public void ShowWithCard(Card card)
	{
		SetupCard(card);
		if (Player.currentPlayer.isBot)
		{
			MakeBotDesicion();
		}
		else
		{
			fader.FadeIn();
			UIManager.instance.ActivateView(this.gameObject);
		}
	}

	public void Hide()
	{
		fader.FadeOut();
	}

	private void Awake()
	{
		bankButton.onClick.AddListener(() =>
		{
			UIManager.instance.ShowBank(null);
		});

		if (!UIManager.isHD)
		{
			return;
		}

		for (int i = 0; i < backgroundSprites.Count; i++)
		{
			Sprite sprite = backgroundSprites[i];
			Sprite hdSprite = UIManager.instance.GetImageByName(sprite.name + "@2x", UIManager.instance.uiKitImages);
			if (hdSprite != null)
			{
				backgroundSprites[i] = hdSprite;
			}
		}
	}

	/// <summary>
	/// A null card falls back to the deck's empty card. Stock count, price and option index are
	/// reset before anything reads them, because the same view is reused for each card.
	/// </summary>
	private void SetupCard(Card setupCard)
	{
		if (setupCard == null)
		{
			setupCard = CardsDeck.instance.GetEmptyCard();
		}
		this.card = setupCard.DeepCopy();

		stockCount = 0;
		stockPrice = 0;
		optionIndex = -1;

		title.text = card.subtitle;

		dreamRow.SetActive(card.isDream);
		if (card.isDream)
		{
			dreamImage.sprite = UIManager.instance.GetImageByName(card.image, UIManager.instance.dreamImages);
			image.sprite = UIManager.instance.GetImageByName(card.category.ToString(), UIManager.instance.eventImages);
		}
		else
		{
			image.sprite = UIManager.instance.GetImageByName(card.image, UIManager.instance.eventImages);
		}

		description.text = Helpers.StringWithVars(card.description, Helpers.VarsDictWithCard(card));
		// Prefills the asking price as the card's cost, negated to make it positive, times the
		// default market factor.
		marketPriceField.text = ((-card.price) * SettingsManager.marketOpportunityDefaultPtice).ToString();

		marketPanel.SetActive(false);
		redNotifObject.SetActive(false);
		yellowNotifObject.SetActive(false);
		biplanNotifObject.SetActive(false);

		content.offsetMax = new Vector2(content.offsetMax.x, 0);

		// Stock cards swap the OK button for a buy button, plus a short button when the card
		// allows short positions. Both stay disabled until StockCountChanged sees a positive
		// count.
		if (card.isStock)
		{
			stockPrice = StockManager.instance.StockPriceForID(card.id);

			okButton.gameObject.SetActive(false);
			stockDownButton.gameObject.SetActive(card.shortPosition);
			stockUpButton.gameObject.SetActive(true);
			stockCountField.text = string.Empty;

			stockSumLabel.text = "0" + " " + Localization.units.currency;
			stockRow.gameObject.SetActive(true);
			// Passing false keeps the row's local layout values when it moves under content.
			stockRow.GetComponent<RectTransform>().SetParent(content, false);

			stockUpButton.interactable = false;
			stockDownButton.interactable = false;
		}
		else
		{
			okButton.gameObject.SetActive(true);
			stockUpButton.gameObject.SetActive(false);
			stockDownButton.gameObject.SetActive(false);
			stockRow.gameObject.SetActive(false);
		}
		// The category's integer value indexes both lists, so each list needs one entry per
		// category, in enum order.
		backgroundImage.sprite = backgroundSprites[(int)card.category];
		borderImage.color = backgroundColors[(int)card.category];

		UpdateUI();
	}

	/// <summary>
	/// Called on setup and on each option click. It applies the chosen option to the card, removes
	/// the previously generated rows, re-creates option buttons and stat rows, then recomputes
	/// button states and notices.
	/// </summary>
	public void UpdateUI()
	{
		if (card == null)
		{
			return;
		}

		// An index outside the list, including -1, means no option is applied.
		bool choosedOption = (card.options.Count > 0) && (optionIndex != -1) && (optionIndex < card.options.Count);
		if (choosedOption)
		{
			CardOption choosedCardOption = card.options[optionIndex];
			card.UpdateForOption(choosedCardOption);
		}

		List<GameObject> gameObjectsForDestroy = new List<GameObject>();
		// Generated rows and buttons are found by clone names that contain the prefab names, so
		// fixed children such as the stock row are kept. They are collected first so the transform
		// is not changed while it is being enumerated.
		foreach (RectTransform child in content)
		{
			if (child.gameObject.name.Contains(rowPrefab.name) || child.gameObject.name.Contains(optionButtonPrefab.name))
			{
				gameObjectsForDestroy.Add(child.gameObject);
			}
		}
		gameObjectsForDestroy.ForEach(delegate(GameObject child)
			{
				Destroy(child);
			}
		);

		// Options the player cannot get are skipped. After a loan only the chosen option remains,
		// shown but not clickable.
		for (int i = 0; i < card.options.Count; i++)
		{
			CardOption cardOption = card.options[i];
			var choosed = optionIndex == i;
			var canGetACardOption = Player.currentPlayer.canGetACardOption( cardOption );
			if(!canGetACardOption)
				continue;
			if (loanTaked && !choosed)
				continue;
			GameObject newOption = Instantiate(optionButtonPrefab);
			RectTransform newOptionTransform = newOption.GetComponent<RectTransform>();
			newOptionTransform.SetParent(content, false);
			newOption.GetComponentInChildren<Text>().text = cardOption.title;
			newOption.GetComponent<Button>().interactable = !loanTaked;
			newOption.transform.Find("Marker").GetComponent<Image>().enabled = (choosed);
			// Copied per iteration so each listener captures its own index, not the loop variable.
			int index = i;
			newOption.GetComponent<Button>().onClick.AddListener(() => OptionSelected(index));

		}

		// Stat rows appear only once an option is chosen, or when the card has no options.
		// Example: a price of -500 shows 500 under the negative-price label.
		if (choosedOption || card.options.Count == 0)
		{
			if (card.isStock)
			{
				stockPriceLabel.text = (-stockPrice).ToString("N0") + " " + Localization.units.currency;
			}
			else
			{
				if (card.price < 0)
				{
					OutputElementView(Localization.StringForKey("card_priceNegative"), -card.price, Localization.units.currency);
				}
				else if (card.price > 0)
				{
					OutputElementView(Localization.StringForKey("card_pricePositive"), card.price, Localization.units.currency);
				}
			}

			float bonus = Player.currentPlayer.BonusForCard(card);
			int income = card.incomeWithBonus;

			// A business that pays nothing yet but has a delay shows the income of its first
			// delayed entry instead.
			if ((income == 0) && (card.delay > 0) && (card.isBusiness))
			{
				income = card.delayed[0].income;
			}

			if (income < 0)
			{
				string unit = Localization.units.currency;
				OutputElementView(Localization.StringForKey("card_expense"), income, unit);
			}
			else if (income > 0)
			{
				string unit = Localization.units.currency;
				// Without a business plan, a predictable business shows a blurred income with the
				// bonus as a percentage, so 0.1 appears as ten percent. Otherwise the bonus is
				// shown as money, from income times bonus passed through MoneyCeil.
				if (card.isBusiness && !Player.currentPlayer.hasBusinessPlan() && card.predictable)
				{
					if (bonus > 0)
					{
						unit = "(+" + bonus.ToString("P0") + ") " + unit;
					}
					if (bonus < 0)
					{
						unit = "(" + bonus.ToString("P0") + ") " + unit;
					}
					OutputElementView(Localization.StringForKey("card_income"), Helpers.BlurStringFromInt(income, true, SettingsManager.blurOffsetEmotional), unit);
				}
				else
				{
					if (bonus > 0)
					{
						unit = "(+" + Helpers.MoneyCeil(income * bonus, 1f).ToString("N0") + ") " + unit;
					}
					if (bonus < 0)
					{
						unit = "(" + Helpers.MoneyCeil(income * bonus, 1f).ToString("N0") + ") " + unit;
					}
					// Realty first stores the market's realty bonus on the card, then shows
					// incomeWithBonus read after that assignment instead of the income computed
					// above.
					if (card.isRealty)
					{
						card.bonusRealty = StockManager.instance.realtyBonus;
						OutputElementView(Localization.StringForKey("card_income"), card.incomeWithBonus, unit);
					}
					else
					{
						OutputElementView(Localization.StringForKey("card_income"), income, unit);
					}
				}
			}

			// Time costs are negative. A predictable business without a plan shows the hours
			// blurred with the negated emotional offset.
			if (card.time < 0)
			{
				if (card.isBusiness && !Player.currentPlayer.hasBusinessPlan() && card.predictable)
				{
					OutputElementView(Localization.StringForKey("card_timeNegative"), Helpers.BlurStringFromInt(-card.time, true, -SettingsManager.blurOffsetEmotional), Localization.units.time);
				}
				else
				{
					OutputElementView(Localization.StringForKey("card_timeNegative"), -card.time, Localization.units.time);
				}
			}
			else if (card.time > 0)
			{
				OutputElementView(Localization.StringForKey("card_timePositive"), card.time, Localization.units.time);
			}

			// The months until profit are always blurred: with the emotional offset without a
			// plan, and with the rational offset when the player has one.
			if (card.isBusinessInProcess && card.predictable)
			{
				if (!Player.currentPlayer.hasBusinessPlan())
				{
					OutputElementView(Localization.StringForKey("card_delayProfit"), Helpers.BlurStringFromInt(card.delay, true, -SettingsManager.blurOffsetEmotional), Localization.units.month);
				}
				else
				{
					OutputElementView(Localization.StringForKey("card_delayProfit"), Helpers.BlurStringFromInt(card.delay, true, -SettingsManager.blurOffsetRational), Localization.units.month);
				}
			}

			if (card.duration > 0)
			{
				OutputElementView(Localization.StringForKey("card_duration"), card.duration, Localization.units.month);
			}

            // The ROI and hourly rows below appear only when this is true.
            bool hasBusinessPlan = Player.currentPlayer.hasBusinessPlan() && card.predictable;

            if (card.isBusiness && income > 0 && card.price < 0)
            {
                if (hasBusinessPlan)
                {
                    // Annual ROI is twelve months of income divided by the cost. Example: income
                    // 100 and price -6000 give 1200 / 6000 = 0.2, shown as 20%. Rounding to one
                    // decimal first makes 0.26 show as 30%.
                    double roi = ((float)(income * 12) / -card.price);
                    roi = Math.Round(roi, 1);
                    string bonusROIText = "";
                    if (bonus != 0)
                    {
                        double bonusROI = ((float)(Helpers.MoneyCeil(income * bonus, 1f) * 12) / -card.price);
                        bonusROI = Math.Round(bonusROI, 1);
                        if (bonus > 0 && bonusROI != 0f)
                        {
                            bonusROIText = "(+" + bonusROI.ToString("P0") + ")";
                        }
                        if (bonus < 0 && bonusROI != 0f)
                        {
                            bonusROIText = "(" + bonusROI.ToString("P0") + ")";
                        }
                    }
                    OutputElementView(Localization.StringForKey("card_roi"), roi.ToString("P0"), bonusROIText);
                }
            }

            if (card.isBusiness && income > 0 && card.time < 0)
            {
                if (hasBusinessPlan)
                {
                    // Income per hour of time spent, truncated toward zero. Example: income 1000
                    // and time -40 give 25.
                    int hourlyIncomeInt = (int)((float)income / -card.time);
                    int bonusHourlyIncomeInt = (int)((float)Helpers.MoneyCeil(income * bonus, 1f) / -card.time);
                    string hourlyIncomeUnit = Localization.units.hourPrice;
                    if (bonus > 0)
                    {
                        hourlyIncomeUnit = "(+" + bonusHourlyIncomeInt.ToString("N0") + ") " + hourlyIncomeUnit;
                    }
                    if (bonus < 0)
                    {
                        hourlyIncomeUnit = "(" + bonusHourlyIncomeInt.ToString("N0") + ") " + hourlyIncomeUnit;
                    }
                    OutputElementView(Localization.StringForKey("card_hourPrice"), hourlyIncomeInt, hourlyIncomeUnit);
                }
            }

        }

		// Player time is clamped to 0–999 before the comparison. Both checks compare against the
		// card's cost negated.
		int freeTime = Mathf.Clamp(Player.currentPlayer.time, 0, 999);
		bool timeEnough = (freeTime >= -card.time);
		bool moneyEnough = (Player.currentPlayer.money >= -card.price);
		bool canTakeLoanForCard = Player.currentPlayer.canTakeLoanForCard(card);

        // Selling the opportunity is offered only for sellable business or realty cards, and only
        // when there is more than one player.
        sellGroup.SetActive((card.canBeSaled && (card.isBusiness || card.isRealty)) && GameManager.instance.players.Count > 1);
		bankButton.gameObject.SetActive(card.price < 0 && card.hasLoan);
		cancelButton.gameObject.SetActive(card.reject);

		// The first matching case sets the red notice text. Whether the notice is shown at all is
		// decided after okButton is set.
		if (!moneyEnough && !timeEnough && card.reject)
		{
			redNotifText.text = Localization.StringForKey("card_noMoneyNoTime");
		}
		else if (!moneyEnough && canTakeLoanForCard)
		{
			redNotifText.text = Localization.StringForKey("card_noMoney");
		}
		else if (!moneyEnough && !canTakeLoanForCard)
		{
			redNotifText.text = Localization.StringForKey("card_noMoneyNoLoan");
		}
		else if (!timeEnough)
		{
			redNotifText.text = Localization.StringForKey("card_noTime");
		}
		
		// A taken loan always enables OK. Otherwise OK needs a choice when options exist, and also
		// enough money and time, a card that cannot be rejected, or a work card. Because && binds
		// tighter than ||, loanTaked sits outside the option check.
		okButton.interactable = loanTaked || ((moneyEnough && timeEnough) || !card.reject || card.isWork) && ((card.options.Count == 0) || (optionIndex != -1));
		bankButton.interactable = (timeEnough || !card.reject) && !loanTaked;
		cancelButton.interactable = !loanTaked;
		
		marketButton.interactable = !loanTaked;
		marketButton.gameObject.SetActive(card.category != CardCategory.Other);
		
		// The market panel keeps its current visibility unless a loan is taken, which closes it.
		marketPanel.SetActive(marketPanel.activeSelf && !loanTaked);
		
		// Shown only while OK is disabled and a choice is made or not needed, so an unanswered
		// option list shows no warning.
		redNotifObject.SetActive(!okButton.interactable && ((card.options.Count == 0) || (optionIndex != -1)));
		// Warns that no loan is available for a card with a cost, in cases where the card could
		// otherwise be taken or ignored.
		yellowNotifObject.SetActive(!canTakeLoanForCard && (card.price < 0) && (timeEnough && moneyEnough || !card.reject));
        biplanNotifObject.SetActive(card.isBusiness && !Player.currentPlayer.hasBusinessPlan() && card.predictable);
    }

	public void OptionSelected(int index)
	{
		optionIndex = index;
		UIManager.instance.bankView.Hide();
		UpdateUI();
	}

	/// <summary>
	/// Integer Random.Range excludes the upper bound, so the index is within range. With no options
	/// it returns 0, which UpdateUI ignores as out of range.
	/// </summary>
	public void SelectRandomOption()
	{
		OptionSelected(Random.Range(0, card.options.Count));
	}

	/// <summary>
	/// Stock cards take the AI's share count clamped to what money affords, and rejecting happens
	/// when that is zero. Other cards try each obtainable option in shuffled order, applying it to
	/// the card until the AI accepts one. Without obtainable options the card is judged as it
	/// stands.
	/// </summary>
	private void MakeBotDesicion()
	{
		if (card.isStock)
		{
			// stocks
			if (stockPrice != 0)
			{
				stockCount = AIManager.instance.StockCountForTaking(card, Player.currentPlayer);
				// Dividing by -stockPrice gives a positive count for a negative price, and none
				// for a bot in debt. The zero price case is handled separately to avoid dividing by
				// zero.
				stockCount = Mathf.Clamp(stockCount, 0, Mathf.Max(0, (int)(Player.currentPlayer.money / -stockPrice)));
			}
			else
			{
				stockCount = 0;
			}

			if (stockCount == 0)
			{
				Cancel();
			}
			else
			{
				BuyStock(false);
			}
			return;
		}
		
		bool takeCard = false;
		
		List<CardOption> options = new List<CardOption>(card.options);
		List<CardOption> possibleOptions = new List<CardOption>();
		foreach (CardOption cardOption in options)
		{
			if(Player.currentPlayer.canGetACardOption( cardOption ))
			{
				possibleOptions.Add( cardOption );
			}
		}
		if(possibleOptions.Count > 0)
		{
			possibleOptions.Shuffle();
			foreach(CardOption cardOption in possibleOptions)
			{
				card.UpdateForOption(cardOption);
				takeCard = AIManager.instance.TakeOrRejectCard(card, Player.currentPlayer);
				if(takeCard)
				{
					break;
				}
			}
		}
		else
		{
			takeCard = AIManager.instance.TakeOrRejectCard(card, Player.currentPlayer);
		}
		
		if (takeCard)
		{
			Ok();
		}
		else
		{
			Cancel();
		}
	}

	/// <summary>
	/// Long positions pay stockSum now. Short positions pay nothing up front and get a fixed
	/// duration instead.
	/// </summary>
	public void BuyStock(bool shortPosition)
	{
		Hide();
		card.price = stockPrice;
		card.stockCount = stockCount;
		card.shortPosition = shortPosition;
		card.id += '#' + Helpers.RandomString(8); // нужно для уникальности становившихся разными карт
		if (shortPosition)
		{
			card.duration = SettingsManager.shortPositionDuration;
		}
		else
		{
			Player.currentPlayer.moneyOp(stockSum, true);
		}
		Player.currentPlayer.TakeCard(card, true);
		LogManager.instance.Message(Localization.StringForKey(!shortPosition ? "logTakedStock" : "logTakedStockShort"), Helpers.VarsDictWithCard(card));
		GameManager.instance.checkQueue = true;
	}

	public void Ok()
	{
		Hide();

		if (card.id == "@fired")
		{
			Card firedCard = Player.currentPlayer.FindCard(card.remove);
			Player.currentPlayer.FireFromWork(firedCard, false, true);
		}
		else
		{
			if(card.forAllPlayers)
			{
				foreach (GameObject p in GameManager.instance.players)
				{
					if (p != GameManager.instance.currentPlayer)
					{
						Player player = p.GetComponent<Player>();
						player.moneyOp(card.price, true);
						player.TakeCard( card, false );
					}
				}
			}
			
			if (Player.currentPlayer.money + card.price < 0 && card.hasLoan)
			{
				// The loan is the minimum allowed, capped at the maximum allowed. A card loan term
				// of zero or less falls back to the global maximum years.
				int newLoan = Player.currentPlayer.MinAllowedLoanForCard(card, 0);
				if (newLoan > Player.currentPlayer.MaxAllowedLoanForCard(card, 0))
				{
					newLoan = Player.currentPlayer.MaxAllowedLoanForCard(card, 0);
				}
				Player.currentPlayer.TakeLoan(newLoan, card.loanYearsMax <= 0 ? SettingsManager.loanYearsMax : card.loanYearsMax, card);
			}
			Player.currentPlayer.moneyOp(card.price, true);
			Player.currentPlayer.TakeCard(card, true);

			// The card's own log text wins. Otherwise dream, people and work cards get a generic
			// message, and other cards log nothing.
			if (card.logTaked.Length > 0)
			{
				LogManager.instance.Message(card.logTaked, Helpers.VarsDictWithCard(card));
			}
			else if (card.isDream)
			{
				LogManager.instance.Message(Localization.StringForKey("logTakedDream"), Helpers.VarsDictWithCard(card));
			}
			else if (card.isPeople)
			{
				LogManager.instance.Message(Localization.StringForKey("logTakedPeople"), Helpers.VarsDictWithCard(card));
			}
			else if (card.isWork)
			{
				LogManager.instance.Message(Localization.StringForKey("logTakedWork"), Helpers.VarsDictWithCard(card));
			}
		}
		GameManager.instance.checkQueue = true;
	}

	/// <summary>
	/// Hides the bank view as well before the player rejects the card.
	/// </summary>
	public void Cancel()
	{
		Hide();
		UIManager.instance.bankView.Hide();
		Player.currentPlayer.RejectCard(card);
		GameManager.instance.checkQueue = true;
	}
	
	/// <summary>
	/// Text that fails to parse, or parses to zero or less, clears the field and disables confirm.
	/// A value longer than the character limit is replaced by nines filling that limit.
	/// </summary>
	public void SellSumChanged()
	{	
		int sellSum = 0;
		int.TryParse(marketPriceField.text, out sellSum);
		
		if (sellSum <= 0)
		{
			marketPriceField.text = string.Empty;
			confirmButton.interactable = false;
		}
		else
		{
			if (sellSum.ToString().Length > marketPriceField.characterLimit)
			{
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < marketPriceField.characterLimit; i++)
				{
					stringBuilder.Append("9");
				}
				marketPriceField.text = stringBuilder.ToString();
			}
			confirmButton.interactable = true;
		}
	}
	
	/// <summary>
	/// Puts the card up as a market lot at the entered price, with a lifetime from Marketplace; the
	/// player does not take the card. Text that fails to parse gives a price of 0.
	/// </summary>
	public void ConfirmSell()
	{
		int sellSum = 0;
		int.TryParse(marketPriceField.text, out sellSum);
		
		MarketLot lot = new MarketLot(card, Player.currentPlayer, sellSum, Marketplace.LifetimeForOpportunity(card));
		Player.currentPlayer.lots.Add(lot);
		LogManager.instance.Message(Localization.StringForKey("logLotSaleOnOpportunity"), Helpers.VarsDictWithLot(lot));
		
		Hide();
		UIManager.instance.bankView.Hide();
		GameManager.instance.checkQueue = true;
	}

	/// <summary>
	/// Formats the number with group separators and forwards to the string overload.
	/// </summary>
	private Text OutputElementView(string elementText, int value, string unit, bool onlyTitle = false)
	{
		return OutputElementView(elementText, value.ToString("N0"), unit);
	}

	/// <summary>
	/// Adds one row under content. The prefab's child 0 must be the title text and child 1 the
	/// value text. The unit follows after a space only when it is non-empty.
	/// </summary>
	private Text OutputElementView(string elementText, string value, string unit, bool onlyTitle = false)
	{
		GameObject row = Instantiate(rowPrefab);
		RectTransform rect = row.GetComponent<RectTransform>();
		rect.SetParent(content, false);
		
		Text titleText = rect.GetChild(0).GetComponent<Text>();
		Text valueText = rect.GetChild(1).GetComponent<Text>();
		titleText.text = elementText;

		if (onlyTitle)
		{
			valueText.text = string.Empty;
		}
		else
		{
			valueText.text = value;
			if ((unit != string.Empty) && (unit != null))
			{
				valueText.text += " " + unit;
			}
		}
		return valueText;
	}

	/// <summary>
	/// Text that fails to parse sets the count to 0. The count is clamped to what the balance
	/// affords: money 1000 and price -300 allow 3, and a zero price allows none. Over-long input
	/// becomes nines filling the character limit.
	/// </summary>
	public void StockCountChanged()
	{
		int.TryParse(this.stockCountField.text, out this.stockCount);
		int maxCount = stockPrice == 0 ? 0 : (int)(Player.currentPlayer.money / -stockPrice);
		if (stockCount > maxCount)
		{
			stockCount = maxCount;
			stockCountField.text = stockCount.ToString();
		}
		
		if (this.stockCount.ToString().Length > this.stockCountField.characterLimit)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < this.stockCountField.characterLimit; i++)
			{
				stringBuilder.Append("9");
			}
			this.stockCountField.text = stringBuilder.ToString();
		}
		this.stockSumLabel.text = (-stockSum).ToString("N0") + " " + Localization.units.currency;
		this.stockUpButton.interactable = stockCount>0;
		this.stockDownButton.interactable = stockCount>0;
	}
}
