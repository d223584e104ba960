using System;
using System.Collections.Generic;

// One value per Player deck: decks[(int)category]. Work, the education decks and Black sit at the
// indexes that EventMonth, ChoiceView and SaveLoad use.
public enum CardCategory {
	People, Dream, Work,
	BusinessSmall, BusinessMedium, BusinessBig,
	RealtySmall, RealtyMedium, RealtyBig,
	Stock, Loan, Deposit, Weekend, Routine, News,
	HighEducation, Workshop, TimeManagement,
	Happening, MonthAction, Other, Black
}

// The order follows BalanceView's tab titles.
public enum BalanceState { Undefined, Common, Income, Expense, Active, Passive, Time, Character }

public enum QueueItemType { BookkeeperTaking, BookkeeperRemoving, CloseLoan, Kick, Notification, Event }

// Menu is the no-game state under another name: LoadGameView loads from the start menu without asking.
public enum GameState { NoGame, Menu = NoGame, Waiting, Moving }

// Board is the free state under another name: DebugView's forced dice wait for it.
public enum UIState { Free, Board = Free, Menu, Blocked }

public enum ChoiceType { Income, Business, Realty, Education }

// The order of UIManager.cursors.
public enum CursorState { Default, Click }

public enum StockTrend { None, Up, Down }

// The order of ChoiceView's buttons.
public enum IncomeType { Business, Realty, Stock }

public enum IncomeScale { Small, Medium, Big }

public interface ITEST { }

[Serializable]
public delegate void ActionCard();

[Serializable]
public class AchievementID {
	public string internalId;
}

// A step of the action queue that GameManager works through.
public class QueueItem {
	public QueueItemType type;
	public Player player;
	public Card card;
	public Dictionary<BalanceState, int> bookItems = new Dictionary<BalanceState, int>();
	public Dictionary<BalanceState, int> balanceItems = new Dictionary<BalanceState, int>();
	public string notificationTitle;
	public string notificationText;

	public QueueItem(QueueItemType _type, Player _player, Card _card) {
		type = _type;
		player = _player;
		card = _card;
	}
}

// A player's balance month by month, for the game over graphs.
[Serializable]
public class BalanceHistory {
	public List<long> money = new List<long>();
	public List<int> income = new List<int>();
	public List<int> expense = new List<int>();
	public List<int> active = new List<int>();
	public List<int> passive = new List<int>();
	public List<int> time = new List<int>();

	public BalanceHistory DeepCopy() {
		BalanceHistory copy = new BalanceHistory();
		copy.money.AddRange(money);
		copy.income.AddRange(income);
		copy.expense.AddRange(expense);
		copy.active.AddRange(active);
		copy.passive.AddRange(passive);
		copy.time.AddRange(time);
		return copy;
	}
}

public static class CollectionExtensions {
	// A new dictionary: the left one's entries, then the right one's, which overwrite.
	public static Dictionary<string, string> MergeLeft(this Dictionary<string, string> left, Dictionary<string, string> right) {
		Dictionary<string, string> result = new Dictionary<string, string>(left);
		foreach (KeyValuePair<string, string> pair in right) {
			result[pair.Key] = pair.Value;
		}
		return result;
	}

	public static void Shuffle<T>(this List<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
