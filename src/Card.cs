/*
 * Models one game card whose category decides how its money values are read. Price, income and the
 * loan maximum are computed on read from stock history, the realty factor of StockManager.instance
 * or the loan fields, while the backing fields keep raw values. Localized texts live in
 * per-language dictionaries looked up with Localization.currentLanguage, with a "#language:key"
 * placeholder when a display text is missing. UpdateForOption and UpdateForDelayed overwrite the
 * card with values from a chosen CardOption or a DelayedEvent, and DeepCopy rebuilds the
 * list-valued state so the copy can change independently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Card
{
    public CardCategory category;
    /// <summary>
    /// Changed only through the id setter, which lowercases the value.
    /// </summary>
    string _id = "id0";
    Dictionary<string, string> _title = new Dictionary<string, string>();
    Dictionary<string, string> _subtitle = new Dictionary<string, string>();
    public string image;
    public int basePrice;
    Dictionary<string, string> _subcategory = new Dictionary<string, string>();
    Dictionary<string, string> _description = new Dictionary<string, string>();
    /// <summary>
    /// Raw price; the price getter returns it only for cards that are not stock with history, not
    /// realty-priced and not loans.
    /// </summary>
    int _price;
    public bool realtyFactor;
    /// <summary>
    /// Raw income, read directly by incomeWithBonus for business, work and realty cards; the income
    /// getter ignores it for loans.
    /// </summary>
    int _income;
    Dictionary<string, string> _logTaked = new Dictionary<string, string>();
    Dictionary<string, string> _logReject = new Dictionary<string, string>();
    public List<BusinessUpgrade> upgrades = new List<BusinessUpgrade>();
    public int time;
    /// <summary>
    /// Fractional bonuses read by incomeWithBonus; UpdateForDelayed overwrites bonusBusiness and
    /// bonusSalary.
    /// </summary>
    public float bonusBasket;
    public float bonusBusiness;
    public float bonusSalary;
    public float bonusRealty;
    public List<DelayedEvent> delayed = new List<DelayedEvent>();
    public int bonusMood;
    public int takedCellIndex;
    public bool forAllPlayers;
    public bool holy;
    public bool canBeSaled;
    public int priceQuitWork;
    public int priceFiredWork;
    public bool reject;
    public bool reuse;
    public ActionCard action;
    public int upgradeLevel;
    public float botRate;
    public int loanSumMin;
    int _loanSumMax;
    /// <summary>
    /// Default loan terms of 1 to 3 years at 0.2; UpdateForOption overwrites all of them with the
    /// option's values.
    /// </summary>
    public int loanYearsMin = 1;
    public int loanYearsMax = 3;
    public float loanPercent = 0.2f;
    /// <summary>
    /// These two feed the loan branches of price and income.
    /// </summary>
    public int loanMonthlyMain;
    public int loanMonthlyPercent;
    public bool shortPosition;
    public bool mutualMember;
    public StockTrend stockTrend;
    public float stockTrendFactor = 1f;
    public float stockDefaultChance;
    public float stockDefaultOffsetDown;
    public float stockDefaultOffsetUp;
    /// <summary>
    /// Cap used when the price setter appends to stockHistory; int.MaxValue leaves prices uncapped.
    /// </summary>
    public int stockMaxPrice = int.MaxValue;
    /// <summary>
    /// Every price assigned to a stock card is appended here; price reads the last entry and
    /// priceOriginal the second.
    /// </summary>
    public List<int> stockHistory = new List<int>();
    public int stockCount;
    public int actionInterval = 2;
    /// <summary>
    /// UpdateForOption sets this back to -1 when it is 0 and the new give has an entry without "=";
    /// the loan price multiplies loanMonthlyMain by it.
    /// </summary>
    public int duration = -1;
    public float chance = 1.0f;
    public bool predictable = true;
    public bool book = true;
    public List<CardOption> options = new List<CardOption>();
    string _give = string.Empty;
    string _need = string.Empty;
    string _shield = string.Empty;
    string _remove = string.Empty;
    string _targets = string.Empty;

    public Card()
    {
    }

    /// <summary>
    /// Goes through the id setter, so the given id is stored lowercased.
    /// </summary>
    public Card(string _id)
    {
        id = _id;
    }

    /// <summary>
    /// Reads the "ru" entry directly, without the currentLanguage lookup or placeholder; the
    /// indexer throws KeyNotFoundException when that entry is absent.
    /// </summary>
    public string subcategoryInvariant
    {
        get
        {
            return _subcategory["ru"];
        }
    }

    /// <summary>
    /// Like subcategoryInvariant, reads the "ru" title directly and throws when it is missing.
    /// </summary>
    public string titleInvariant
    {
        get
        {
            return _title["ru"];
        }
    }

    public string id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value.ToLower();
        }
    }

    /// <summary>
    /// Stores the caller's dictionary itself, so later changes to it show up in title; GetTitleDict
    /// hands out a copy instead.
    /// </summary>
    public void SetTitleDict(Dictionary<string, string> dict)
    {
        _title = dict;
    }

    public Dictionary<string, string> GetTitleDict()
    {
        return new Dictionary<string, string>(_title);
    }

    /// <summary>
    /// Tries the current language's title, then its subtitle, treating a missing or empty entry as
    /// absent at each step; with neither it returns a placeholder, e.g. "#en:job1" for language
    /// "en" and id "job1".
    /// </summary>
    public string title
    {
        get
        {
            string text = null;
            if (!this._title.TryGetValue(Localization.currentLanguage, out text) || text.Length <= 0)
            {
                text = null;
            }
            if (text == null)
            {
                // A missing key already leaves text null from TryGetValue, so only an empty
                // subtitle needs clearing here.
                if (this._subtitle.TryGetValue(Localization.currentLanguage, out text) && text.Length <= 0)
                {
                    text = null;
                }
            }
            if (text == null)
            {
                text = "#" + Localization.currentLanguage + ":" + this.id;
            }
            return text;
        }
    }
    
    public void SetSubtitleDict(Dictionary<string, string> dict)
    {
        _subtitle = dict;
    }

    public Dictionary<string, string> GetSubtitleDict()
    {
        return new Dictionary<string, string>(_subtitle);
    }

    /// <summary>
    /// Mirror of title with the order reversed: subtitle first, then title, then the same
    /// "#language:id" placeholder.
    /// </summary>
    public string subtitle
    {
        get
        {
            string text = null;
            if (!this._subtitle.TryGetValue(Localization.currentLanguage, out text) || text.Length <= 0)
            {
                text = null;
            }
            if (text == null)
            {
                if (this._title.TryGetValue(Localization.currentLanguage, out text) && text.Length <= 0)
                {
                    text = null;
                }
            }
            if (text == null)
            {
                text = "#" + Localization.currentLanguage + ":" + this.id;
            }
            return text;
        }
    }

    public void SetSubcategoryDict(Dictionary<string, string> dict)
    {
        _subcategory = dict;
    }

    public Dictionary<string, string> GetSubcategoryDict()
    {
        return new Dictionary<string, string>(_subcategory);
    }

    /// <summary>
    /// Has no cross-fallback; a missing or empty entry yields "#language:subcategory", e.g.
    /// "#en:subcategory".
    /// </summary>
    public string subcategory
    {
        get
        {
            string text = null;
            if (!this._subcategory.TryGetValue(Localization.currentLanguage, out text) || text.Length <= 0)
            {
                text = null;
            }
            if (text == null)
            {
                text = "#" + Localization.currentLanguage + ":subcategory";
            }
            return text;
        }
    }

    public void SetDescriptionDict(Dictionary<string, string> dict)
    {
        _description = dict;
    }

    public Dictionary<string, string> GetDescriptionDict()
    {
        return new Dictionary<string, string>(_description);
    }

    /// <summary>
    /// Same pattern as subcategory, with "#language:description" as the placeholder.
    /// </summary>
    public string description
    {
        get
        {
            string text = null;
            if (!this._description.TryGetValue(Localization.currentLanguage, out text) || text.Length <= 0)
            {
                text = null;
            }
            if (text == null)
            {
                text = "#" + Localization.currentLanguage + ":description";
            }
            return text;
        }
    }

    public void SetLogTakedDict(Dictionary<string, string> dict)
    {
        _logTaked = dict;
    }

    public Dictionary<string, string> GetLogTakedDict()
    {
        return new Dictionary<string, string>(_logTaked);
    }

    /// <summary>
    /// Unlike the display texts, a missing log entry becomes an empty string rather than a
    /// placeholder, and an empty entry is returned as is.
    /// </summary>
    public string logTaked
    {
        get
        {
            string text = null;
            if (!this._logTaked.TryGetValue(Localization.currentLanguage, out text))
            {
                text = string.Empty;
            }
            return text;
        }
    }

    public void SetLogRejectDict(Dictionary<string, string> dict)
    {
        _logReject = dict;
    }

    public Dictionary<string, string> GetLogRejectDict()
    {
        return new Dictionary<string, string>(_logReject);
    }

    /// <summary>
    /// Same rule as logTaked: a missing language gives an empty string.
    /// </summary>
    public string logReject
    {
        get
        {
            string text = null;
            if (!this._logReject.TryGetValue(Localization.currentLanguage, out text))
            {
                text = string.Empty;
            }
            return text;
        }
    }

    /// <summary>
    /// Resolved in this order: a stock card with history returns its latest recorded price; a
    /// realty card, or any card with realtyFactor set, scales basePrice by the current realty
    /// factor and rounds with Helpers.MoneyCeil; a loan returns its negated total of main payments;
    /// everything else returns the raw value.
    /// </summary>
    public int price
    {
        get
        {
            int result;
            if (this.isStock && this.stockHistory.Count > 0)
            {
                result = this.stockHistory.Last();
            }
            else
            {
                if (this.isRealty || this.realtyFactor)
                {
                    result = Helpers.MoneyCeil(this.basePrice * StockManager.instance.realtyFactor, SettingsManager.realtyRoundFactor);
                }
                else
                {
                    if (this.isLoan)
                    {
                        // Costs are negative: a monthly main of 500 over a duration of 12 gives
                        // -6000.
                        result = -this.loanMonthlyMain * this.duration;
                    }
                    else
                    {
                        result = this._price;
                    }
                }
            }
            return result;
        }
	    // Always stores the raw value; a stock card also gets a capped history entry, so setting
	    // 700 with a cap of 500 keeps _price at 700 while price reads 500.
	    set
	    {
		    _price = value;
		    if (isStock)
		    {
			    if (value > stockMaxPrice)
			    {
				    stockHistory.Add(stockMaxPrice);
			    }
			    else
			    {
				    stockHistory.Add(value);
			    }
		    }
	    }
    }
    
    /// <summary>
    /// A stock card with at least two history entries returns the one at index 1; loans defer to
    /// price, and other cards return the raw value without the realty scaling that price applies.
    /// </summary>
    public int priceOriginal
    {
        get
        {
            int result;
            if (this.isStock && this.stockHistory.Count > 1)
            {
                result = this.stockHistory[1];
            }
            else
            {
                if (this.isLoan)
                {
                    result = this.price;
                }
                else
                {
                    result = this._price;
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// For loans the monthly outflow is the negated sum of main and percent payments, e.g. 500 and
    /// 100 give -600; the setter still writes the raw field, which this getter skips for loans.
    /// </summary>
    public int income
    {
        get
        {
            int result;
            if (this.isLoan)
            {
                result = -(this.loanMonthlyMain + this.loanMonthlyPercent);
            }
            else
            {
                result = this._income;
            }
            return result;
        }
        set
        {
            this._income = value;
        }
    }
    
    /// <summary>
    /// Business, work and realty cards add their own bonus to the raw income; every other category
    /// falls through to the income getter.
    /// </summary>
    public int incomeWithBonus
    {
        get
        {
            int result;
            if (this.isBusiness)
            {
                // The added amount takes the sign of bonusBusiness, not of the product: income
                // 1000 with 0.15 gives 1150, with -0.15 gives 850, and income -1000 with 0.1 gives
                // -900.
                int bonusIncome = Mathf.Abs((int)(this._income * this.bonusBusiness));
                if (this.bonusBusiness < 0f)
                {
                    bonusIncome *= -1;
                }
                result = this._income + bonusIncome;
            }
            else
            {
                // Work and realty add the truncated product of income and their bonus, then round
                // with Helpers.MoneyCeil using a factor of 1.
                if (this.isWork)
                {
                    result = Helpers.MoneyCeil(this._income + (int)(this._income * this.bonusSalary), 1f);
                }
                else
                {
                    if (this.isRealty)
                    {
                        result = Helpers.MoneyCeil(this._income + (int)(this._income * this.bonusRealty), 1f);
                    }
                    else
                    {
                        // Other categories, loans included, use the income getter and get no
                        // bonus.
                        result = this.income;
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// Yearly bonus income divided by the cost, with price negated because costs are stored
    /// negative: 100 a month against a price of -2400 gives 1200 / 2400 = 0.5; a zero price returns
    /// 0 instead of dividing.
    /// </summary>
    public float koi
    {
        get
        {
            float result;
            if (this.price == 0)
            {
                result = 0f;
            }
            else
            {
                result = this.incomeWithBonus * 12 / -(float)this.price;
            }
            return result;
        }
    }
    
    /// <summary>
    /// Income per unit of time, truncated toward zero: 1000 over 8 gives 125; zero time returns 0.
    /// </summary>
    public int hourPrice
    {
        get
        {
            int result;
            if (this.time == 0)
            {
                result = 0;
            }
            else
            {
                result = (int)((float)this.income / this.time);
            }
            return result;
        }
    }
    
    /// <summary>
    /// Only the first delayed event counts; an empty list means no pending delay.
    /// </summary>
    public int delay
    {
        get
        {
            int result;
            if (this.delayed.Count > 0)
            {
                result = this.delayed[0].delay;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }
    
    /// <summary>
    /// Requires a sellable, rejectable card whose resolved price is exactly 0.
    /// </summary>
    public bool canBeDropped
    {
        get
        {
            return this.canBeSaled && this.reject && this.price == 0;
        }
    }

    public string give {
        get { return this._give; }
        set { this._give = value.ToLower(); }
    }
    public string need {
        get { return this._need; }
        set { this._need = value.ToLower(); }
    }
    public string shield {
        get { return this._shield; }
        set { this._shield = value.ToLower(); }
    }
    public string remove {
        get { return this._remove; }
        set { this._remove = value.ToLower(); }
    }

    /// <summary>
    /// Returns true as soon as any entry from Helpers.SeparateString(give) lacks an "=", so a
    /// single such entry among "name=value" entries is enough.
    /// </summary>
    public bool GiveFlags()
    {
        foreach (string text in Helpers.SeparateString(this.give))
        {
            if (!text.Contains("="))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For realty cards the stored maximum is scaled and rounded the same way as price; unlike
    /// price, the realtyFactor flag is not consulted.
    /// </summary>
    public int loanSumMax
    {
        get
        {
            int result;
            if (this.isRealty)
            {
                result = Helpers.MoneyCeil(_loanSumMax * StockManager.instance.realtyFactor, SettingsManager.realtyRoundFactor);
            }
            else
            {
                result = this._loanSumMax;
            }
            return result;
        }
        set
        {
            _loanSumMax = value;
        }
    }

    public string targets
    {
        get { return _targets; }
        set { _targets = value.ToLower(); }
    }

    /// <summary>
    /// Value of the held shares, resolved price times stockCount, multiplied through
    /// Helpers.SafeIntMultiply rather than the plain * operator.
    /// </summary>
    public int stockSum
    {
        get { return Helpers.SafeIntMultiply(price, stockCount); }
    }

    public bool isBasket
    {
        // The comparison holds for ids set in any case because the id setter lowercases them.
        get { return this.id == "@basket"; }
    }

    public bool isPeople
    {
        get
        {
            return this.category == CardCategory.People;
        }
    }

    public bool isWork
    {
        get
        {
            return this.category == CardCategory.Work;
        }
    }

    public bool isWeekend
    {
        get
        {
            return this.category == CardCategory.Weekend;
        }
    }

    public bool isLoan
    {
        get
        {
            return this.category == CardCategory.Loan;
        }
    }

    public bool isDeposit
    {
        get
        {
            return this.category == CardCategory.Deposit;
        }
    }

    public bool isStock
    {
        get
        {
            return this.category == CardCategory.Stock;
        }
    }

    public bool isRoutine
    {
        get
        {
            return this.category == CardCategory.Routine;
        }
    }

    public bool isNews
    {
        get
        {
            return this.category == CardCategory.News;
        }
    }

    public bool isDream
    {
        get
        {
            return this.category == CardCategory.Dream;
        }
    }

    public bool isHappening
    {
        get
        {
            return this.category == CardCategory.Happening;
        }
    }

    public bool isBusiness
    {
        get
        {
            return this.category == CardCategory.BusinessSmall || this.category == CardCategory.BusinessMedium || this.category == CardCategory.BusinessBig;
        }
    }

    /// <summary>
    /// True while a business card has a pending first delayed event and its upgradeLevel is still
    /// 0.
    /// </summary>
    public bool isBusinessInProcess
    {
        get
        {
            return this.isBusiness && this.delay > 0 && this.upgradeLevel == 0;
        }
    }

    public bool isRealty
    {
        get
        {
            return this.category == CardCategory.RealtySmall || this.category == CardCategory.RealtyMedium || this.category == CardCategory.RealtyBig;
        }
    }

    public bool isEducational
    {
        get
        {
            return this.category == CardCategory.HighEducation || this.category == CardCategory.Workshop || this.category == CardCategory.TimeManagement;
        }
    }

    public bool isEducationInProcess
    {
        get
        {
            return this.isEducational && this.delay > 0;
        }
    }

    public bool isTimeManagement
    {
        get
        {
            return this.category == CardCategory.TimeManagement;
        }
    }

    /// <summary>
    /// Requires a negative price, then either positive income or the stock, deposit, business or
    /// realty category; a stock priced -300 with zero income qualifies.
    /// </summary>
    public bool isActive
    {
        get
        {
            return -this.price > 0 && (this.income > 0 || this.isStock || this.isDeposit || this.isBusiness || this.isRealty);
        }
    }

    /// <summary>
    /// Requires a negative price and negative income, and excludes holy and educational cards;
    /// unlike isActive there is no category shortcut.
    /// </summary>
    public bool isPassive
    {
        get
        {
            return -this.price > 0 && this.income < 0 && !this.holy && !this.isEducational;
        }
    }

    /// <summary>
    /// Uses the loanSumMax getter, so for realty the scaled maximum must be positive.
    /// </summary>
    public bool hasLoan
    {
        get
        {
            return this.loanSumMax > 0 && this.loanYearsMax > 0;
        }
    }

    /// <summary>
    /// MemberwiseClone shares reference-typed fields, so stockHistory, upgrades, options and
    /// delayed are rebuilt with copied elements; the localized dictionaries stay shared between the
    /// two cards.
    /// </summary>
    public Card DeepCopy()
    {
        Card card = (Card)base.MemberwiseClone();
        card.stockHistory = new List<int>(stockHistory);
        card.upgrades = new List<BusinessUpgrade>();
        foreach (BusinessUpgrade businessUpgrade in upgrades)
        {
            card.upgrades.Add(businessUpgrade.DeepCopy());
        }
        card.options = new List<CardOption>();
        foreach (CardOption cardOption in options)
        {
            card.options.Add(cardOption.DeepCopy());
        }
        card.delayed = new List<DelayedEvent>();
        foreach (DelayedEvent delayedEvent in delayed)
        {
            card.delayed.Add(delayedEvent.DeepCopy());
        }
        return card;
    }

    /// <summary>
    /// Compares each separated give entry with == as a whole, not by prefix or substring.
    /// </summary>
    public bool IsCardGiveVar(string searchVar)
    {
        foreach (string text in Helpers.SeparateString(this.give))
        {
            if (text == searchVar)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCardHaveTarget(string searchTarget)
    {
        // An empty targets string means the card applies to every target.
        if (targets == string.Empty)
        {
            return true;
        }
        foreach (var target in Helpers.SeparateString(targets))
        {
            if (target == searchTarget)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the chosen option's values onto this card; assigning price runs the price setter, so
    /// a stock card also gets a new history entry.
    /// </summary>
    public void UpdateForOption(CardOption option)
    {
        this.price = option.price;
        this.income = option.income;
        this.time = option.time;
        this.give = option.give;
        // Runs after give is replaced, so the check sees the option's give.
        if (this.duration == 0 && this.GiveFlags())
        {
            this.duration = -1;
        }
        this.remove = option.remove;
        // Assigns the option's list itself, so this card and the option share the same delayed
        // events afterwards; the log dictionary, by contrast, is copied through GetLogTakedDict.
        this.delayed = option.delayed;
        this.loanSumMax = option.loanSumMax;
        this.loanSumMin = option.loanSumMin;
        this.loanYearsMax = option.loanYearsMax;
        this.loanYearsMin = option.loanYearsMin;
        this.loanPercent = option.loanPercent;
        this.SetLogTakedDict(option.GetLogTakedDict());
    }

    /// <summary>
    /// Overwrites income, time, both bonuses and targets with the event's values, while give is
    /// extended rather than replaced.
    /// </summary>
    public void UpdateForDelayed(DelayedEvent delayedEvent)
    {
        this.income = delayedEvent.income;
        this.time = delayedEvent.time;
        // Appends with a comma only when the event has a give, e.g. card give "a" and event give
        // "b" become "a,b".
        if (delayedEvent.give.Length > 0)
        {
            this.give = this.give + "," + delayedEvent.give;
        }
        this.bonusBusiness = delayedEvent.bonusBusiness;
        this.bonusSalary = delayedEvent.bonusSalary;
        // Goes through the targets setter, so it is lowercased; an empty value makes
        // IsCardHaveTarget accept every target.
        this.targets = delayedEvent.targets;
    }
}
