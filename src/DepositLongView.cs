/*
 * Bank panel for long deposits with two modes chosen by Setup: given a card it describes that
 * existing deposit and offers only closing it, and given none it offers an amount field and
 * opening a new deposit. The entered amount is read through operation, and after opening or
 * closing, the bank view is told to refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DepositLongView : MonoBehaviour
{
    [SerializeField]
    Text title = null;
    [SerializeField]
    Text sum = null;
    [SerializeField]
    Text description = null;
    [SerializeField]
    InputField sumField = null;
    [SerializeField]
    Button minusButton = null;
    [SerializeField]
    Button plusButton = null;

    public Card card;

    /// <summary>
    /// Empty or unparsable text gives 0, which keeps the plus button disabled.
    /// </summary>
    int operation {
        get {
            int output = 0;
            int.TryParse(sumField.text, out output);
            return output;
        }
    }

    public void Setup(Card _card = null)
    {
        card = _card;

        minusButton.gameObject.SetActive(card != null);
        plusButton.gameObject.SetActive(card == null);
        sumField.gameObject.SetActive(card == null);

        sumField.text = string.Empty;

        // Values are filled only for an existing card, whose price is negative, so -card.price
        // yields the positive sum; without a card only the percent is filled, from the settings
        // rate.
        Dictionary<string, string> variables = new Dictionary<string, string>() {
            { "sum", card != null ? string.Format("{0:n0}", -card.price) + "\u00A0" + Localization.units.currency : string.Empty },
            { "percent", card != null ? string.Format("{0:p0}", card.loanPercent) : string.Format("{0:p0}", SettingsManager.depositLongPercent) },
            { "income", card != null ? string.Format("{0:n0}", -card.price * SettingsManager.depositLongPercent) + "\u00A0" + Localization.units.currency : string.Empty },
            { "duration", card != null ? card.duration.ToString() + "\u00A0" + Localization.units.month : string.Empty }
        };

        sum.text = Helpers.StringWithVars(Localization.StringForKey(card != null ? "bank_depositLongSum" : "bank_depositLongSumEmpty"), variables);

        description.text = Helpers.StringWithVars(Localization.StringForKey(card != null ? "bank_depositLongText" : "bank_depositLongTextEmpty"), variables);

        UpdateUI();
    }

    void UpdateUI()
    {
        long maxValue = Player.currentPlayer.money;
        // Caps the typed amount at the player's money by rewriting the field; with 1,200 money,
        // typing 5000 becomes 1200.
        if (operation > maxValue) {
            sumField.text = maxValue.ToString();
        }
        plusButton.interactable = operation > 0;
    }

    public void FieldValueChanged()
    {
        UpdateUI();
    }

    public void Minus()
    {
        Player.currentPlayer.CloseLongDeposit(card);
        UIManager.instance.bankView.UpdateUI();
    }

    public void Plus()
    {
        Player.currentPlayer.OpenLongDeposit(operation);
        UIManager.instance.bankView.UpdateUI();
    }
}
