/*
 * Shows one card in a detail panel, either a card the current player holds or a market lot, and
 * drives the buy, sell, stop-selling, bank-loan and drop actions for it. Show calls Setup, which
 * stores the card and lot, rebuilds the property rows and then calls UpdateUI to choose which
 * buttons appear and whether they can be pressed. The sale price field and the chance slider edit
 * one value in two forms: their change handlers convert between price and chance through
 * Marketplace and share the interactFromCode flag. The actions call into Player.currentPlayer and
 * then set up the market view again or hide this panel.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

public class CardView : MonoBehaviour
{
    [SerializeField]
    Text title;
    [SerializeField]
    Text description;
    [SerializeField]
    Image image;
    [SerializeField]
    RectTransform content;
    [SerializeField]
    GameObject dreamRow;
    [SerializeField]
    Image dreamImage;
    [SerializeField]
    GameObject rowPrefab;
    [SerializeField]
    Button dropButton;
    [SerializeField]
    Text dropButtonTitle;
    [SerializeField]
    Image dropButtonImage;
    [SerializeField]
    Button buyButton;

    [SerializeField]
    GameObject sellGroup;
    [SerializeField]
    GameObject sellPanel;
    [SerializeField]
    Button stopButton;

    [SerializeField]
    Button bankButton;

    [SerializeField]
    InputField sellSum;
    [SerializeField]
    Button sellPlus;
    [SerializeField]
    Button sellMinus;
    [SerializeField]
    Slider chanceSlider;
    [SerializeField]
    Text chanceLabel;
    [SerializeField]
    Button confirmButton;

    [SerializeField]
    Image backgroundImage;
    [SerializeField]
    Image borderImage;

    [SerializeField]
    GameObject redNotifObject;
    [SerializeField]
    Text redNotifText;
    [SerializeField]
    GameObject alreadyHaveObject;

    [HideInInspector]
    public Card card;
    [HideInInspector]
    public MarketLot lot;
    public FadeInOut fader;

    /// <summary>
    /// True when a market lot is attached. Most button rules in UpdateUI branch on it, and Setup,
    /// ConfirmSell and StopSell change it by assigning lot.
    /// </summary>
    private bool isLot
    {
        get
        {
            return lot != null;
        }
    }

    /// <summary>
    /// Counts as showing only while active and not fading out, so a panel that is closing already
    /// reads as off.
    /// </summary>
    public bool isOn
    {
        get
        {
            return isActiveAndEnabled && !fader.isFadingOut;
        }
    }

    /// <summary>
    /// The lot's own card is shown and the lot is passed through, so Setup does not look up the
    /// player's own lot for that card.
    /// </summary>
    public void Show(MarketLot _lot)
    {
        Setup(_lot.card, _lot);
        fader.FadeIn();

        UIManager.instance.ActivateView(gameObject);
    }

    public void Show(Card _card)
    {
        Setup(_card);
        fader.FadeIn();

        UIManager.instance.ActivateView(gameObject);
    }

    public void Hide()
    {
        fader.FadeOut();
    }

    void Awake()
    {
        bankButton.onClick.AddListener(() => UIManager.instance.ShowBank(null));
    }

    /// <summary>
    /// Without a lot argument, the current player's own lot for this card, if there is one, is
    /// attached, so an own card already on sale shows its lot state. All steps here must run before
    /// the closing UpdateUI call, which reads card and lot.
    /// </summary>
    public void Setup(Card _card, MarketLot _lot = null)
    {
        card = _card;
        if (_lot == null)
            lot = Player.currentPlayer.LotForCardOnSale(card);
        else
            lot = _lot;

        title.text = card.title;

        dreamRow.SetActive(card.isDream);
        if (card.isDream)
            dreamImage.sprite = UIManager.instance.GetImageByName(card.image, UIManager.instance.dreamImages);

        description.text = Helpers.StringWithVars(card.description, Helpers.VarsDictWithCard(card));
        if (card.priceQuitWork != 0)
        {
            description.text += "\n" + Helpers.StringWithVars(Localization.StringForKey("quitWork"), Helpers.VarsDictWithCard(card));
        }

        image.sprite = UIManager.instance.GetImageByName(card.image, UIManager.instance.eventImages);

        alreadyHaveObject.SetActive(false);
        redNotifObject.SetActive(false);

        // Remove old child views
        List<GameObject> childList = new List<GameObject>();
        // Only rows whose names contain the row prefab's name are removed; instantiated copies
        // carry that name, while other children of content stay.
        foreach (RectTransform child in content)
        {
            if (child.name.Contains(rowPrefab.name))
                childList.Add(child.gameObject);
        }
        childList.ForEach(child => Destroy(child));

        // OutputCardPropertiesToRect also reads lot, so it has to run after lot is assigned above.
        OutputCardPropertiesToRect(card, content);

        // The sale field starts at the card's price as a positive number, e.g. a card priced -5000
        // shows 5000.
        sellSum.text = Mathf.Abs(card.price).ToString();

        // The integer value of the category enum indexes both the sprite array and the color array
        // of the event view.
        backgroundImage.sprite = UIManager.instance.eventView.backgroundSprites[(int)card.category];
        borderImage.color = UIManager.instance.eventView.backgroundColors[(int)card.category];
        // Resets the top offset of the content rect to zero for the freshly built rows.
        content.offsetMax = new Vector2(content.offsetMax.x, 0f);
        sellPanel.SetActive(false);

        UpdateUI();
    }
        
    /// <summary>
    /// Recomputes visibility and interactivity from card, lot and the current player's state. It
    /// can be called again after any change and returns at once while no card is set.
    /// </summary>
    public void UpdateUI()
    {
        if (card == null)
            return;
        
        bool isOwnCard = isLot && lot.seller == Player.currentPlayer;
        bool currentPlayerHaveSame = (isLot && Player.currentPlayer.FindCard(lot.card.id) != null);

        // A card can be offered for sale only if it cost money (negative price), is marked
        // sellable, and either has reject set or the player is bankrupt. Without a lot this shows
        // the sell group; with the player's own lot it shows the stop button instead.
        bool canSell = card.price < 0 && card.canBeSaled && (card.reject || Player.currentPlayer.isBankrupt);
        sellGroup.SetActive(canSell && !isLot);
        stopButton.gameObject.SetActive(canSell && isLot && isOwnCard);
        buyButton.gameObject.SetActive(isLot && !isOwnCard && !currentPlayerHaveSame);
        if (isLot)
        {
            // Free hours are clamped to 0..999 and compared with the card's time cost, which is
            // stored as a negative number: with 20 free hours and card.time -30, 20 >= 30 is
            // false.
            int hours = Mathf.Clamp(Player.currentPlayer.time, 0, 999);
            bool enoughTime = hours >= -card.time;

            // An opportunity lot costs the card's price plus the lot's price: card.price -1000 and
            // lot.price 200 give 1200. Other lots cost just lot.price.
            int lotPrice = lot.isOpportunity ? -lot.card.price + lot.price : lot.price;

            bool enoughMoney = Player.currentPlayer.money >= lotPrice;

            bool currentPlayerHaveLoanForCard = Player.currentPlayer.HasLoanForCard(card);

            // Because && binds tighter than ||, buying needs no existing loan for this card, no
            // card options, and either both enough money and enough time, or a card that is not
            // reject or is work.
            buyButton.interactable = !currentPlayerHaveLoanForCard
            && (enoughMoney && enoughTime || (!card.reject || card.isWork))
                    && card.options.Count == 0;

            // The red notice appears whenever another player's lot cannot be bought.
            redNotifObject.SetActive(!buyButton.interactable && isLot && !isOwnCard);
            alreadyHaveObject.SetActive(currentPlayerHaveLoanForCard);

            // The checks run in order and the first true one sets the text. The second and third
            // together cover every case without enough money, so the time-only message is reached
            // only when money suffices. If none applies, the label keeps its earlier text.
            if (!enoughMoney && !enoughTime && card.reject)
            {
                redNotifText.text = Localization.StringForKey("card_noMoneyNoTime");
            }
            else if (!enoughMoney && currentPlayerHaveLoanForCard)
            {
                redNotifText.text = Localization.StringForKey("card_noMoney");
            }
            else if (!enoughMoney && !currentPlayerHaveLoanForCard)
            {
                redNotifText.text = Localization.StringForKey("card_noMoneyNoLoan");
            }
            else if (!enoughTime)
            {
                redNotifText.text = Localization.StringForKey("card_noTime");
            }

            bankButton.interactable = (enoughTime || !card.reject) && !currentPlayerHaveLoanForCard;
        }
        // Shown only on another player's lot that has a cost and a loan option.
        bankButton.gameObject.SetActive(!isOwnCard && isLot && card.price < 0 && card.hasLoan);

        // Change drop button text based on card category and set image
        dropButton.gameObject.SetActive(card.isWork || card.isEducationInProcess || card.canBeDropped);
        if (card.isWork)
        {
            dropButtonTitle.text = Localization.StringForKey("card_abandonWork");
            dropButtonImage.sprite = UIManager.instance.GetImageByName("btnDoor", UIManager.instance.uiKitImages);
        }
        else if (card.isEducational)
        {
            dropButtonTitle.text = Localization.StringForKey("card_abandonEducation");
            dropButtonImage.sprite = UIManager.instance.GetImageByName("btnDoor", UIManager.instance.uiKitImages);
        }
        else
        {
            dropButtonTitle.text = Localization.StringForKey("card_dropCard");
            dropButtonImage.sprite = UIManager.instance.GetImageByName("btnCancel", UIManager.instance.uiKitImages);
        }

        // Set interactable for sell price UI elements
        sellSum.enabled = true;
        sellPlus.interactable = true;
        sellMinus.interactable = true;
        chanceSlider.enabled = true;
        // Cards that are neither business nor realty, and every card of a bankrupt player, sell at
        // the price where the chance is 1. For them the field, both steppers and the slider are
        // locked to that value.
        if ((!card.isBusiness && !card.isRealty) || Player.currentPlayer.isBankrupt)
        {
            SetMinSellPrice();
            sellSum.enabled = false;
            sellPlus.interactable = false;
            sellMinus.interactable = false;
            chanceSlider.enabled = false;
        }
    }

    public void ConfirmSell()
    {
        // TryParse leaves 0 on empty or unparsable text, so the lot is then created with price 0.
        int _salePrice = 0;
        Int32.TryParse(sellSum.text, out _salePrice);

        lot = new MarketLot(card, Player.currentPlayer, _salePrice, -1);
        // This is the same condition as the lock in UpdateUI. Locked cards are sold at once and
        // the panel closes; others become a market listing, and because lot now holds it, UpdateUI
        // shows the stop button.
        if ((!card.isBusiness && !card.isRealty) || Player.currentPlayer.isBankrupt)
        {
            Hide();
            Player.currentPlayer.SellLot(lot, true);
        }
        else
        {
            Player.currentPlayer.AddLotToMarket(lot);

            UIManager.instance.marketView.Show();
            UIManager.instance.marketView.Setup(false);
            UpdateUI();
        }
    }
        
    /// <summary>
    /// The lot must still be set here. Opportunity lots close the panel; for other lots, clearing
    /// lot returns the card to the unlisted state, so the sell group can show again.
    /// </summary>
    public void StopSell()
    {
        Player.currentPlayer.RemoveLotFromMarket(lot);
        UIManager.instance.marketView.Setup(false);

        if (lot.isOpportunity)
            Hide();
        else
        {
            lot = null;
            UpdateUI();
        }
    }

    /// <summary>
    /// The panel hides before the purchase, and the market view is set up again afterwards.
    /// </summary>
    public void Buy()
    {
        Hide();

        Player.currentPlayer.BuyLot(lot);
        UIManager.instance.marketView.Setup(false);
    }

    /// <summary>
    /// Work cards go through firing, educational cards through leaving education, and any other
    /// card is dropped plainly.
    /// </summary>
    public void Drop()
    {
        Hide();
        if (card.isWork)
            Player.currentPlayer.FireFromWork(card, true, false);
        else if (card.isEducational)
            Player.currentPlayer.LeaveEducation(card);
        else
            Player.currentPlayer.DropCard(card);
    }

    /// <summary>
    /// Writes the price at which Marketplace gives this card a sale chance of 1.
    /// </summary>
    public void SetMinSellPrice()
    {
        sellSum.text = Marketplace.PriceForChance(1f, card).ToString();
    }

    /// <summary>
    /// Raised just before code writes to the price field; the next call of either change handler
    /// clears it and returns without acting.
    /// </summary>
    bool interactFromCode = false;
    public void PriceFieldValueChanged()
    {
        if (interactFromCode)
        {
            interactFromCode = false;
            return;
        }

        int price = 0;
        float chance = 1f;
        Int32.TryParse(sellSum.text, out price);
        // Zero or less, or text TryParse rejects (including numbers too large for int), leaves
        // price at 0 or below. That clears the chance label, disables confirmation and moves the
        // slider to chance 1.
        if (price <= 0)
        {
            chance = 1;
            chanceLabel.text = string.Empty;
            confirmButton.interactable = false;
        }
        else
        {
            // A number with more digits than the field allows is replaced by nines of the limit's
            // length, e.g. a limit of 6 gives 999999.
            if (price.ToString().Length > sellSum.characterLimit)
            {
                StringBuilder sellSumText = new StringBuilder();
                for (int i = 0; i < sellSum.characterLimit; i++)
                {
                    sellSumText.Append("9");
                }

                interactFromCode = true;
                sellSum.text = sellSumText.ToString();
            }

            // The chance comes from the price rounded by MoneyRound and is shown as a whole
            // percent, e.g. 0.75 as 75%.
            chance = Marketplace.ChanceForPrice(Helpers.MoneyRound(price, 1f), card);
            chanceLabel.text = string.Format("{0:p0}", chance);
            confirmButton.interactable = true;
        }

        // The slider is written only when its value differs from the computed chance.
        if (chanceSlider.value != chance)
            chanceSlider.value = chance;
    }

    public void PriceSliderValueChanged()
    {
        if (interactFromCode)
        {
            interactFromCode = false;
            return;
        }

        float newChance = chanceSlider.value;
        chanceLabel.text = string.Format("{0:p0}", newChance);

        int price = 0;
        Int32.TryParse(sellSum.text, out price);
        // The chance implied by the current text is compared first, so a slider value that already
        // matches the typed price leaves the text untouched. Otherwise the price for the new
        // chance is rounded and written only if the text changes.
        float oldChance = Marketplace.ChanceForPrice(Helpers.MoneyRound(price, 1f), card);
        if (newChance != oldChance)
        {
            int newPrice = Marketplace.PriceForChance(newChance, card);
            newPrice = Helpers.MoneyRound(newPrice, 1f);
            string newPriceString = newPrice.ToString();
            if (sellSum.text != newPriceString)
                sellSum.text = newPriceString;
        }
    }

    /// <summary>
    /// Adds one row for each shown property, in this order: price, income or expense, time,
    /// business delay, education length, duration, then return and hourly price for businesses. The
    /// player's bonus for the card is a fraction, shown beside a value as a signed extra amount or
    /// percent.
    /// </summary>
    void OutputCardPropertiesToRect(Card card, RectTransform _content)
    {
        float playerBonusForCard = Player.currentPlayer.BonusForCard(card);

        // A cost is shown as a positive amount. For a lot it is what a buyer pays, matching
        // lotPrice in UpdateUI.
        if (card.price < 0)
        {
            if ((isLot) && (lot.isOpportunity))
            {
                OutputProperty(_content, Localization.StringForKey("card_priceNegative"), string.Format("{0:n0}", -card.price + lot.price), Localization.units.currency);
            }
            else if ((isLot) && (!lot.isOpportunity))
            {
                OutputProperty(_content, Localization.StringForKey("card_priceNegative"), string.Format("{0:n0}", lot.price), Localization.units.currency);
            }
            else
            {
                OutputProperty(_content, Localization.StringForKey("card_priceNegative"), -card.price, Localization.units.currency);
            }
        }
        else if (card.price > 0)
        {
            OutputProperty(_content, Localization.StringForKey("card_pricePositive"), card.price, Localization.units.currency);
        }

        int income = card.income;
        // A business with no current income but a delay shows the income of its first delayed
        // entry instead.
        if (income == 0 && card.delay > 0 && card.isBusiness)
        {
            income = card.delayed[0].income;
        }
            
        if (card.income < 0)
        {
            string unit = Localization.units.currency;
            // For an expense of -100 and a bonus of 0.2, -(-100) * 0.2 gives 20, shown as "(+20)"
            // before the currency.
            if (playerBonusForCard > 0)
                unit = "(+" + string.Format("{0:n0}", -card.income * playerBonusForCard) + ") " + unit;
            if (playerBonusForCard < 0)
                unit = "(" + string.Format("{0:n0}", -card.income * playerBonusForCard) + ") " + unit;

            OutputProperty(_content, Localization.StringForKey("card_expense"), card.income, unit);
        }
        else if (income > 0)
        {
            string unit = Localization.units.currency;

            // A predictable business still in progress, while the player holds no business plan,
            // shows blurred income and gives the bonus as a percent rather than an amount.
            if (card.isBusinessInProcess && !Player.currentPlayer.hasBusinessPlan() && card.predictable)
            {
                if (playerBonusForCard > 0)
                    unit = "(+" + string.Format("{0:p0}", playerBonusForCard) + ") " + unit;
                if (playerBonusForCard < 0)
                    unit = "(" + string.Format("{0:p0}", playerBonusForCard) + ") " + unit;
                
                OutputProperty(_content, Localization.StringForKey("card_income"), Helpers.BlurStringFromInt(income,false,SettingsManager.blurOffsetEmotional), unit);
            }
            else
            {
                if (playerBonusForCard > 0)
                    unit = "(+" + string.Format("{0:n0}", Helpers.MoneyCeil(income * playerBonusForCard, 1f)) + ") " + unit;
                if (playerBonusForCard < 0)
                    unit = "(" + string.Format("{0:n0}", Helpers.MoneyCeil(income * playerBonusForCard, 1f)) + ") " + unit;
                
                // Realty shows the card's own income with bonus; other cards show the base income.
                if (card.isRealty)
                    OutputProperty(_content, Localization.StringForKey("card_income"), card.incomeWithBonus, unit);
                else
                    OutputProperty(_content, Localization.StringForKey("card_income"), income, unit);
            }
        }

        int time = card.time;
        // Time management cards with no current time but a delay show the time of their first
        // delayed entry.
        if (time == 0 && card.delay > 0 && card.isTimeManagement)
        {
            time = card.delayed[0].time;
        }

        if (time < 0)
        {
            OutputProperty(_content, Localization.StringForKey("card_timeNegative"), -time, Localization.units.time);
        }
        else if (time > 0)
        {
            OutputProperty(_content, Localization.StringForKey("card_timePositive"), time, Localization.units.time);
        }

        if (card.isBusinessInProcess && card.predictable)
        {
            // The blur offset is negated. It comes from the emotional setting without a business
            // plan and from the rational setting with one.
            if (!Player.currentPlayer.hasBusinessPlan())
                OutputProperty(_content, Localization.StringForKey("card_delayProfit"), Helpers.BlurStringFromInt(card.delay, false, -SettingsManager.blurOffsetEmotional), Localization.units.month);
            else
                OutputProperty(_content, Localization.StringForKey("card_delayProfit"), Helpers.BlurStringFromInt(card.delay, false, -SettingsManager.blurOffsetRational), Localization.units.month);
        }

        if (card.isEducational && card.delay > 0)
            OutputProperty(_content, Localization.StringForKey("card_durationEducation"), card.delay, Localization.units.month);
        
        if (card.duration > 0)
            OutputProperty(_content, Localization.StringForKey("card_duration"), card.duration, Localization.units.month);

        // Return and hourly price are shown only when a business plan and a predictable card
        // reveal them, or when the card has no delay.
        bool openInfo = (Player.currentPlayer.hasBusinessPlan() && card.predictable) || card.delay == 0;

        if (card.isBusiness && income > 0 && card.price < 0 && openInfo)
        {
            // Yearly income over cost, rounded to one decimal before being shown as a whole
            // percent: income 100 and price -6000 give 1200 / 6000 = 0.2, shown as 20%; 0.26 would
            // round to 0.3 and show 30%.
            double roi = (float)(income * 12) / -card.price;
            roi = Math.Round(roi, 1);
            string bonusROIText = string.Empty;
            if (playerBonusForCard != 0)
            {
                double bonusROI = (float)(Helpers.MoneyCeil(income * playerBonusForCard, 1f) * 12) / -card.price;
                bonusROI = Math.Round(bonusROI, 1);
                if (playerBonusForCard > 0 && bonusROI != 0)
                    bonusROIText = "(+" + string.Format("{0:p0}", bonusROI) + ")";
                if (playerBonusForCard < 0 && bonusROI != 0)
                    bonusROIText = "(" + string.Format("{0:p0}", bonusROI) + ")";
            }
            OutputProperty(_content, Localization.StringForKey("card_roi"), string.Format("{0:p0}", roi), bonusROIText);
        }

        if (card.isBusiness && income > 0 && card.time < 0 && openInfo)
        {
            // Income per hour of time cost, truncated: income 1000 and time -30 give 33. The
            // player's figure uses income times bonus, rounded up.
            int timePrice = (int)((float)income / -card.time);
            int timePricePlayer = (int)((float)Helpers.MoneyCeil(income * playerBonusForCard, 1f) / -card.time);
            string unit = Localization.units.hourPrice;
            if (playerBonusForCard > 0)
                unit = "(+" + string.Format("{0:n0}", timePricePlayer) + ") " + unit;
            if (playerBonusForCard < 0)
                unit = "(" + string.Format("{0:n0}", timePricePlayer) + ") " + unit;
            
            OutputProperty(_content, Localization.StringForKey("card_hourPrice"), timePrice, unit);
        }
    }

    /// <summary>
    /// Formats the number with group separators and passes it to the string overload.
    /// </summary>
    void OutputProperty(RectTransform _content, string elementText, int value, string unit, bool onlyTitle = false)
    {
        OutputProperty(_content, elementText, string.Format("{0:n0}",value), unit, onlyTitle);
    }

    /// <summary>
    /// The row prefab's first child holds the title and its second child the value. The unit is
    /// appended after a space only when it is neither null nor empty, and onlyTitle leaves the
    /// value blank. Parenting with worldPositionStays false keeps the prefab's local layout inside
    /// content.
    /// </summary>
    void OutputProperty(RectTransform _content, string elementText, string value, string unit, bool onlyTitle = false)
    {
        GameObject valueObject = Instantiate(rowPrefab);
        RectTransform valueRect = valueObject.GetComponent<RectTransform>();
        string fullValue = string.Empty;

        valueRect.GetChild(0).GetComponent<Text>().text = elementText;
        if (!onlyTitle)
        {
            fullValue = value;
            if (unit != string.Empty && unit != null)
                fullValue += " " + unit;
        }
        Text t = valueRect.GetChild(1).GetComponent<Text>();
        t.text = fullValue;
        valueRect.SetParent(_content, false);
    }
}
