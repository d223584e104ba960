// A card that a player offers on the market.
public class MarketLot {
	public Card card;
	public Player seller;
	public int price;
	// Turns left on the market; -1 stays until sold or taken off.
	public int lifetime;
	// Offered from an event card that the seller does not hold; such lots have a lifetime.
	public bool isOpportunity;
	// Bought, and paid to the seller at the seller's next turn.
	public bool onTransit;

	public MarketLot(Card _card, Player _seller, int _price, int _lifetime) {
		card = _card;
		seller = _seller;
		price = _price;
		lifetime = _lifetime;
		isOpportunity = _lifetime != -1;
	}

	// The lot's kind as the market shows it: an opportunity, or the card's category.
	public string TypeToString() {
		return Localization.StringForKey(isOpportunity ? "marketOpportunity" : card.category.ToString());
	}
}
