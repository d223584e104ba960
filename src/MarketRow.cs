/*
 * Fills one row of the market table from a MarketLot and opens that lot's card when the row is
 * activated; Setup must run before OpenCard, which uses the lot Setup stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketRow : MonoBehaviour
{
    #region Серилизация полей
    //The composition of the screen Market
    [SerializeField]
    private Text typeCell, titleCell, sellerCell, priceCell;
    #endregion

    #region Приватное поле
    private MarketLot lot;
    #endregion

    //Main method, used to export information about MarketLot
    public void Setup(MarketLot _lot)
    {
        lot = _lot;

        if (lot.isOpportunity)
        {
            // Opportunity lots show a localized label with their remaining lifetime in months,
            // joined by a non-breaking space.
            typeCell.text = Localization.StringForKey("marketOpportunity") + " (" + lot.lifetime + "\u00A0" + Localization.units.month + ")";
        }
        else
        {
            typeCell.fontStyle = FontStyle.Bold;
            typeCell.text = Localization.StringForKey(lot.card.category.ToString());
        }

        titleCell.text = lot.card.title;
        sellerCell.text = lot.seller.title;
        var price = lot.price;
        if (lot.isOpportunity)
        {
			// For opportunity lots the card's price is subtracted from the lot price, e.g. a lot
			// price of 200 with a card price of -5000 shows 5200.
			price += -lot.card.price;
        }
        // The n0 format adds group separators and drops decimals.
        priceCell.text = string.Format("{0:n0}", price) + "\u00A0" + Localization.units.currency;
    }
    //Открытие карточки лота MarketLot
    public void OpenCard()
    {
        UIManager.instance.cardView.Show(lot);
    }
}
