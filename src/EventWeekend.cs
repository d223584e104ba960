/*
 * Weekend cell event without preparation: if the player holds no dream card and it wasn't offered
 * this year, Random.Range(0,2) gives 0 or 1, so half the time the dream is shown and marked
 * offered; otherwise a deck weekend card is shown.
 */
using UnityEngine;

public class EventWeekend : EventAbstract
{
	public override void ActivateEvent() {
        Card weekendCard = null;
        bool playerDream = Player.currentPlayer.FindCard(Player.currentPlayer.dream.id) != null;
        bool dreamPassed = Player.currentPlayer.dreamPassedInThisYear;

        if (!playerDream && !dreamPassed && Random.Range(0,2) == 0)
        {
            weekendCard = Player.currentPlayer.dream;
            Player.currentPlayer.dreamPassedInThisYear = true;
        }
        else
        {
            weekendCard = CardsDeck.instance.GetWeekendCard(null);
        }
        UIManager.instance.ShowEvent(weekendCard);

    }

	public override void PrepareCards() {
	}
}
