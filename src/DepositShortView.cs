/*
 * Bank panel for the single short deposit, found on the player by its fixed id; when the player
 * has none, a blank card with the short rate is built for display only and is not given to the
 * player here. Setup fills the texts and an optional starting amount, UpdateUI clamps the field
 * and enables the buttons, and Plus and Minus pass a signed amount to ShortDepositOperation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DepositShortView : MonoBehaviour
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

    Card card;

    int operation {
        get {
            int output = 0;
            int.TryParse(sumField.text, out output);
            return output;
        }
    }

    public void Setup(int _operation = 0)
    {
        card = Player.currentPlayer.FindCard("@deposit_short");

        if (card == null) {
            card = new Card();
            card.category = CardCategory.Deposit;
            card.id = "@deposit_short";
            card.SetTitleDict(Localization.DictionaryForKey("depositShortCardTitle"));
            card.loanPercent = SettingsManager.depositShortPercent;
        }

        Dictionary<string, string> variables = new Dictionary<string, string>() {
            { "sum", string.Format("{0:n0}", -card.price) + "\u00A0" + Localization.units.currency },
            { "percent", string.Format("{0:p0}", card.loanPercent) },
            { "income", string.Format("{0:n0}", card.income) + "\u00A0" + Localization.units.monthPrice }
        };

        sum.text = Helpers.StringWithVars(Localization.StringForKey(card.price != 0 ? "bank_depositShortSum" : "bank_depositShortSumEmpty"), variables);
        description.text = Helpers.StringWithVars(Localization.StringForKey(card.income > 0 ? "bank_depositShortText" : "bank_depositShortTextEmpty"), variables);
        if (_operation == 0) {
            sumField.text = string.Empty;
        } else {
            sumField.text = _operation.ToString();
        }

        UpdateUI();
    }

    void UpdateUI()
    {
        // The cap is the larger of the deposit balance (held as a negative price) and the player's
        // money, so one field serves both directions; each button then checks its own limit.
        // Example: balance 500 and money 300 cap input at 500, and typing 400 enables Minus but
        // not Plus.
        long maxValue = -card.price >= Player.currentPlayer.money ? -card.price : Player.currentPlayer.money;
        if (operation > maxValue) {
            sumField.text = maxValue.ToString();
        }
        minusButton.interactable = operation > 0 && card.price != 0 && !(operation > -card.price);
        plusButton.interactable = operation > 0 && !(operation > Player.currentPlayer.money);
    }

    public void FieldValueChanged()
    {
        UpdateUI();
    }

    public void Plus()
    {
        Player.currentPlayer.ShortDepositOperation(operation);
        UIManager.instance.bankView.UpdateUI();
    }

    public void Minus()
    {
        // Withdrawal is the same call with the amount negated.
        Player.currentPlayer.ShortDepositOperation(-operation);
        UIManager.instance.bankView.UpdateUI();
    }
}
