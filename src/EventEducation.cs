/*
 * Cell event that opens the education choice and prepares no cards.
 */
using UnityEngine;

public class EventEducation : EventAbstract
{
	public override void ActivateEvent() {
		UIManager.instance.ShowChoice (ChoiceType.Education);
	}
	public override void PrepareCards() {
	}
}
