using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stock exchange: copies of the database's stocks, each with its price history, moved once a
/// round. Prices are negative, as costs. The realty market is one of these stocks.
/// A stock's running trend is kept on its own card (stockTrend, stockTrendFactor, and duration as
/// the months left), so a saved game keeps it.
/// </summary>
public class StockManager : MonoBehaviour {
	public static StockManager instance;

	public List<Card> stockCards = new List<Card>();
	public Card realty;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// The realty market against its start, the history's second entry as GraphView takes it; 1.2 means
	/// realty costs a fifth more. 1 with no market.
	/// </summary>
	public float realtyFactor {
		get {
			if (realty == null || realty.stockHistory.Count < 2) {return 1f;}
			return (float)realty.price / realty.stockHistory[1];
		}
	}

	/// <summary>
	/// Realty income rises and falls with the market; e.g. a factor of 1.2 gives +20%.
	/// </summary>
	public float realtyBonus {
		get {return realtyFactor - 1f;}
	}

	/// <summary>
	/// A new party: the database's stocks, each history starting with its database price twice, as
	/// the graph and priceOriginal take the second entry for the start.
	/// </summary>
	public void NewMarket() {
		LoadMarket(CardsDeck.instance.GetDeck(CardCategory.Stock));
		foreach (Card card in stockCards) {
			int startPrice = card.price;
			card.stockHistory.Clear();
			card.price = startPrice;
			card.price = startPrice;
		}
	}

	/// <summary>
	/// Takes copies, so playing on never changes the saved game's cards.
	/// </summary>
	public void LoadMarket(List<Card> stocks) {
		stockCards = stocks.ConvertAll(card => card.DeepCopy());
		realty = StockCardForID(SettingsManager.realtyCardID);
	}

	/// <summary>
	/// A held stock's id ("gold#a1b2c3d4") finds its stock too.
	/// </summary>
	public Card StockCardForID(string id) {
		id = Helpers.idFromRandomString(id);
		return stockCards.Find(card => card.id == id);
	}

	public int StockPriceForID(string id) {
		Card card = StockCardForID(id);
		return card == null ? 0 : card.price;
	}

	/// <summary>
	/// Sets a trend on each named stock for some months. A factor of 0 or less draws one from the
	/// settings' range.
	/// </summary>
	public void StartTrend(string targets, StockTrend trend, float factor) {
		foreach (string id in Helpers.SeparateString(targets)) {
			Card card = StockCardForID(id);
			if (card != null) {
				card.stockTrend = trend;
				card.stockTrendFactor = factor > 0 ? factor : Random.Range(SettingsManager.stockRandomTrendFactorMin, SettingsManager.stockRandomTrendFactorMax);
				card.duration = Mathf.RoundToInt(SettingsManager.stockSharpSmoothDeep);
			}
		}
	}

	/// <summary>
	/// Once a round. Without a trend a stock drifts halfway toward a random price between its start
	/// price less offsetDown and plus offsetUp, or by its chance starts a sharp move (a trend its
	/// own way); a trend moves it by such an offset times the trend's factor over its months. The
	/// card's own settings win where set.
	/// </summary>
	public void MonthlyUpdate() {
		foreach (Card card in stockCards) {
			float chance = card.stockDefaultChance > 0 ? card.stockDefaultChance : SettingsManager.stockDefaultChance;
			float down = card.stockDefaultOffsetDown > 0 ? card.stockDefaultOffsetDown : SettingsManager.stockDefaultOffsetDown;
			float up = card.stockDefaultOffsetUp > 0 ? card.stockDefaultOffsetUp : SettingsManager.stockDefaultOffsetUp;
			if (card.duration <= 0 && Helpers.RandomBool(chance)) {
				StartTrend(card.id, Helpers.RandomBool() ? StockTrend.Up : StockTrend.Down, 0f);
			}
			float price;
			if (card.duration > 0 && card.stockTrend != StockTrend.None) {
				card.duration--;
				// The sharp move (an offset times the factor) spread over the trend's months; a rising
				// value takes the (negative) price further below zero.
				float step = 1f + Random.Range(down, up) * card.stockTrendFactor / SettingsManager.stockSharpSmoothDeep;
				price = card.stockTrend == StockTrend.Up ? card.price * step : card.price / step;
			} else {
				price = (card.price + card.stockHistory[0] * (1f + Random.Range(-down, up))) / 2f;
			}
			// The card caps the stored price at its own stockMaxPrice too.
			card.price = Mathf.Min(Mathf.RoundToInt(price), SettingsManager.stockMaxPrice);
		}
	}
}
