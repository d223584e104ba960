/*
 * Opens the detail screen that matches the card a balance-sheet row holds when the row is clicked.
 */
using UnityEngine;
public class BalanceRow : MonoBehaviour
{
    #region Открытые Поля
    public Card openCard;
    public BalanceState balanceSheet;
    #endregion

    //Строка карты баланса является частью интерактивности панели баланса
    public void OnClick()
    {
        // Clicks do nothing for an empty row, while the game is in its Moving state or while the
        // UI is blocked.
        if (openCard == null || GameManager.instance.state == GameState.Moving || UIManager.instance.state == UIState.Blocked)
        {
            return;
        }

        if (openCard.isLoan || openCard.isDeposit)
        {
            UIManager.instance.ShowBank(openCard);
        }
        else if(openCard.isStock)
        {
            UIManager.instance.ShowStock(openCard);
        }
        else if (openCard.category != CardCategory.TimeManagement)
        {
            UIManager.instance.cardView.Show(openCard);
        }
        else if(!UIManager.instance.timeView.isOn)
        {
            // Only time-management cards reach here, and the time view opens only when it is not
            // already showing.
            UIManager.instance.ShowTime(false, openCard);
        }
    }
}
