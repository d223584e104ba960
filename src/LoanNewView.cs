/*
 * Builds the form for taking a new loan, either a general one with no card, bounded by
 * SettingsManager, or one tied to a card and bounded by that card's limits. Setup fills a list of
 * money steps that the sum slider indexes. It also fills per-year tables of the smallest and
 * largest sum the player may borrow. UpdateUI reads both on every slider change to show the
 * payments and to enable checkout. Checkout hands the chosen sum, years and card to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

public class LoanNewView : MonoBehaviour {

    [SerializeField] Text title;
    [SerializeField] Text sum;
    [SerializeField] Text years;
    [SerializeField] Text description;
    [SerializeField] Slider sumSlider;
    [SerializeField] Slider yearsSlider;
    [SerializeField] Button checkoutButton;

    [SerializeField] string checkoutTrue;
    [SerializeField] string checkoutFalse;

    /// <summary>
    /// Cached in Awake from the checkout button's child, so Awake must run before UpdateUI uses it.
    /// </summary>
    Text checkoutText;

    Card card;
    float percent;

    /// <summary>
    /// Keyed by each whole year in the years slider's range, so every whole yearsSlider value has
    /// an entry.
    /// </summary>
    Dictionary<int, int> minAllowedSums = new Dictionary<int, int>();
    Dictionary<int, int> maxAllowedSums = new Dictionary<int, int>();

    /// <summary>
    /// Allowed loan amounts in order; the sum slider's value is an index into this list, not a sum.
    /// </summary>
    List<int> steps = new List<int>();

    int sumValue {
        get {
            // An index at or past the end gives the last step.
            if ((int)sumSlider.value >= steps.Count) return steps[steps.Count - 1];
            else return steps[(int)sumSlider.value];
        }
    }

    void Awake() {
        checkoutText = checkoutButton.gameObject.GetComponentInChildren<Text>();
    }

    public void Setup(Card _card = null) {

        card = _card;

        steps.Clear();

        if (card == null) {

            title.text = Localization.StringForKey("bank_loanCommon");

            minAllowedSums.Clear();
            maxAllowedSums.Clear();

            int min = Helpers.MoneyCeil(SettingsManager.loanSumMin, SettingsManager.loanRoundFactor);
            int max = Helpers.MoneyCeil(SettingsManager.loanSumMax, SettingsManager.loanRoundFactor);

            steps = Helpers.MoneySteps(min, max, SettingsManager.loanRoundFactor);

            for (int i = SettingsManager.loanYearsMin; i <= SettingsManager.loanYearsMax; i++) {
                minAllowedSums.Add(i, Player.currentPlayer.MinAllowedLoanForCard(card, i));
                maxAllowedSums.Add(i, Player.currentPlayer.MaxAllowedLoanForCard(card, i));
            }

            yearsSlider.minValue = SettingsManager.loanYearsMin;
            yearsSlider.maxValue = SettingsManager.loanYearsMax;
            yearsSlider.value = yearsSlider.maxValue;

            percent = SettingsManager.loanPercent;

        } else {

            title.text = Helpers.StringWithVars(Localization.StringForKey("bank_loanFor"), Helpers.VarsDictWithCard(card));
            minAllowedSums.Clear();
            maxAllowedSums.Clear();

            int min = Helpers.MoneyCeil(card.loanSumMin, SettingsManager.loanRoundFactor);
            int max = Helpers.MoneyCeil(card.loanSumMax, SettingsManager.loanRoundFactor);

            steps = Helpers.MoneySteps(min, max, SettingsManager.loanRoundFactor);

            for (int i = card.loanYearsMin; i <= card.loanYearsMax; i++) {
                minAllowedSums.Add(i, Player.currentPlayer.MinAllowedLoanForCard(card, i));
                maxAllowedSums.Add(i, Player.currentPlayer.MaxAllowedLoanForCard(card, i));
            }

            yearsSlider.minValue = card.loanYearsMin;
            yearsSlider.maxValue = card.loanYearsMax;
            yearsSlider.value = yearsSlider.maxValue;

            percent = card.loanPercent;
        }

        // The slider runs over every index of steps.
        sumSlider.maxValue = steps.Count - 1;

        int minAllowedSum = minAllowedSums[(int)yearsSlider.value];
        int maxAllowedSum = maxAllowedSums[(int)yearsSlider.value];

        // When the allowed range for the chosen years is empty, the slider sits on the last step,
        // and UpdateUI then disables checkout because no sum can be both above the minimum and
        // below the maximum.
        if (maxAllowedSum < minAllowedSum) {
            sumSlider.value = steps.IndexOf(steps[steps.Count - 1]);
        } else {
            // A card loan whose price exceeds the player's money starts at the smallest allowed
            // sum; in every other case it starts at the largest. IndexOf finds the step equal to
            // that sum.
            sumSlider.value = steps.IndexOf((card != null) && (Player.currentPlayer.money < -card.price) ?
                                            minAllowedSum : maxAllowedSum);
        }

        UpdateUI();
    }

    public void SliderValueChanged() {
        UpdateUI();
    }

    void UpdateUI() {

        sum.text = string.Format("{0:n0}", sumValue) + "\u00A0" + Localization.units.currency;

        var vars = new Dictionary<string, string>() { 
            {"duration", yearsSlider.value + "\u00A0" + Localization.units.yearForValue((int)yearsSlider.value)},
            {"percent", string.Format("{0:p1}", percent)},
            {"monthlyMain", string.Format("{0:n0}", Helpers.MoneyCeil(sumValue / yearsSlider.value / 12f)) + "\u00A0" + Localization.units.monthPrice},
            {"monthlyPercent", string.Format("{0:n0}", Helpers.MoneyCeil(sumValue * percent / 12f)) + "\u00A0" + Localization.units.monthPrice},
        };

        years.text = Helpers.StringWithVars(Localization.StringForKey("bank_loanNewDuration"), vars);
        description.text = Helpers.StringWithVars(Localization.StringForKey("bank_loanNewInfo"), vars);

        bool sumAboveMin = sumValue >= minAllowedSums[(int)yearsSlider.value];
        bool sumBelowMax = sumValue <= maxAllowedSums[(int)yearsSlider.value];

        // Player time is clamped to 0..999 and compared with card.time negated; general loans skip
        // this check.
        int time = Mathf.Clamp(Player.currentPlayer.time, 0, 999);
        bool enoughTime = card == null || time >= -card.time;

        // Checkout needs the sum within the allowed range for the chosen years and, for a card
        // loan, enough time.
        checkoutButton.interactable = sumAboveMin && sumBelowMax && enoughTime;

        checkoutText.text = Localization.StringForKey(checkoutButton.interactable ? "bank_loanSubmit" : "bank_loanRejected");
        var hintButton = checkoutButton.GetComponent<HintBubble>();
        hintButton.title = Localization.StringForKey(checkoutButton.interactable ? checkoutTrue : checkoutFalse);
    }

    public void Checkout() {

        // A loan taken while the education or event view is on closes the bank view first.
        if (UIManager.instance.educationView.isOn || UIManager.instance.eventView.isOn) UIManager.instance.bankView.Hide();
        // With the card view on, the card is bought before the loan is taken.
        if (UIManager.instance.cardView.isOn) UIManager.instance.cardView.Buy();

        Player.currentPlayer.TakeLoan(sumValue, (int)yearsSlider.value, card);
    }
}
