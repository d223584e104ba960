/*
 * Takes the player through booking one card's balance changes, given as a QueueItem whose
 * bookItems become one row each. Setup takes the card off the player's decks so the balance is
 * recalculated without it, then fills the rows. In taking mode each row is dragged onto its
 * matching balance column; in removing mode balance rows are dragged back into this view. Both
 * paths update the balance view's tempItems and mark rows done. Done, enabled once all rows are
 * done, puts the card back unless it was already gone and flags the game queue to continue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BookkeeperView : MonoBehaviour
{
	[SerializeField] private Text header;
	[SerializeField] private Text message;
	[SerializeField] private RectTransform content;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private Button wizardButton;
	[SerializeField] private Button doneButton;

	private List<BalanceState> targets;
	private List<GameObject> rows;
	private QueueItem action;
	/// <summary>
	/// True when the card was not in the player's decks at Setup, so Done must not add it back.
	/// </summary>
	private bool finnalyRemoving;

	/// <summary>
	/// Both read through action, which Hide sets to null, so they only work between Setup and Hide.
	/// </summary>
	private Card card { get { return action.card; } }
	private QueueItemType mode { get { return action.type; } }

	public bool isRemoving
	{
		get { return action != null && mode == QueueItemType.BookkeeperRemoving; }
	}
	public bool isTaking
	{
		get { return action != null && mode == QueueItemType.BookkeeperTaking; }
	}

	public bool isOn
	{
		get { return isActiveAndEnabled && !fader.isFadingOut; }
	}

	public FadeInOut fader;
	public void Show(QueueItem _action)
	{
		Setup(_action);
		fader.FadeIn();
		UIManager.instance.ActivateView(gameObject);
	}

	public void Hide()
	{
        action = null;
		UIManager.instance.balanceView.tempItems.Clear();
		UIManager.instance.balanceView.tempCard = null;
		fader.FadeOut();
	}

	private void Clear()
	{
		// Sets placeholders until Setup fills them, and destroys every child of content, not only
		// rows.
		header.text = message.text = "?";
		List<GameObject> children = new List<GameObject>();
		foreach (RectTransform child in content)
		{
			children.Add(child.gameObject);
		}
		children.ForEach(child => Destroy(child));
	}

	void Setup(QueueItem _action)
	{
		Clear();
		action = _action;
		// Убрать карточку с поля перед запуском пересчета

		if (Player.currentPlayer.FindCard(card.id) == null)
		{
			finnalyRemoving = true;
		}
		else
		{
			finnalyRemoving = false;
			// Removed here and added back in Done, so the balance shown while booking leaves out
			// this card.
			Player.currentPlayer.RemoveCardWithID(card.id, false, false);
		}

		// With nothing to book, or with a bot player, the dialog is skipped and finishes at once.
		if (action.bookItems.Count == 0 || Player.currentPlayer.isBot)
		{
			Done();
		}
		else
		{
			header.text = !card.isLoan ? card.title : Helpers.StringWithVars(Localization.StringForKey("bank_loanFor"), Helpers.VarsDictWithCard(card));
			message.text = Localization.StringForKey(mode != QueueItemType.BookkeeperTaking ? "book_textRemoving" : "book_textTaking");

			rows = new List<GameObject>();
			targets = new List<BalanceState>();

			// Заполняем список, с которым работает таблица
			foreach (BalanceState state in action.bookItems.Keys) {
				int value = action.bookItems[state];
				AddRow(state, value);
				targets.Add(state);
			}
			UpdateUI();

			// The balance view shows the action's balanceItems for this card until Hide clears
			// them.
			UIManager.instance.balanceView.tempItems = action.balanceItems;
			UIManager.instance.balanceView.tempCard = action.card;
			Player.currentPlayer.UpdateBalance();
		}
	}

	void AddRow(BalanceState target, int number) {
		GameObject go = GameObject.Instantiate(itemPrefab);
		go.transform.SetParent(content.transform, false);
		string title = "?";
		string suffix = Localization.units.currency;
		// Price rows are set up without a sign; the other rows keep it.
		bool sign = true;
		if (target == BalanceState.Income)
		{
			title = Localization.StringForKey("book_income");
		} else if (target == BalanceState.Expense) {
			title = Localization.StringForKey("book_expense");
		} else if (target == BalanceState.Active || target == BalanceState.Passive) {
			title = Localization.StringForKey ("book_price");
			sign = false;
		} else if (target == BalanceState.Time) {
			title = Localization.StringForKey("book_time");
			suffix = Localization.units.time;
		}
		// Only taking rows can be dragged. In removing mode the row's image and drag are turned
		// off, and the row waits for ItemDroppedInside to mark it done.
		if (mode == QueueItemType.BookkeeperTaking) {
			go.GetComponent<Draggable>().dropDelegate = ItemDroppedOutside;
		} else {
			go.GetComponent<Image>().enabled = false;
			go.GetComponent<Draggable>().enabled = false;
		}
		TitleAndValueRow row = go.GetComponent<TitleAndValueRow>();
		row.Setup(title, number, suffix, sign, false);
		rows.Add(go);
	}

	public void UpdateUI()
	{
		doneButton.interactable = allIsDone();
		wizardButton.gameObject.SetActive(SettingsManager.instance.autoBalance);
	}

	void ItemDroppedOutside(GameObject row, Vector2 position)
	{
		int index = rows.IndexOf(row);
		RectTransform balanceRT = UIManager.instance.balanceView.GetComponent<RectTransform>();
		bool _insideMain = RectTransformUtility.RectangleContainsScreenPoint(balanceRT, position, Camera.main);
		bool _insideButton = RectTransformUtility.RectangleContainsScreenPoint(UIManager.instance.balanceView.RectOfButton(targets[index]), position, Camera.main);
		BalanceState _state = UIManager.instance.balanceView.state;

		bool accepted = false;
		// && binds tighter than ||, so a drop counts if it lands on the balance view while that
		// view shows the row's target, or anywhere on the target's own button.
		if (_insideMain && _state == targets[index] || _insideButton)
		{
			accepted = true;
		}

		if (!accepted)
		{
			// A missed drop only beeps; the row stays draggable for another try.
			SoundManager.instance.PlayBeep();
		} else {
			// The booked value is added under the row's target, then the row is locked so it
			// cannot be dropped again.
			UIManager.instance.balanceView.tempItems.Add(targets[index], action.bookItems[targets[index]]);
			row.GetComponent<TitleAndValueRow>().isDone = true;
			row.GetComponent<Image>().enabled = false;
			row.GetComponent<Draggable>().enabled = false;

			Player.currentPlayer.UpdateBalance();
			UIManager.instance.balanceView.UpdateUI(targets[index]);
		}

		UpdateUI();
	}
    //
    // Когда во время вычитания с карточки баланса, тее перемещается внутри колонки
    //
	public void ItemDroppedInside(GameObject item, Vector2 position)
	{
		bool _insideMain = RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), position, Camera.main);
		// Accepted only when the drop is inside this view and the dragged balance row belongs to
		// the card being booked.
		bool _cardIsTaking = item.GetComponent<BalanceRow>().openCard == card;

		// Не принял
		if (!_insideMain || !_cardIsTaking)
		{
			// The balance is refreshed on rejection as well as on success.
			Player.currentPlayer.UpdateBalance();
			SoundManager.instance.PlayBeep();
			return;
		}

		BalanceState state = item.GetComponent<BalanceRow>().balanceSheet;
		UIManager.instance.balanceView.tempItems.Remove(state);
		Player.currentPlayer.UpdateBalance();

		// The dropped row's state is looked up in targets to find the matching dialog row.
		rows[targets.IndexOf(state)].GetComponent<TitleAndValueRow>().isDone = true;

		UpdateUI();
	}

	private bool allIsDone()
	{
		// True when content has no children; a single unfinished row keeps Done disabled.
		bool result = true;
		foreach (Transform child in content.transform) {
			if (!child.gameObject.GetComponent<TitleAndValueRow>().isDone)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	public void Hint()
	{
        // Finishes without requiring any row to be booked.
        Done();
	}

	public void Done()
	{
        // The card is added back before Hide, because Hide clears action and card reads through
        // it.
        if (!finnalyRemoving)
        {
            Player.currentPlayer.decks[(int)card.category].Add(card);
        }

		Hide();
		// After the view hides, the state and balance are refreshed and the queue is flagged for
		// its next check.
		UIManager.instance.UpdateState ();
		Player.currentPlayer.UpdateBalance ();
		GameManager.instance.checkQueue = true;
	}
}
