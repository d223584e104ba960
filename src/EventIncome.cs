/*
 * Cell event that opens the income choice and prepares no cards.
 */
using UnityEngine;

public class EventIncome : EventAbstract
{
	public override void ActivateEvent() {
		UIManager.instance.ShowChoice (ChoiceType.Income);
	}
	public override void PrepareCards() {
	}
}
