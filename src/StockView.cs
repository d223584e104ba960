using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stock market screen with a price history chart for each stock and selling of the current
/// player's holdings.
/// </summary>
public class StockView : MonoBehaviour
{
    #region Поля
    public FadeInOut fader;
    public Card selectedCard;
    #endregion

    #region Частные переменные
    private List<Card> playerCards;
    private Card playerCard;
    #endregion

    #region Серилизованные параметры
    [SerializeField]
    private RectTransform listContent;
    [SerializeField]
    private GameObject rowPrefab;
    [SerializeField]
    private GraphView graphView;
    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject notAvailablePanel, sellPanel;
    [SerializeField]
    private Dropdown dropdown;
    [SerializeField]
    private Button sellButton;
    [SerializeField]
    private InputField countField;
    [SerializeField]
    private Text sellSumLabel;
    #endregion

    #region Открытые методы Show/Hide
    public bool isOn
    {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }
    public void Show(Card cardForSelect = null)
    {
        fader.FadeIn();
        Setup(cardForSelect);
        UIManager.instance.ActivateView(gameObject);
    }

    public void Hide()
    {
        fader.FadeOut();
    }
    #endregion

    #region Установка предыдущего состояния
    /// <summary>
    /// Children are copied to a list first and destroyed afterwards, not destroyed while the
    /// transform is being looped over. They leave the list at once, as the destroy waits for the
    /// frame's end and the new rows are looked up by their index before that.
    /// </summary>
    private void Clear()
    {
        var currentChildren = new List<GameObject>();
        foreach (RectTransform child in listContent)
        {
            currentChildren.Add(child.gameObject);
        }
        listContent.DetachChildren();
        currentChildren.ForEach(child => Destroy(child));
    }

    private void Setup(Card cardForSelect = null)
    {
        Card holding = cardForSelect;
        Clear();
        //the height of the inner window zero
        listContent.offsetMax = new Vector2(listContent.offsetMax.x, 0f);
        playerCard = null;

        // With no card given, the first stock is selected. If no card is given and there are no
        // stock cards, this goes to the else branch with a null card.
        if (cardForSelect == null && StockManager.instance.stockCards.Count > 0)
            cardForSelect = StockManager.instance.stockCards[0];
        else //cardForSelect - is a random card
        {
            // We get the id from the random id
            var id = Helpers.idFromRandomString(cardForSelect.id);
            //We define cardForSelect randomly card for stock market
            cardForSelect = StockManager.instance.StockCardForID(id);
        }

        int indexOfCarForSelect = 0;
        for (int i = 0; i < StockManager.instance.stockCards.Count; i++)
        {
            var stockCard = StockManager.instance.stockCards[i];
            //Create a new list item, a line of information about the card in a free market
            GameObject container = Instantiate(rowPrefab);
            container.GetComponent<RectTransform>().SetParent(listContent, false);

            container.transform.GetChild(0).GetComponent<Text>().text = StockManager.instance.stockCards[i].title;
            int _i = i;
            container.GetComponent<Button>().onClick.AddListener(delegate { ListItemSelected(_i); });

            // If no row matches, index 0 stays selected.
            if (stockCard.id == Helpers.idFromRandomString(cardForSelect.id))
            {
                indexOfCarForSelect = _i;
            }
        }

        ListItemSelected(indexOfCarForSelect);
        // When Setup is given one of the player's holdings, that holding is chosen in place of
        // the first one that the list selection took.
        var card = playerCards.Contains(holding) ? holding : null;
        if (card != null)
        {
            dropdown.value = playerCards.IndexOf(card);
            SellStockCountChanged();
        }
    }
    public void ListItemSelected(int index)
    {
        //Update the panel for the selected stock
        UpdateForStockCard(StockManager.instance.stockCards[index]);
        //By scanning the child controls listContent
        foreach (RectTransform child in listContent)
        {
            //find a button
            Button button = child.gameObject.GetComponent<Button>();
            // and its colors
            ColorBlock colorBlock = button.colors;
            // the selected row is opaque, all others are transparent
            if (listContent.GetChild(index) == child)
            {
                colorBlock.normalColor = new Color(255f, 255f, 255f, 255f);
            }
            else
            {
                colorBlock.normalColor = new Color(255f, 255f, 255f, 0);
            }
            button.colors = colorBlock;
        }
    }
    #endregion

    #region Обработчик для выбранной акции для продажи
    public void UpdateForStockCard(Card stockCard)
    {
        if (stockCard == null)
        {
            // A null card falls back to the first stock.
            stockCard = StockManager.instance.stockCards[0];
        }
        selectedCard = stockCard;
        // Realty is the free market; its title shows a percentage factor and not a price per item.
        bool freeMarket = stockCard == StockManager.instance.realty;
        // The stock history is drawn inverted, with values widened to long.
        graphView.Setup(Helpers.InvertedIntList(stockCard.stockHistory).ConvertAll(i => (long)i), freeMarket);
        if (freeMarket)
        {
            title.text = stockCard.title + ": " + string.Format("{0:p0}", StockManager.instance.realtyFactor);
        }
        else
        {
            // Prices are stored as negatives, so they are negated to show a positive cost per
            // item.
            title.text = stockCard.title + ": " + -stockCard.price + " " + Localization.units.currency + " " + Localization.StringForKey("stock_forItem");
        }
        playerCards = new List<Card>();
        foreach (Card card in Player.currentPlayer.decks[(int)CardCategory.Stock])
        {
            // All of the current player's holdings of this stock go into the dropdown, each kept
            // separately.
            if (stockCard.id == Helpers.idFromRandomString(card.id))
            {
                playerCards.Add(card);
            }
        }

        if (playerCards.Count == 0)
        {
            sellPanel.SetActive(false);
            notAvailablePanel.SetActive(true);
        }
        else
        {
            sellPanel.SetActive(true);
            notAvailablePanel.SetActive(false);
            dropdown.options.Clear();
            foreach (Card card in playerCards)
            {
                // Example: 10 items at original price -50 show "10 x 50 = 500" with the currency
                // unit.
                string text = card.stockCount + "\u00A0" + Localization.units.item + " x " + string.Format("{0:n0}", (-card.priceOriginal))
                  + "\u00A0" + Localization.units.currency;
                text += " = " + string.Format("{0:n0}", (card.stockCount * -card.priceOriginal)) + "\u00A0" + Localization.units.currency;
                if (card.shortPosition)
                {
                    text += " (" + Localization.StringForKey("stock_short") + "\u00A0" + card.duration + "\u00A0" + Localization.units.month + ")";
                }

                dropdown.options.Add(new Dropdown.OptionData(text));
            }
            // Picks the first holding and puts its full count into the count field.
            dropdown.value = 0;
            DropDownValueChanged();
            SellStockCountChanged();
        }
    }

    public void DropDownValueChanged()
    {
        playerCard = playerCards[dropdown.value];
        UpdateForPlayerCard();
    }
    private void UpdateForPlayerCard()
    {
        dropdown.captionText.text = dropdown.options[dropdown.value].text;
        countField.text = playerCard.stockCount.ToString();
    }

    public void SellStockCountChanged()
    {
        int count = 0;
        // Text that will not parse becomes 0, which turns the sell button off.
        int.TryParse(countField.text, out count);
        // The count is capped at what this holding has.
        if (count > playerCard.stockCount)
        {
            count = playerCard.stockCount;
            countField.text = count.ToString();
        }

        // Too many digits are replaced by the field limit in nines. count itself keeps its value
        // for the sum below.
        if (count.ToString().Length > countField.characterLimit)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < countField.characterLimit; i++)
            {
                text.Append("9");
            }
            countField.text = text.ToString();
        }

        sellButton.interactable = count > 0;
        // The sum uses the current market price of the stock, negated, not the original purchase
        // price.
        sellSumLabel.text = string.Format("{0:n0}", (count * -selectedCard.price)) + "\u00A0" + Localization.units.currency;
    }
    public void SellStocks()
    {
        int count = 0;
        int.TryParse(countField.text, out count);
        if (count == 0) return;

        Player.currentPlayer.SellStock(playerCard, count);
        // An emptied holding (SellStock removes it, count untouched) closes the view. Otherwise it
        // reopens with the same holding selected.
        if (Player.currentPlayer.FindCard(playerCard.id) == null)
            Hide();
        else
            Setup(playerCard);
    }
    #endregion
}
