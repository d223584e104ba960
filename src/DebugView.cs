/*
 * Debug overlay that stays active only in debug builds: each frame it prints UI, game and camera
 * state plus player debug text, and its public methods act as shortcuts for changing money,
 * resetting saves, forcing a stock month and forcing a dice roll.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;

public class DebugView : MonoBehaviour
{
    [SerializeField]
    Text debugText = null;

    #region Lifecycle
    void Awake()
    {
        if (!Debug.isDebugBuild) {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        UpdateView();
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            if (UIManager.instance.state == UIState.Board) {
                // While Shift is held on the board, a number key 1 to 9 on the top row or the
                // keypad (named "[n]") plays a turn with that roll.
                for (int i = 1; i <= 9; i++) {
                    if (Input.GetKeyDown(i.ToString()) || Input.GetKeyDown("[" + i.ToString() + "]")) {
                        MakeTurn(i);
                    }
                }
            }
        }
    }
    #endregion

    public void UpdateView()
    {
        StringBuilder statusString = new StringBuilder();
        statusString.AppendLine("UIState = " + UIManager.instance.state);
        statusString.AppendLine("GameState = " + GameManager.instance.state);
        statusString.AppendLine("Camera.super = " + CameraMovement.updateStateOnArrival);
        statusString.AppendLine(IssueReporter.GetDebugForPlayer());
        debugText.text = statusString.ToString();
    }

    public void MakeMoreGold()
    {
        if (Player.currentPlayer != null) {
            Player.currentPlayer.moneyOp(30000, true);
        }
    }

    public void MakeLessGold()
    {
        if (Player.currentPlayer != null) {
            Player.currentPlayer.moneyOp(-30000, true);
        }
    }

    public void ResetSaves()
    {
        SaveLoad.ResetSaves();
    }

    public void PokeStock()
    {
        StockManager.instance.MonthlyUpdate();
        // The stock view is refreshed only when open, and the player's balance is recomputed after
        // prices move.
        if (UIManager.instance.stockView.isActiveAndEnabled) {
            UIManager.instance.stockView.UpdateForStockCard(UIManager.instance.stockView.selectedCard);
        }
        if (Player.currentPlayer != null) {
            Player.currentPlayer.UpdateBalance();
        }
    }

    public void MakeTurn(int dicesResult)
    {
        if (Player.currentPlayer != null) {
            // The forced value goes into the first dice cache slot before GameManager.MakeTurn
            // runs, so the roll is in place when the turn is made.
            Player.currentPlayer.dicesCache[0] = dicesResult;
            GameManager.instance.MakeTurn();
        }
    }
}
