using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game scene written as code: the objects the scene file held, bound as it bound them. A
/// serialized reference left unset here gets a blank object of its own from the scene loading.
/// </summary>
public static class GameScene
{
	const string SiteUrl = "https://example.org/";

	static Transform canvas;

	public static void Register()
	{
		SceneManager.Register("GameScene", Build);
	}

	static void Build()
	{
		// Managers first, so settings and cards are loaded before the views wake.
		new GameObject("SettingsManager").AddComponent<SettingsManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("CardsDeck").AddComponent<CardsDeck>();
		new GameObject("StockManager").AddComponent<StockManager>();
		new GameObject("Marketplace").AddComponent<Marketplace>();
		new GameObject("AIManager").AddComponent<AIManager>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("Analytics").AddComponent<UnityAnalytics>();

		var element = Rows();
		var camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>().orthographicSize = 5;
		camera.AddComponent<CustomCursor>().pressedState = CursorState.Click;
		// The board moves under the still camera (CameraMovement takes it to the negated token
		// position), so it carries CameraMovement, its collider and the game manager beside it.
		var cells = Board();
		var board = cells[0].transform.parent.gameObject;
		var game = board.AddComponent<GameManager>();
		game.boardCells = cells;
		game.playerPrefab = Token();
		var collider = board.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(32, 22);
		// Speeds in cells a second, so a glide of some nine cells and an edge scroll across the board
		// take about a second; "arrived" comes within half a cell.
		Bind(board.AddComponent<CameraMovement>(), "boardCollider", collider, "minScrollSpeed", 3f, "maxScrollSpeed", 15f,
			"autoMoveSpeed", 10f, "endPointShift", 0.5f);

		Canvas(element, game);
	}

	/// <summary>
	/// 96 cells round a 30 x 20 rectangle, 8 a month: the month card first, then a fixed pattern
	/// that brings every other event kind each month.
	/// </summary>
	static GameObject[] Board()
	{
		var board = new GameObject("Board");
		var cells = new GameObject[SettingsManager.cellsCountInMonth * 12];
		var kinds = new[] { typeof(EventMonth), typeof(EventIncome), typeof(EventRoutine), typeof(EventEducation),
			typeof(EventHappening), typeof(EventIncome), typeof(EventNews), typeof(EventWeekend) };
		for (int i = 0; i < cells.Length; i++)
		{
			int x = i < 30 ? i : i < 49 ? 29 : i < 78 ? 77 - i : 0;
			int y = i < 30 ? 0 : i < 49 ? i - 29 : i < 78 ? 19 : 95 - i;
			var cell = new GameObject("Cell" + i);
			cell.transform.SetParent(board.transform, false);
			cell.transform.localPosition = new Vector3(x - 14.5f, y - 9.5f, 0);
			cell.AddComponent<SpriteRenderer>();
			cell.AddComponent<BoardCell>();
			var kind = cell.AddComponent(kinds[i % SettingsManager.cellsCountInMonth]);
			if (kind is EventMonth)
				((EventMonth)kind).month = i / SettingsManager.cellsCountInMonth;
			cells[i] = cell;
		}
		return cells;
	}

	static GameObject Token()
	{
		var token = new GameObject("Player");
		token.AddComponent<SpriteRenderer>();
		var player = token.AddComponent<Player>();
		Bind(player, "greenSumColor", new Color(0.2f, 0.7f, 0.2f, 1), "redSumColor", new Color(0.8f, 0.2f, 0.2f, 1));
		var info = Node("Info", token.transform).AddComponent<PlayerInfoView>();
		var title = Panel(info.transform, "playerTitle");
		player.titleLabel = Label(title.transform, "Title").gameObject;
		var panel = Panel(info.transform, "infoPanel");
		Texts(info, panel.transform, "title", "money", "cashflow", "income", "expense", "active", "passive", "time");
		Bind(info, "playerTitle", title, "infoPanel", panel, "faderTitle", title, "faderInfo", panel, "player", player);
		player.animatedStringsPool = new List<GameObject>();
		// The money string's animation: it lets the next string start, then goes back to the pool.
		var moneyAnimation = new AnimationClip { name = "MoneyAnimation" };
		moneyAnimation.events.Add(new AnimationEvent { time = 0.3f, functionName = "FirstStep" });
		moneyAnimation.events.Add(new AnimationEvent { time = 1f, functionName = "EndStep" });
		for (int i = 0; i < 5; i++)
		{
			var money = Label(token.transform, "MoneyString").gameObject;
			money.AddComponent<Animator>().clips.Add(moneyAnimation);
			Bind(money.AddComponent<AnimatedSum>(), "player", player);
			money.SetActive(false);
			player.animatedStringsPool.Add(money);
		}
		return Asset(token);
	}

	static void Canvas(GameObject element, GameManager game)
	{
		var root = Node("Canvas", null);
		root.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		canvas = root.transform;
		var ui = root.AddComponent<UIManager>();
		ui.canvas = root.AddComponent<Canvas>();
		ui.cursors = new[] { Resources.Load("Sprites/UI/cursorDefault") as Texture2D, Resources.Load("Sprites/UI/cursorClick") as Texture2D };
		var block = Panel(canvas, "BlockLayer");
		Bind(ui, "scalers", new List<CanvasScaler> { root.AddComponent<CanvasScaler>() }, "blockLayerFader", block);

		// The HUD: the balance sheet with the turn and service buttons.
		var balance = View<BalanceView>(ui);
		// UIManager puts the views in the middle of the screen; places inside count from there, in pixels.
		Place(balance, 0, 0, 800, 1000);
		var hud = Node("HUD", balance.transform).transform;
		Hint(Btn(ui, "turnButton", game.MakeTurn, "#ui_turn", hud), "#hint_turn");
		Btn(ui, "unlockStateButton", ui.UpdateState, null, hud);
		// UIManager binds these four itself.
		Hint(Btn(ui, "bankButton", null, "#ui_bank", hud), "#hint_bank");
		Hint(Btn(ui, "stockButton", null, "#ui_stock", hud), "#hint_stock");
		Hint(Btn(ui, "marketButton", null, "#ui_market", hud), "#hint_market");
		Hint(Btn(ui, "menuButton", null, "#ui_menu", hud), "#hint_menu");
		var tabs = new List<Image>();
		for (int i = (int)BalanceState.Common; i <= (int)BalanceState.Character; i++)
		{
			int tab = i;
			var name = ((BalanceState)i).ToString();
			var button = Btn(balance, "Tab" + name, () => balance.UpdateUIFromButton(tab), "#balance_" + name.ToLower());
			// The tabs side by side along the sheet's top edge.
			Place(button, -300 + 100 * tabs.Count, 460, 96, 60);
			tabs.Add(button.GetComponent<Image>());
		}
		var scroll = Node("scrollRect", balance.transform);
		scroll.AddComponent<ScrollRect>();
		scroll.AddComponent<ScrollSensitivity>();
		// The sheet's rows one under another, to be dragged into the bookkeeper when a card leaves.
		var sheetRows = Node("content", scroll.transform);
		Place(sheetRows.transform, 0, 0, 700, 0);
		sheetRows.AddComponent<VerticalLayoutGroup>().spacing = 5;
		Bind(balance, "tabImages", tabs, "scrollRect", scroll.GetComponent<RectTransform>(), "content", Rect(sheetRows),
			"incomeRect", Rect(tabs[1]), "expenseRect", Rect(tabs[2]), "activeRect", Rect(tabs[3]), "passiveRect", Rect(tabs[4]), "timeRect", Rect(tabs[5]));
		View<LogManager>(ui, "logView");

		Menus(ui, element);
		Dialogs(ui);
		Services(ui);

		var fail = View<FailView>(ui);
		Bind(fail, "headerLabel", Label(fail.transform, "headerLabel", "#ui_failTitle"));
		var step1 = Node("step1Object", fail.transform).transform;
		Label(step1, "Text", "#ui_failText");
		Btn(fail, "SellToCover", fail.LetsDoIt, "#ui_sell", step1);
		Btn(fail, "GiveUp", fail.GameOver, "#ui_giveUp");
		var step2 = Node("step2Object", fail.transform).transform;
		Texts(fail, step2, "totalSumLabel", "closedSumLabel", "remainSumLabel");
		Btn(fail, "continueButton", fail.ContinueGame, "#ui_continue", step2);
		Bind(fail, "step1Object", step1.gameObject, "step2Object", step2.gameObject);

		var over = View<GameOverView>(ui);
		Bind(over, "rowPrefab", Asset(ListRow()), "graph", Graph(over.transform));
		Btn(over, "ToMenu", over.GoToMenu, "#ui_toMenu");
		View<TurnMessageView>(ui);

		var debug = Node("DebugView", canvas).AddComponent<DebugView>();
		Btn(debug, "MoreGold", debug.MakeMoreGold, "+");
		Btn(debug, "LessGold", debug.MakeLessGold, "-");
		Btn(debug, "ResetSaves", debug.ResetSaves, "reset saves");
		Btn(debug, "PokeStock", debug.PokeStock, "move stocks");

		// The hint bubble: a title and a description, shown over everything.
		var bubble = Panel(canvas, "Bubble");
		Label(bubble.transform, "Title");
		Label(bubble.transform, "Description");
		Bind(ui, "bubbleObject", bubble.gameObject);
	}

	static void Menus(UIManager ui, GameObject element)
	{
		var menu = View<MenuView>(ui);
		Btn(menu, "continueButton", menu.ContinueGame, "#ui_continue");
		Btn(menu, "NewGame", menu.NewGame, "#ui_newGame");
		Btn(menu, "saveButton", menu.SaveGame, "#ui_save");
		Btn(menu, "LoadGame", menu.LoadGame, "#ui_load");
		Btn(menu, "Settings", menu.Settings, "#ui_settings");
		Btn(menu, "_sendReportButton", menu.SendReport, "#ui_report");
		Btn(menu, "Site", () => menu.Wikipedia(SiteUrl), "#ui_site");
		Btn(menu, "Quit", menu.QuitGame, "#ui_quit");

		var settings = View<SettingsView>(ui);
		Slide(settings, "soundSlider", settings.SoundVolumeChanged, 0, 1);
		Slide(settings, "envSlider", settings.EnvironmentVolumeChanged, 0, 1);
		Slide(settings, "musicSlider", settings.MusicVolumeChanged, 0, 1);
		Control<Toggle>(settings, "autoBalanceToggle", null);
		Control<Toggle>(settings, "fullscreenToggle", settings.FullscreenChanged);
		Control<Dropdown>(settings, "resolutionDropdown", settings.ResolutionChanged);
		Control<Dropdown>(settings, "languageDropdown", settings.LanguageChanged);
		Btn(settings, "Done", settings.SaveAndClose, "#ui_done");

		var load = View<LoadGameView>(ui);
		var save = ListRow("SaveItem");
		Btn(null, "DeleteBtn", null, null, save.transform);
		Bind(load, "saveItemPrefab", Asset(save));
		Btn(load, "Back", load.Cancel, "#ui_back");

		// Slot one is always a human; the copies the view makes bind their own clicks.
		var count = View<PlayersCountView>(ui);
		Label(count.transform, "Title", "#ui_players");
		Bind(count, "playerButtonOne", Btn(count, "Slot", null, "", Node("Slots", count.transform).transform).gameObject);
		Btn(count, "Back", count.Back, "#ui_back");
		Btn(count, "Next", count.ClickOnNextButton, "#ui_next");

		var character = View<CharacterView>(ui, "characterView", "faderMain");
		Label(character.transform, "Title", "#ui_character");
		Field(character, "nameField", character.UpdatePlayerName, 24);
		Bind(character, "elementView", element, "categoryView", Asset(Label(null, "CategoryRow").gameObject));
		Btn(character, "PrevAvatar", () => character.ChangeAvatar(true), "<");
		Btn(character, "NextAvatar", () => character.ChangeAvatar(false), ">");
		Btn(character, "PrevCharacter", () => character.ChangeCharacter(true), "<");
		Btn(character, "NextCharacter", () => character.ChangeCharacter(false), ">");
		Btn(character, "Random", character.RandomizeCharacter, "#ui_random");
		Btn(character, "Back", character.PrevCharacter, "#ui_back");
		Btn(character, "Next", character.ShowDream, "#ui_next");
		var black = Panel(character.transform, "blockLayer");
		var dream = Panel(character.transform, "dreamSelection");
		Texts(character, dream.transform, "dreamHeader", "dreamTitle", "dreamPrice", "dreamDescription");
		Btn(character, "PrevDream", () => character.ChangeDream(true), "<", dream.transform);
		Btn(character, "NextDream", () => character.ChangeDream(false), ">", dream.transform);
		Btn(character, "Confirm", () => character.DreamSelected(true), "#ui_start", dream.transform);
		Btn(character, "Cancel", () => character.DreamSelected(false), "#ui_back", dream.transform);
		Bind(character, "blockLayer", black.gameObject, "faderBlack", black, "dreamSelection", dream.gameObject, "faderDream", dream);
	}

	static void Dialogs(UIManager ui)
	{
		var property = Asset(TitleValueRow("PropertyRow"));

		var card = View<CardView>(ui);
		Bind(card, "rowPrefab", property);
		var drop = Btn(card, "dropButton", card.Drop, "");
		Bind(card, "dropButtonTitle", drop.GetComponentInChildren<Text>(), "dropButtonImage", drop.GetComponent<Image>());
		Btn(card, "buyButton", card.Buy, "#ui_buy");
		Btn(card, "stopButton", card.StopSell, "#ui_stopSelling");
		Btn(card, "bankButton", null, "#ui_bank");
		var sellGroup = Node("sellGroup", card.transform);
		var sellPanel = Node("sellPanel", sellGroup.transform);
		Btn(card, "Sell", () => sellPanel.SetActive(!sellPanel.activeSelf), "#ui_sell", sellGroup.transform);
		var sellSum = Field(card, "sellSum", card.PriceFieldValueChanged, 9, sellPanel.transform);
		Numbers(card, sellSum, "sellMinus", "sellPlus", 1000);
		Slide(card, "chanceSlider", card.PriceSliderValueChanged, 0, 1, false, sellPanel.transform);
		Texts(card, sellPanel.transform, "chanceLabel");
		Btn(card, "confirmButton", card.ConfirmSell, "#ui_sell", sellPanel.transform);
		Bind(card, "sellGroup", sellGroup, "sellPanel", sellPanel);
		Notice(card);
		Btn(card, "Close", card.Hide, "#ui_close");

		var ev = View<EventView>(ui);
		var option = ListRow("OptionButton");
		Node("Marker", option.transform).AddComponent<Image>();
		Bind(ev, "rowPrefab", property, "optionButtonPrefab", Asset(option), "backgroundSprites", new List<Sprite>(), "backgroundColors", new List<Color>());
		// One background and one border colour for each card category, in enum order.
		var background = Array.Find(Resources.LoadAll("Sprites/UIKit"), asset => asset is Sprite && asset.name == "cardBackground") as Sprite;
		for (int i = 0; i < Enum.GetValues(typeof(CardCategory)).Length; i++)
		{
			ev.backgroundSprites.Add(background);
			ev.backgroundColors.Add(new Color(i % 3 / 2f, i % 5 / 4f, i % 7 / 6f, 1));
		}
		Btn(ev, "okButton", ev.Ok, "#ui_take");
		Btn(ev, "cancelButton", ev.Cancel, "#ui_reject");
		Btn(ev, "bankButton", null, "#ui_bank");
		var stockRow = Node("stockRow", ev.transform).transform;
		Texts(ev, stockRow, "stockPriceLabel", "stockSumLabel");
		Numbers(ev, Field(ev, "stockCountField", ev.StockCountChanged, 6, stockRow), "StockMinus", "StockPlus", 1);
		Btn(ev, "stockUpButton", () => ev.BuyStock(false), "#ui_buy");
		Btn(ev, "stockDownButton", () => ev.BuyStock(true), "#ui_sellShort");
		var evSell = Node("sellGroup", ev.transform);
		var market = Node("marketPanel", evSell.transform);
		Btn(ev, "marketButton", () => market.SetActive(!market.activeSelf), "#ui_market", evSell.transform);
		Field(ev, "marketPriceField", ev.SellSumChanged, 9, market.transform);
		Btn(ev, "confirmButton", ev.ConfirmSell, "#ui_sell", market.transform);
		Bind(ev, "stockRow", stockRow.gameObject, "sellGroup", evSell, "marketPanel", market);
		Notice(ev);

		var choice = View<ChoiceView>(ui);
		for (int i = 1; i <= 3; i++)
		{
			// ChoiceView binds its three buttons itself.
			var button = Btn(choice, "button" + i, null, "");
			Bind(choice, "title" + i, button.GetComponentInChildren<Text>(), "image" + i, button.GetComponent<Image>());
		}
		Btn(choice, "Cancel", choice.Cancel, "#ui_cancel");

		var education = View<EducationView>(ui);
		Bind(education, "previewMenu", choice, "categoryView", Asset(Label(null, "ListHeader").gameObject), "rowPrefab", Asset(ListRow()), "propertyView", property);
		Btn(education, "okButton", education.Ok, "#ui_take");
		Btn(education, "cancelButton", education.Cancel, "#ui_cancel");
		Btn(education, "bankButton", null, "#ui_bank");
		Btn(education, "previewButton", education.PreviewMenu, "#ui_back");
		Notice(education);

		var time = View<TimeView>(ui);
		// TimeView binds its own buttons.
		Btn(time, "okButton", null, "#ui_ok");
		Btn(time, "cancelButton", null, "#ui_cancel");
		// The chart of the three courses of the card database, each joined to the one it needs.
		time.buttons = new List<BtnTime>();
		for (int i = 1; i <= 3; i++)
		{
			var course = Btn(time, "tm" + i, null);
			Node("Icon", course.transform).AddComponent<Image>();
			var lines = new List<Line>();
			if (i > 1)
				lines.Add(new Line { connect = Node("Line", time.transform).AddComponent<UnityEngine.UI.Extensions.UILineRenderer>(), need = "tm" + (i - 1) });
			time.buttons.Add(new BtnTime { btn = course, nameBtn = "tm" + i, connects = lines });
		}

		var book = View<BookkeeperView>(ui, "bookKeeper");
		Place(book, 0, 0, 600, 800);
		// The rows one under another, to be dragged onto the sheet's tabs.
		var rows = Node("content", book.transform);
		Place(rows.transform, 0, 100, 500, 400);
		rows.AddComponent<VerticalLayoutGroup>().spacing = 10;
		Bind(book, "content", Rect(rows));
		var item = Node("BookItem", null);
		Place(item.transform, 0, 0, 500, 60);
		item.AddComponent<Image>();
		item.AddComponent<Draggable>();
		var row = item.AddComponent<TitleAndValueRow>();
		Texts(row, item.transform, "titleText", "valueText");
		Bind(row, "strikeLine", Node("strikeLine", item.transform));
		Bind(book, "itemPrefab", Asset(item));
		Btn(book, "wizardButton", book.Hint, "?");
		Btn(book, "doneButton", book.Done, "#ui_done");

		var note = View<NotificationView>(ui);
		Btn(note, "Ok", note.Done, "#ui_ok");
		var yesNo = View<DialogYesNo>(ui, "dialogYesNoView");
		Btn(yesNo, "Yes", yesNo.Yes, "#ui_yes");
		Btn(yesNo, "No", yesNo.No, "#ui_no");
	}

	static void Services(UIManager ui)
	{
		var bank = View<BankView>(ui);
		// BankView binds its tabs itself.
		Btn(bank, "creditTab", null, "#ui_loans");
		Btn(bank, "depositTab", null, "#ui_depositShort");
		var panelLoan = Node("panelLoan", bank.transform);
		var contentLoan = Node("contentLoan", panelLoan.transform);
		var loanNew = Node("loanNewView", contentLoan.transform).AddComponent<LoanNewView>();
		Slide(loanNew, "sumSlider", loanNew.SliderValueChanged, 0, 1, true);
		Slide(loanNew, "yearsSlider", loanNew.SliderValueChanged, 1, 1, true);
		var checkout = Btn(loanNew, "checkoutButton", loanNew.Checkout, "");
		// The bank is rebuilt after a loan, so its row shows and the limits follow the new cashflow.
		checkout.onClick.AddListener(bank.UpdateUI);
		Hint(checkout, "");
		Bind(loanNew, "checkoutTrue", "hint_loanOk", "checkoutFalse", "hint_loanRejected");
		var panelDeposit = Node("panelDeposit", bank.transform);
		var contentDeposit = Node("contentDeposit", panelDeposit.transform);
		var depositShort = Node("depositShortView", contentDeposit.transform).AddComponent<DepositShortView>();
		Field(depositShort, "sumField", depositShort.FieldValueChanged, 9);
		Btn(depositShort, "minusButton", depositShort.Minus, "#ui_takeOut");
		Btn(depositShort, "plusButton", depositShort.Plus, "#ui_putIn");

		var loan = Node("LoanItem", null).AddComponent<LoanItemView>();
		Persist(Slide(loan, "monthsSlider", null, 1, 1, true), loan, nameof(LoanItemView.SliderValueChanged));
		Persist(PrefabLabel.Add(Btn(loan, "payButton", null, string.Empty), "ui_pay"), loan, nameof(LoanItemView.Pay));
		var deposit = Node("DepositItem", null).AddComponent<DepositLongView>();
		Persist(Field(deposit, "sumField", null, 9), deposit, nameof(DepositLongView.FieldValueChanged));
		Persist(PrefabLabel.Add(Btn(deposit, "minusButton", null, string.Empty), "ui_takeOut"), deposit, nameof(DepositLongView.Minus));
		Persist(PrefabLabel.Add(Btn(deposit, "plusButton", null, string.Empty), "ui_open"), deposit, nameof(DepositLongView.Plus));
		Bind(bank, "panelLoan", Rect(panelLoan), "contentLoan", Rect(contentLoan), "loanNewView", loanNew,
			"panelDeposit", Rect(panelDeposit), "contentDeposit", Rect(contentDeposit), "depositShortView", depositShort,
			"loanItemViewPrefab", Asset(loan.gameObject), "depositLongViewPrefab", Asset(deposit.gameObject));
		Btn(bank, "Close", bank.Hide, "#ui_close");

		var stock = View<StockView>(ui);
		Bind(stock, "rowPrefab", Asset(ListRow()), "graphView", Graph(stock.transform));
		var sell = Node("sellPanel", stock.transform).transform;
		Control<Dropdown>(stock, "dropdown", stock.DropDownValueChanged, sell);
		Field(stock, "countField", stock.SellStockCountChanged, 6, sell);
		Texts(stock, sell, "sellSumLabel");
		Btn(stock, "sellButton", stock.SellStocks, "#ui_sell", sell);
		Bind(stock, "sellPanel", sell.gameObject);
		Btn(stock, "Close", stock.Hide, "#ui_close");

		var market = View<MarketView>(ui);
		var lot = ListRow("MarketItem");
		var marketRow = lot.AddComponent<MarketRow>();
		Texts(marketRow, lot.transform, "typeCell", "sellerCell", "priceCell");
		Bind(marketRow, "titleCell", lot.transform.GetChild(0).GetComponent<Text>());
		Persist(lot.GetComponent<Button>(), marketRow, nameof(MarketRow.OpenCard));
		Bind(market, "rowPrefab", Asset(lot));
		Btn(market, "Close", market.Hide, "#ui_close");
	}

	/// <summary>
	/// The pooled rows of the balance sheet; returns the element row, which the character screen
	/// shows too.
	/// </summary>
	static GameObject Rows()
	{
		var element = TitleValueRow("ElementRow");
		Place(element.transform, 0, 0, 700, 40);
		element.AddComponent<Image>();
		var button = element.AddComponent<Button>();
		element.AddComponent<Draggable>();
		Persist(button, element.AddComponent<BalanceRow>(), nameof(BalanceRow.OnClick));
		var settings = ScriptableObject.CreateInstance<PoolSettings>();
		settings.pools = new List<Pool> {
			new Pool { name = "headerView", prefab = Asset(Label(null, "HeaderRow").gameObject), size = 20 },
			new Pool { name = "categoryView", prefab = Asset(Label(null, "CategoryRow").gameObject), size = 20 },
			new Pool { name = "elementView", prefab = Asset(element), size = 20 },
		};
		new GameObject("PoolObjects").AddComponent<PoolObjects>().settings = settings;
		return element;
	}

	static GameObject TitleValueRow(string name)
	{
		var row = Node(name, null);
		Label(row.transform, "Title");
		Label(row.transform, "Value");
		return row;
	}

	/// <summary>
	/// A pressable row with its title; the views bind its click.
	/// </summary>
	static GameObject ListRow(string name = "ListRow")
	{
		var row = Node(name, null);
		row.AddComponent<Image>();
		row.AddComponent<Button>();
		Label(row.transform, "Title");
		return row;
	}

	static GraphView Graph(Transform parent)
	{
		var graph = Node("graph", parent).AddComponent<GraphView>();
		var content = Node("content", graph.transform);
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 300);
		Bind(graph, "content", Rect(content));
		graph.PointerXPrefab = Asset(Label(null, "PointerX").gameObject);
		graph.PointerYPrefab = Asset(Label(null, "PointerY").gameObject);
		var line = Node("Line", null);
		line.AddComponent<Image>();
		graph.linePrefab = Asset(line);
		return graph;
	}

	/// <summary>
	/// A window: its own object under the canvas with CanvasGroup, FadeInOut, Window and the view,
	/// bound to the view's fader and to UIManager's field.
	/// </summary>
	static T View<T>(UIManager ui, string uiField = null, string faderField = "fader") where T : MonoBehaviour
	{
		var go = Node(typeof(T).Name, canvas);
		go.AddComponent<CanvasGroup>();
		var fader = go.AddComponent<FadeInOut>();
		go.AddComponent<Window>();
		var view = go.AddComponent<T>();
		Bind(view, faderField, fader);
		Bind(ui, uiField ?? char.ToLower(typeof(T).Name[0]) + typeof(T).Name.Substring(1), view);
		return view;
	}

	/// <summary>
	/// A child that fades by itself (CanvasGroup and FadeInOut).
	/// </summary>
	static FadeInOut Panel(Transform parent, string name)
	{
		var go = Node(name, parent);
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<FadeInOut>();
	}

	static GameObject Node(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	static Text Label(Transform parent, string name, string text = "")
	{
		var label = Node(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// A button with its click handler and label ("#key" labels are localized), under the owner or
	/// the given parent; bound to the owner's field of that name when there is one.
	/// </summary>
	static Button Btn(Component owner, string name, UnityAction onClick, string label = null, Transform parent = null)
	{
		var go = Node(name, parent ?? owner.transform);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		go.AddComponent<ButtonPressing>();
		go.AddComponent<AutoRetina>();
		if (label != null)
			Label(go.transform, "Label", label);
		if (onClick != null)
			button.onClick.AddListener(onClick);
		BindIfField(owner, name, button);
		return button;
	}

	static void Hint(Button button, string title)
	{
		var hint = button.gameObject.AddComponent<HintBubble>();
		hint.title = title;
		hint.description = string.Empty;
	}

	/// <summary>
	/// A value control with its change bound to a handler.
	/// </summary>
	static T Control<T>(Component owner, string name, UnityAction changed, Transform parent = null) where T : Selectable
	{
		var control = Node(name, parent ?? owner.transform).AddComponent<T>();
		if (changed != null)
			PersistentCall.Hook(control, changed);
		BindIfField(owner, name, control);
		return control;
	}

	/// <summary>
	/// Binds a control inside a prefab to a handler of the prefab, so that each copy calls its own.
	/// </summary>
	static void Persist(Selectable control, UnityEngine.Object target, string method)
	{
		var call = control.gameObject.AddComponent<PersistentCall>();
		call.target = target;
		call.method = method;
	}

	static InputField Field(Component owner, string name, UnityAction changed, int limit, Transform parent = null)
	{
		var field = Control<InputField>(owner, name, changed, parent);
		field.characterLimit = limit;
		return field;
	}

	static Slider Slide(Component owner, string name, UnityAction changed, float min, float max, bool whole = false, Transform parent = null)
	{
		// The range is set before the handler is bound: a scene file's values fire no change.
		var slider = Control<Slider>(owner, name, null, parent);
		slider.wholeNumbers = whole;
		slider.minValue = min;
		slider.maxValue = max;
		if (changed != null)
			PersistentCall.Hook(slider, changed);
		return slider;
	}

	/// <summary>
	/// Minus and plus buttons beside a number field; NumberFieldButtons binds their clicks.
	/// </summary>
	static void Numbers(Component owner, InputField field, string minus, string plus, int step)
	{
		var numbers = field.gameObject.AddComponent<NumberFieldButtons>();
		Bind(numbers, "textField", field, "step", step, "minusButton", Btn(owner, minus, null, "-", field.transform.parent),
			"plusButton", Btn(owner, plus, null, "+", field.transform.parent));
	}

	/// <summary>
	/// The red notice of a window with its text.
	/// </summary>
	static void Notice(Component view)
	{
		var notice = Node("redNotifObject", view.transform);
		Texts(view, notice.transform, "redNotifText");
		Bind(view, "redNotifObject", notice);
	}

	static void Texts(Component owner, Transform parent, params string[] fields)
	{
		foreach (var field in fields)
			Bind(owner, field, Label(parent, field));
	}

	/// <summary>
	/// A plain rectangle: its centre from the parent's centre and its size, in pixels.
	/// </summary>
	static void Place(Component component, float x, float y, float width, float height)
	{
		Rect(component).anchoredPosition = new Vector2(x, y);
		Rect(component).sizeDelta = new Vector2(width, height);
	}

	static RectTransform Rect(Component component)
	{
		return component.GetComponent<RectTransform>();
	}

	static RectTransform Rect(GameObject go)
	{
		return go.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Marks a built tree as a prefab.
	/// </summary>
	static GameObject Asset(GameObject go)
	{
		Headless.Prefab(go);
		return go;
	}

	/// <summary>
	/// Sets serialized fields by name, as the scene file did; a component given for a GameObject
	/// field stands for its object.
	/// </summary>
	static void Bind(object target, params object[] namesAndValues)
	{
		for (int i = 0; i < namesAndValues.Length; i += 2)
		{
			var field = FieldOf(target.GetType(), (string)namesAndValues[i]);
			var value = namesAndValues[i + 1];
			if (field.FieldType == typeof(GameObject) && value is Component)
				value = ((Component)value).gameObject;
			field.SetValue(target, value);
		}
	}

	static void BindIfField(Component owner, string name, Component value)
	{
		if (owner != null && FieldOf(owner.GetType(), name) != null)
			Bind(owner, name, value);
	}

	static FieldInfo FieldOf(Type type, string name)
	{
		FieldInfo field = null;
		for (var t = type; field == null && t != null; t = t.BaseType)
			field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		return field;
	}
}

/// <summary>
/// A handler bound as a scene file binds it, by its target and method name: a copy of a prefab
/// calls the copy of the target. It hooks the control on its object when it wakes.
/// </summary>
public class PersistentCall : MonoBehaviour
{
	public UnityEngine.Object target;
	public string method;

	void Awake()
	{
		Hook(GetComponent<Selectable>(), (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
	}

	/// <summary>
	/// Calls the handler on a button's click or on a change of a value control.
	/// </summary>
	public static void Hook(Selectable control, UnityAction call)
	{
		if (control is Button) ((Button)control).onClick.AddListener(call);
		if (control is Slider) ((Slider)control).onValueChanged.AddListener(value => call());
		if (control is InputField) ((InputField)control).onValueChanged.AddListener(value => call());
		if (control is Toggle) ((Toggle)control).onValueChanged.AddListener(value => call());
		if (control is Dropdown) ((Dropdown)control).onValueChanged.AddListener(value => call());
	}
}

/// <summary>
/// A button's label inside a prefab: the scene's "#key" labels are Localization's, a copy's label
/// shows its key's text in the language of the moment when the copy wakes.
/// </summary>
public class PrefabLabel : MonoBehaviour
{
	public string key;

	void Awake()
	{
		GetComponent<Text>().text = Localization.StringForKey(key);
	}

	public static Button Add(Button button, string key)
	{
		button.transform.Find("Label").gameObject.AddComponent<PrefabLabel>().key = key;
		return button;
	}
}
