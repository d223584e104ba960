/*
 * Tests the stock exchange in StockManager and the lots of Marketplace. Prices are negative
 * amounts, so a stock whose value rises gets a lower price, and the checks on trends, shorts and
 * lot prices follow that sign. Lots are traced from offer to the buyer's payment, the seller's pay
 * at the next turn begin, the seller's mood, and the end of an opportunity's lifetime. The last
 * test opens and closes a short through the event and stock windows with runner commands.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MarketTests
{
	static Player PlayerAt(int index)
	{
		return GameManager.instance.players[index].GetComponent<Player>();
	}

	[Fact]
	public void StocksStayUnderTheirMaxPriceOverManyMonths()
	{
		Harness.Boot();
		Harness.NewGame(false);
		var stocks = StockManager.instance;
		Assert.NotEmpty(stocks.stockCards);
		Assert.NotNull(stocks.realty);
		// one stock close to the cap and falling hard
		Card low = stocks.stockCards[0];
		// A falling value raises the price, so this pushes the price into the cap.
		low.price = SettingsManager.stockMaxPrice - 2;
		stocks.StartTrend(low.id, StockTrend.Down, 5f);
		int months = stocks.stockCards[1].stockHistory.Count;
		for (int month = 0; month < 240; month++)
		{
			stocks.MonthlyUpdate();
			foreach (Card card in stocks.stockCards)
				Assert.InRange(card.price, int.MinValue + 1, System.Math.Min(SettingsManager.stockMaxPrice, card.stockMaxPrice));
		}
		// Each MonthlyUpdate adds exactly one history entry, 240 in all here.
		Assert.Equal(months + 240, stocks.stockCards[1].stockHistory.Count);
	}

	[Fact]
	public void StartTrendMovesTheNamedStocksTheirWay()
	{
		Harness.Boot();
		Harness.NewGame(false);
		var stocks = StockManager.instance;
		Card up = stocks.stockCards[0], down = stocks.stockCards[1];
		up.price = -10000;
		down.price = -10000;
		// Both ids are named in one comma-separated list; the later Down call for the second card
		// is the one its price follows.
		stocks.StartTrend(up.id + "," + down.id + "#x", StockTrend.Up, 2f);
		stocks.StartTrend(down.id, StockTrend.Down, 2f);
		for (int month = 0; month < 2; month++)
			stocks.MonthlyUpdate();
		Assert.True(up.price < -10000, "rising value: the price goes below " + up.price);
		Assert.True(down.price > -10000, "falling value: " + down.price);
		// An id with a "#held" suffix gives the plain card's price.
		Assert.Equal(up.price, stocks.StockPriceForID(up.id + "#held"));
	}

	[Fact]
	public void PriceForChanceInvertsChanceForPrice()
	{
		Harness.Boot();
		foreach (CardCategory category in new[] { CardCategory.BusinessSmall, CardCategory.RealtySmall, CardCategory.People })
		{
			var card = new Card("c") { category = category, basePrice = -100000, price = -100000 };
			int value = -card.price;
			// Worth 100000: the full value or half of it gives chance 1, and triple the value
			// gives 0.
			Assert.Equal(1f, Marketplace.ChanceForPrice(value, card));
			Assert.Equal(1f, Marketplace.ChanceForPrice(value / 2, card));
			Assert.Equal(0f, Marketplace.ChanceForPrice(value * 3, card));
			foreach (float chance in new[] { 0f, 0.3f, 0.75f, 1f })
				Assert.Equal(chance, Marketplace.ChanceForPrice(Marketplace.PriceForChance(chance, card), card), 3);
		}
	}

	[Fact]
	public void BoughtLotPaysItsSellerAtTheSellersNextTurn()
	{
		Harness.Boot();
		Harness.NewGame(false, false);
		Player seller = PlayerAt(0), buyer = PlayerAt(1);
		// A business card that neither player holds, so FindCard below tells whose it is.
		Card business = CardsDeck.instance.GetDeck(CardCategory.BusinessSmall).First(c => seller.FindCard(c.id) == null && buyer.FindCard(c.id) == null);
		seller.TakeCard(business);
		var lot = new MarketLot(seller.FindCard(business.id), seller, 1000, -1);
		seller.AddLotToMarket(lot);
		Assert.Contains(lot, Marketplace.instance.lots);
		Assert.Equal(Localization.StringForKey("BusinessSmall"), lot.TypeToString());

		long sellerMoney = seller.money, buyerMoney = buyer.money;
		// The buyer pays 1000 at once and gets the card; the seller's money does not move yet.
		buyer.BuyLot(lot);
		Assert.Equal(buyerMoney - 1000, buyer.money);
		Assert.NotNull(buyer.FindCard(business.id));
		Assert.Equal(sellerMoney, seller.money);

		// The seller's turn begin books the 1000, drops the card and takes the lot off the market.
		seller.TurnBeginUpdate();
		Assert.Equal(sellerMoney + 1000, seller.money);
		Assert.Null(seller.FindCard(business.id));
		Assert.DoesNotContain(lot, Marketplace.instance.lots);
	}

	[Fact]
	public void LotSoldAtItsValueRaisesTheSellersMood()
	{
		Harness.Boot();
		Harness.NewGame(false);
		Player seller = PlayerAt(0);
		Card business = CardsDeck.instance.GetDeck(CardCategory.BusinessSmall).First(c => seller.FindCard(c.id) == null);
		seller.TakeCard(business);
		int mood = seller.mood;
		// Asking -business.price, the card's own value, earns moodSale.
		seller.SellLot(new MarketLot(seller.FindCard(business.id), seller, -business.price, -1));
		Assert.Equal(mood + SettingsManager.moodSale, seller.mood);
	}

	[Fact]
	public void OpportunityLotLeavesWhenItsLifetimeEnds()
	{
		Harness.Boot();
		Harness.NewGame(false, false);
		Player seller = PlayerAt(0);
		Card realty = CardsDeck.instance.GetDeck(CardCategory.RealtyBig)[0];
		// Added straight to the seller's lots, which Marketplace.lots lists; with a lifetime from
		// LifetimeForOpportunity the lot counts as an opportunity.
		var lot = new MarketLot(realty, seller, 500, Marketplace.LifetimeForOpportunity(realty));
		seller.lots.Add(lot);
		Assert.True(lot.isOpportunity);
		Assert.Equal(Localization.StringForKey("marketOpportunity"), lot.TypeToString());
		// Lifetime minus one turn begins leave the lot on the market and the next removes it, so a
		// lifetime of 3 lasts through two.
		for (int turn = 1; turn < Marketplace.LifetimeForOpportunity(realty); turn++)
			seller.TurnBeginUpdate();
		Assert.Contains(lot, Marketplace.instance.lots);
		seller.TurnBeginUpdate();
		Assert.DoesNotContain(lot, Marketplace.instance.lots);
	}

	[Fact]
	public void AShortOpenedOnACardIsClosedOnTheExchangeForItsFall()
	{
		Harness.Boot();
		Harness.NewGame(false);
		Player player = Player.currentPlayer;
		UIManager.instance.ShowEvent(CardsDeck.instance.GetDeck(CardCategory.Stock).First(c => c.shortPosition));
		Harness.Wait(1);
		// Ten shares are shorted from the event window.
		Runner.Execute("set EventView.stockCountField 10");
		Runner.Execute("click EventView.stockDownButton");
		Harness.Wait(1);
		Runner.Execute("call UIManager.CancelDialogs");
		Card held = player.decks[(int)CardCategory.Stock].Single();
		Card stock = StockManager.instance.StockCardForID(held.id);
		int opened = held.priceOriginal;
		// the market halves the price, as a month does
		stock.price = opened / 2;
		player.UpdateBalance();
		long money = player.money;

		Runner.Execute("click BalanceView.HUD/stockButton");
		Harness.Wait(1);
		Runner.Execute("click StockView.listContent/ListRow(Clone)#" + StockManager.instance.stockCards.IndexOf(stock));
		Runner.Execute("set StockView.countField 4");
		Runner.Execute("click StockView.sellButton");
		// A short gains as the value falls: opened at -1000 and halved to -500, four shares pay 4
		// × 500 = 2000, which is 4 * (opened / 2 - opened), and 10 - 4 = 6 stay held.
		Assert.Equal(money + 4 * (opened / 2 - opened), player.money);
		Assert.Equal(6, held.stockCount);
		// the rest, which the count field now holds, empties the holding and closes the view
		Runner.Execute("click StockView.sellButton");
		Assert.Null(player.FindCard(held.id));
		Assert.False(UIManager.instance.stockView.isOn);
		Assert.Null(Headless.lastException);
	}
}
