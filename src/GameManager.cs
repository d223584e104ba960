using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the party: whose turn it is, the dice, the walk of the token, the cell's event and the
/// queue of actions (notifications, bookkeeping, loans to close, players to kick) between them.
/// Sits on the board object beside CameraMovement, which moves the board under the camera.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager instance;

	// Set by the scene: the cells in board order, and the token every player is made from.
	public GameObject[] boardCells;
	public GameObject playerPrefab;

	public List<GameObject> players = new List<GameObject>();
	// Runtime state, no scene binding.
	[NonSerialized]
	public GameObject currentPlayer;
	public Player currentPlayerScript;
	public Player firstPlayer;
	public GameState state = GameState.NoGame;

	// Items are inserted at the front, so the newest one is handled first.
	public List<QueueItem> actionsQueue = new List<QueueItem>();
	// Set whenever something may be waiting: a closed window, a finished step of the walk.
	public bool checkQueue = false;
	public bool needForAutosave = false;
	public string gameId;

	// The walk of this turn: it ends when cellsPassed reaches walkEnd, then the cell's event fires.
	int walkEnd;
	bool cellEventFired;
	// The walk is over and the fail view waits for the player to get out of debt.
	bool turnEnding;

	public int cellsInMonth {
		get { return SettingsManager.cellsCountInMonth; }
	}

	/// <summary>
	/// The next human after the current player, going round the table; null when there is none.
	/// </summary>
	public Player nextRealPlayer {
		get {
			int index = players.IndexOf(currentPlayer);
			for (int i = 1; i < players.Count; i++) {
				Player player = players[(index + i) % players.Count].GetComponent<Player>();
				if (!player.isBot) {
					return player;
				}
			}
			return null;
		}
	}

	void Awake() {
		instance = this;
	}

	void Start() {
		SaveLoad.InitFromBinary();
	}

	public GameObject GetInstantiatedPlayer() {
		GameObject token = Instantiate(playerPrefab);
		token.transform.SetParent(boardCells[0].transform.parent, false);
		return token;
	}

	/// <summary>
	/// Starts a party with these tokens: a new one when savedGame is null, else the saved one
	/// from its market and current player, whose turn had begun when it was saved. Any party
	/// still on the board is cleared first, with its windows.
	/// </summary>
	public void SetupParty(List<GameObject> newPlayers, SavedGame savedGame) {
		ResetParty();
		UIManager.instance.HideDialogs();
		UIManager.instance.HideServices();
		// The log starts over with each party.
		LogManager.instance.Clear();
		players = new List<GameObject>(newPlayers);

		int current = 0;
		if (savedGame == null) {
			gameId = Guid.NewGuid().ToString();
			StockManager.instance.NewMarket();
		} else {
			gameId = savedGame.gameId;
			StockManager.instance.LoadMarket(savedGame.stocks);
			current = savedGame.currentPlayerIndex;
		}

		foreach (GameObject playerObj in players) {
			Player player = playerObj.GetComponent<Player>();
			playerObj.SetActive(true);
			playerObj.transform.localPosition = boardCells[player.cellIndex].transform.localPosition;
			while (player.dicesCache.Count < SettingsManager.dicesCacheSize) {
				player.dicesCache.Add(UnityEngine.Random.Range(1, SettingsManager.dicesSides + 1));
			}
			player.UpdateBalance();
			// The history's first point, so even a party over in its first month has a graph.
			if (savedGame == null) {
				player.MakeSnapForHistory();
			}
		}

		firstPlayer = players[0].GetComponent<Player>();
		SetCurrentPlayer(players[current]);
		// A bot opens the party: the sheet shows the first human meanwhile.
		UIManager.instance.balanceView.player = nextRealPlayer;
		UIManager.instance.ShowHUD();
		UIManager.instance.HideMenu();
		BeginTurn(savedGame == null);
	}

	void SetCurrentPlayer(GameObject playerObj) {
		currentPlayer = playerObj;
		currentPlayerScript = playerObj.GetComponent<Player>();
	}

	/// <summary>
	/// The player's turn starts; update is false only for a loaded game, whose turn start (stocks,
	/// lots) ran before it was saved.
	/// </summary>
	void BeginTurn(bool update = true) {
		Player player = currentPlayerScript;
		state = GameState.Waiting;
		turnEnding = false;
		if (!player.isBot) {
			UIManager.instance.balanceView.player = player;
		}
		if (update) {
			player.TurnBeginUpdate();
		}
		UIManager.instance.balanceView.UpdateUI(BalanceState.Undefined);
		boardCells[player.cellIndex].GetComponent<BoardCell>().TurnLight(true);
		UIManager.instance.ShowTurnMessage(player.title);
		CameraMovement.updateStateOnArrival = true;
		GetComponent<CameraMovement>().MoveTo(currentPlayer.transform.localPosition);
		UIManager.instance.UpdateState();
		checkQueue = true;
	}

	/// <summary>
	/// Throws the dice from the player's cache and starts the walk; the landing cell prepares its
	/// cards at once, so they are ready on arrival.
	/// </summary>
	public void MakeTurn() {
		// No roll while the fail view holds the end of this turn.
		if (turnEnding) {
			return;
		}
		Player player = currentPlayerScript;
		int dices = player.dicesCache[0];
		player.dicesCache.RemoveAt(0);
		player.dicesCache.Add(UnityEngine.Random.Range(1, SettingsManager.dicesSides + 1));

		walkEnd = player.cellsPassed + dices;
		cellEventFired = false;
		BoardCell landing = boardCells[(player.cellIndex + dices) % boardCells.Length].GetComponent<BoardCell>();
		player.prepareCard = landing.eventScript.PrepareCards;
		player.prepareCard();

		state = GameState.Moving;
		UIManager.instance.UpdateState();
		checkQueue = true;
	}

	/// <summary>
	/// One step at a time, while no window or menu is in the way: a queued item first, else the
	/// bot's roll, the next cell of the walk, the landing cell's event, and at last the turn's end.
	/// </summary>
	void Update() {
		UIManager ui = UIManager.instance;
		if (!checkQueue || ui.state == UIState.Menu) {
			return;
		}
		// The fail view holds the turn, but not the booking of what is sold to cover the debt:
		// with no other window open the queue goes on.
		bool failViewAlone = ui.failView.isOn && !ui.OpenWindow(false);
		if (ui.OpenWindow() && !(actionsQueue.Count > 0 && failViewAlone)) {
			return;
		}
		checkQueue = false;

		if (actionsQueue.Count > 0) {
			QueueItem item = actionsQueue[0];
			actionsQueue.RemoveAt(0);
			// Items that open no window let the queue go on by itself.
			checkQueue = true;
			if (item != null) {
				DoAction(item);
			}
			return;
		}

		Player player = currentPlayerScript;
		if (state == GameState.Waiting) {
			if (turnEnding) {
				EndTurn();
			} else if (player.isBot) {
				MakeTurn();
			}
		} else if (state == GameState.Moving) {
			if (player.cellsPassed < walkEnd) {
				// MoveEnd sets checkQueue again once the token has arrived.
				player.Move();
			} else if (!cellEventFired) {
				cellEventFired = true;
				BoardCell cell = boardCells[player.cellIndex].GetComponent<BoardCell>();
				cell.TurnLight(true);
				cell.ActivateCellEvent();
				// A window opened by the event holds the queue until it closes.
				checkQueue = true;
			} else {
				EndTurn();
			}
		}
	}

	void DoAction(QueueItem item) {
		switch (item.type) {
			case QueueItemType.Notification:
				UIManager.instance.ShowNotification(item.notificationTitle, item.notificationText);
				// The window blocks the HUD and the roll until it closes.
				UIManager.instance.UpdateState();
				break;
			case QueueItemType.BookkeeperTaking:
			case QueueItemType.BookkeeperRemoving:
				UIManager.instance.ShowBookkeeper(item);
				UIManager.instance.UpdateState();
				break;
			case QueueItemType.CloseLoan:
				item.player.CloseLoan(item.card, item.card.duration);
				break;
			case QueueItemType.Kick:
				KickPlayer(item.player);
				break;
			case QueueItemType.Event:
				UIManager.instance.ShowEvent(item.card);
				break;
		}
	}

	/// <summary>
	/// A human in debt stays on the fail view until the money is back to zero or more; a bot in
	/// debt leaves the party.
	/// </summary>
	void EndTurn() {
		Player player = currentPlayerScript;
		boardCells[player.cellIndex].GetComponent<BoardCell>().TurnLight(false);
		if (player.isBankrupt && !player.isBot) {
			// Out of the move, so the sheet's rows and the services answer while the player sells.
			state = GameState.Waiting;
			turnEnding = true;
			UIManager.instance.failView.Setup();
			UIManager.instance.failView.Show();
			UIManager.instance.UpdateState();
			return;
		}
		player.turnsPassed++;
		if (player.isBankrupt) {
			KickPlayer(player);
			return;
		}
		SetCurrentPlayer(players[(players.IndexOf(currentPlayer) + 1) % players.Count]);
		BeginTurn();
		// Saved once the next player's turn has begun, as a save from the menu is, so the save
		// goes on with that player and a load does not begin the turn again.
		if (needForAutosave) {
			SaveLoad.Autosave();
		}
	}

	public void NotificateGlobal(string title, string text) {
		foreach (GameObject player in players) {
			player.GetComponent<Player>().Notificate(title, text);
		}
	}

	/// <summary>
	/// The player leaves the party; when it was their turn, the next one plays.
	/// </summary>
	public void KickPlayer(Player player) {
		int index = players.IndexOf(player.gameObject);
		players.RemoveAt(index);
		Destroy(player.gameObject);
		if (players.Count == 0) {
			ResetParty();
			return;
		}
		GameObject next = players[index % players.Count];
		if (player == firstPlayer) {
			firstPlayer = next.GetComponent<Player>();
		}
		if (player == currentPlayerScript) {
			SetCurrentPlayer(next);
			BeginTurn();
		}
	}

	public void ResetParty() {
		foreach (GameObject player in players) {
			Destroy(player);
		}
		players.Clear();
		actionsQueue.Clear();
		currentPlayer = null;
		currentPlayerScript = null;
		firstPlayer = null;
		checkQueue = false;
		state = GameState.NoGame;
	}

	public int MonthForCellIndex(int cellIndex) {
		return cellIndex / cellsInMonth;
	}

	public int NextCellIndex(int cellIndex) {
		return (cellIndex + 1) % boardCells.Length;
	}

	public GameObject NextCell(GameObject cell) {
		return boardCells[NextCellIndex(Array.IndexOf(boardCells, cell))];
	}
}
