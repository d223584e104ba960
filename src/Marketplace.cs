using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The market where players offer lots to each other; each player keeps its own lots
/// (Player.lots), and the market shows them all.
/// </summary>
public class Marketplace : MonoBehaviour {
	public static Marketplace instance;

	void Awake() {
		instance = this;
	}

	public List<MarketLot> lots {
		get {
			List<MarketLot> all = new List<MarketLot>();
			foreach (GameObject player in GameManager.instance.players) {
				all.AddRange(player.GetComponent<Player>().lots);
			}
			return all;
		}
	}

	// How far above the card's value a lot may be priced before nobody buys it.
	static float PriceOffset(Card card) {
		if (card.isBusiness) {return SettingsManager.marketPriceOffsetBusiness;}
		if (card.isRealty) {return SettingsManager.marketPriceOffsetRealty;}
		return SettingsManager.marketPriceOffsetOther;
	}

	/// <summary>
	/// The chance that a lot sells in a turn: 1 at or under the card's value, falling evenly to 0
	/// at the value plus its offset; e.g. value 1000, offset 0.5: 1250 gives 0.5.
	/// </summary>
	public static float ChanceForPrice(int price, Card card) {
		float value = -card.price;
		return Mathf.Clamp01(1f - (price - value) / (value * PriceOffset(card)));
	}

	public static int PriceForChance(float chance, Card card) {
		float value = -card.price;
		return Mathf.RoundToInt(value * (1f + PriceOffset(card) * (1f - Mathf.Clamp01(chance))));
	}

	/// <summary>
	/// Turns an opportunity waits for a buyer: longer for the bigger scales.
	/// </summary>
	public static int LifetimeForOpportunity(Card card) {
		switch (card.category) {
			case CardCategory.BusinessBig:
			case CardCategory.RealtyBig:
				return 4;
			case CardCategory.BusinessMedium:
			case CardCategory.RealtyMedium:
				return 3;
			default:
				return 2;
		}
	}
}
