/*
 * Month cell event: preparation starts a coroutine for the allowed MonthAction deck; activation
 * draws a random card from a copy of cardPerTurn, invokes its action directly when its description
 * equals either of two fixed strings and otherwise shows it, then advances or clears the player's
 * work counter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class EventMonth : EventAbstract
{
	public int month; 

    public override void ActivateEvent() {
        var cardRandom = CardsDeck.instance.GetRandomCardInList(new List<Card>(Player.currentPlayer.cardPerTurn));
		
		if(cardRandom.description == "#ru:description" || cardRandom.description == "#en:description"){
			cardRandom.action?.Invoke();
		}else{
			UIManager.instance.ShowEvent(cardRandom);
		}
		
		

        //проверить на событие работы
        if (Player.currentPlayer.decks[(int)CardCategory.Work].Count > 0)
        {
            // Month events are counted only while the player holds a work card.
            Player.currentPlayer.kLastActionWork++;
            Debug.Log("счетчик = " + Player.currentPlayer.kLastActionWork);
            // Only the first work card's interval is checked.
            var work = Player.currentPlayer.decks[(int)CardCategory.Work].First();

            // With actionInterval 3 the counter reaches 3 on the third consecutive month with a
            // work card; this method never resets it, so the check passes on later months too.
            if (Player.currentPlayer.kLastActionWork >= work.actionInterval)
            {
                CardsDeck.instance.ActionWork(true);
            }
            else
            {
                Debug.Log("событие работы невозможно = " + Player.currentPlayer.kLastActionWork + " < " + work.actionInterval);
            }

        }else
        {
            // Without a work card the count starts over from zero.
            Player.currentPlayer.kLastActionWork = 0;
            Debug.Log("работы нет, счетчик = " + Player.currentPlayer.kLastActionWork);
        }


    }

    public override void PrepareCards ()
	{
		StartCoroutine (CardsDeck.instance.GetAllowedDeckProcess (CardCategory.MonthAction, Player.currentPlayer));
	}
}
