using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Проверка и изменение баланса для карточки
/// </summary>
public class Bookkeeper
{
	/// <summary>
	/// Each call adds at most one of Income/Expense and one of Active/Passive, plus Time;
	/// Dictionary.Add throws if the dict already holds a key.
	/// </summary>
	private static void AddFullCardToDict(Card card, Dictionary<BalanceState, int> dict)
	{
		// доход
		if (BalanceView.IsCardForBalanceList(card, BalanceState.Income) && !card.isBusinessInProcess)
		{
			// Income uses the bonus-adjusted value but a business still in process shows no income
			// row; expense uses the plain income.
			dict.Add(BalanceState.Income, card.incomeWithBonus);
		}
		// расход
		else if (BalanceView.IsCardForBalanceList(card, BalanceState.Expense))
		{
			dict.Add(BalanceState.Expense, card.income);
		}

		// Актив
		if (BalanceView.IsCardForBalanceList(card, BalanceState.Active)) {
			// Stocks are valued by stock sum rather than price; the sign flip turns a cost into a
			// positive asset.
			dict.Add(BalanceState.Active, !card.isStock ? -card.price : -card.stockSum);
		}
		// Пассив
		else if (BalanceView.IsCardForBalanceList(card, BalanceState.Passive))
        {
			dict.Add(BalanceState.Passive, -card.price);
		}

		// Время
		if (BalanceView.IsCardForBalanceList(card, BalanceState.Time))
		{
			dict.Add (BalanceState.Time, card.time);
		}
	}

	public static  QueueItem BookTaking (Card card)
	{
		QueueItem books = new QueueItem(QueueItemType.BookkeeperTaking, Player.currentPlayer, null);
		books.card = card;
		AddFullCardToDict(card, books.bookItems);
		// Null means nothing to book, so no bookkeeping step is queued.
		return books.bookItems.Count > 0 ? books : null;
	}

	public static  QueueItem BookRemoving (Card card)
	{
		QueueItem books = new QueueItem(QueueItemType.BookkeeperRemoving, Player.currentPlayer, null);
		books.card = card;
		// Removing fills both dicts: balanceItems drive the temporary balance display, bookItems
		// become the rows the player must clear.
		AddFullCardToDict(card, books.balanceItems);
		AddFullCardToDict(card, books.bookItems);
		return books.bookItems.Count > 0 ? books : null;
	}

	public static List<QueueItem> BookDelayed (Card card, DelayedEvent delayedEvent)
	{
		// Decrease incomes
		QueueItem booksRemove = new QueueItem(QueueItemType.BookkeeperRemoving, Player.currentPlayer, null);
		QueueItem booksTake = new QueueItem(QueueItemType.BookkeeperTaking, Player.currentPlayer, null);

		// Если карточка не показывает доход, а событие его добавляет
		if (card.income == 0 && delayedEvent.income != 0)
		{
			// Bonus is applied as a multiplier and rounded up: income 100 with bonus 0.1 books
			// MoneyCeil(110); the sign picks Income or Expense.
			booksTake.bookItems.Add(delayedEvent.income > 0 ? BalanceState.Income : BalanceState.Expense, Helpers.MoneyCeil(delayedEvent.income * (1 + Player.currentPlayer.BonusForCard(card))));
		}
		// Если карточка показывает доход, а событие его отменяет
		//
		// !!! Если карточка показывает доход, а событие меняет её доход на другое значение, то баланс уже изменен
		else if (card.income != 0 && delayedEvent.income == 0)
		{
			booksRemove.balanceItems.Add(card.income > 0 ? BalanceState.Income : BalanceState.Expense, card.incomeWithBonus);
			booksRemove.bookItems.Add(card.income > 0 ? BalanceState.Income : BalanceState.Expense, card.incomeWithBonus);
		}

		// Если карточка не показывает время, а событие его добавляет
		if (card.time == 0  && delayedEvent.time != 0)
		{
			booksTake.bookItems.Add(BalanceState.Time, delayedEvent.time);
		}
		// Если карточка показывает время, а событие его отменяет
		// !!! Если карточка показывает время, а событие меняет его на другое значение, то баланс уже изменен
		else if (card.time != 0 && delayedEvent.time == 0)
		{
			booksRemove.balanceItems.Add(BalanceState.Time, card.time);
			booksRemove.bookItems.Add(BalanceState.Time, card.time);
		}

		// Если отложенная карта меняет сбережения на новое значение, то очищаем сбережения от предвидимого значения
		// !!! Если карточка меняет сбережения на другое значение, то баланс уже изменен
		if (card.isActive) {
			// The same Active entry goes into both items, so the old value is cleared and shown
			// again around the change without a row to drag.
			booksTake.balanceItems.Add(BalanceState.Active, -card.price);
			booksRemove.balanceItems.Add(BalanceState.Active, -card.price);
		}

        // Если отложенная карта меняет задолженность на новое значение, то очищаем задолженность от предвидимого значения
        // !!! Если карточка меняет задолженность на другое значение, то баланс уже изменен
        else if (card.isPassive)
        {
			booksTake.balanceItems.Add(BalanceState.Passive, -card.price);
			booksRemove.balanceItems.Add(BalanceState.Passive, -card.price);
		}

		List<QueueItem> result = new List<QueueItem>();

		// Only items with rows are queued; removal comes first so the old values leave the balance
		// before new ones are added.
		if (booksRemove.bookItems.Count > 0) {
			booksRemove.card = card;
			result.Add(booksRemove);
		}

		if (booksTake.bookItems.Count > 0) {
			booksTake.card = card;
			result.Add (booksTake);
		}

		return result;
	}

}
