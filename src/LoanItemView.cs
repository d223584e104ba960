/*
 * Shows one open loan and lets the player pay off a chosen number of its months. The slider picks
 * from 1 up to the loan's duration, and sum prices that choice. Pay closes those months through
 * the player, then either hides the row or rebuilds it with the new duration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class LoanItemView : MonoBehaviour {

    [SerializeField] Text title;
    [SerializeField] Text description;
    [SerializeField] Text months;
    [SerializeField] Slider monthsSlider;
    [SerializeField] Button payButton;

    public Card card;

    /// <summary>
    /// The chosen months times the monthly main payment, truncated to int; for example, 3 months at
    /// 1,500 gives 4,500.
    /// </summary>
    int sum {
        get { return (int)(monthsSlider.value * card.loanMonthlyMain); }
    }

    public void Setup(Card _card) {

        card = _card;

        title.text = card.title + " (" + string.Format("{0:n0}", -card.price) + "\u00A0" + Localization.units.currency + ")";

        var vars = new Dictionary<string, string>() {
            {"percent", string.Format("{0:p1}", card.loanPercent)},
            {"duration", card.duration + "\u00A0" + Localization.units.month},
            {"expense", string.Format("{0:n0}", -card.income) + "\u00A0" + Localization.units.monthPrice},
        };

        description.text = Helpers.StringWithVars(Localization.StringForKey("bank_loanItemText"), vars);

        monthsSlider.minValue = 1;
        monthsSlider.maxValue = card.duration;
        // Starts at the full duration, so the default is to pay off the whole loan.
        monthsSlider.value = monthsSlider.maxValue;

        UpdateUI();
    }

    void UpdateUI() {

        var vars = new Dictionary<string, string>() { 
            {"sum", string.Format("{0:n0}", sum) + "\u00A0" + Localization.units.currency},
            {"duration", monthsSlider.value + "\u00A0" + Localization.units.month},
        };
        months.text = Helpers.StringWithVars(Localization.StringForKey("bank_loanItemClose"), vars);

        // The player can pay only if their money covers sum.
        payButton.interactable = Player.currentPlayer.money >= sum;
    }

    public void SliderValueChanged() {
        UpdateUI();
    }

    public void Pay() {
        Player.currentPlayer.CloseLoan(card, (int)monthsSlider.value);
        // This is read after CloseLoan: a duration of 0 means nothing is left to pay, so the row
        // is hidden.
        if (card.duration == 0) gameObject.SetActive(false);
        else Setup(card);
    }
}
