/*
 * Cell event: preparation starts a coroutine for the player's allowed Happening deck; activation
 * shows a random card from a copy of cardPerTurn.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventHappening : EventAbstract
{
	public override void ActivateEvent() {
		UIManager.instance.ShowEvent(CardsDeck.instance.GetRandomCardInList(new List<Card>(Player.currentPlayer.cardPerTurn)));
	}
	public override void PrepareCards() {
		StartCoroutine(CardsDeck.instance.GetAllowedDeckProcess(CardCategory.Happening, Player.currentPlayer));
	}
}
