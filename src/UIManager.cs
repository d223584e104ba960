/*
 * Central controller for the game's UI canvas. It holds references to every view, loads sprite
 * lists from Resources, and decides which panels are visible and which controls respond. Awake
 * sets up scaling, the cursor, the sprite lists and the static hint-bubble references. Start then
 * deactivates and recentres all views, wires the service buttons and opens the main menu. Several
 * Show and Hide methods call UpdateState afterwards, which works out the shared UIState from which
 * views are on and from the game and player state.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Cursor textures indexed by the integer value of CursorState, so their order must match that
    /// enum's order.
    /// </summary>
    public Texture2D[] cursors;
    public Canvas canvas;

    /// <summary>
    /// Current interaction mode, rewritten by UpdateState; Update reads it so Escape is ignored
    /// while already in the menu.
    /// </summary>
    public UIState state;

    /// <summary>
    /// Canvas scalers that are switched to double scale in Awake on high-DPI screens.
    /// </summary>
    [SerializeField]
    List<CanvasScaler> scalers;

    /// <summary>
    /// UpdateState shows this only when the UI is free and the game is waiting; Space triggers it
    /// while it is active.
    /// </summary>
    [SerializeField]
    Button turnButton;
    [SerializeField]
    Button unlockStateButton;

    [SerializeField]
    Button bankButton;
    [SerializeField]
    Button stockButton;
    [SerializeField]
    Button marketButton;

    [SerializeField]
    Button menuButton;

    /// <summary>
    /// Hint bubble root; Awake reads the title Text from its first child and the description Text
    /// from its second, so the child order matters.
    /// </summary>
    [SerializeField]
    GameObject bubbleObject;

    /// <summary>
    /// Faded in while any menu view is open and faded out otherwise.
    /// </summary>
    [SerializeField]
    FadeInOut blockLayerFader;

    public MenuView menuView;
    public SettingsView settingsView;
    public LoadGameView loadGameView;
    public PlayersCountView playersCountView;
    public CharacterView characterView;

    public BalanceView balanceView;
    public LogManager logView;

    public CardView cardView;
    public EventView eventView;
    public ChoiceView choiceView;
    public EducationView educationView;
    public TimeView timeView;

    public BookkeeperView bookKeeper;
    public NotificationView notificationView;
    public DialogYesNo dialogYesNoView;

    public BankView bankView;
    public StockView stockView;
    public MarketView marketView;

    public FailView failView;
    public GameOverView gameOverView;

    public TurnMessageView turnMessageView;

    /// <summary>
    /// These lists are replaced in Awake with assets loaded from Resources, so values assigned in
    /// the inspector do not survive.
    /// </summary>
    public List<Sprite> avatars = new List<Sprite>();
    public List<Sprite> avatarsMini = new List<Sprite>();
    public List<Sprite> dreamImages = new List<Sprite>();
    public List<Sprite> eventImages = new List<Sprite>();
    public List<Sprite> uiImages = new List<Sprite>();
    public List<Sprite> uiKitImages = new List<Sprite>();
    /// <summary>
    /// Returned by GetImageByName for the eventImages list when no sprite matches the name.
    /// </summary>
    public Sprite eventDefaultImage;

    public static float scale {
        get {
            // Screens reporting at least 200 dpi get scale 2; all others get 1, including those
            // where Screen.dpi is unknown and returns 0.
            return Screen.dpi >= 200 ? 2.0f : 1.0f;
        }
    }

    public static bool isHD {
        get {
            return scale == 2.0f;
        }
    }

    private static UIManager _instance;
    public static UIManager instance {
        get {
            // Found on first access and cached; if no UIManager exists it stays null and the
            // search repeats on the next access.
            if (_instance == null) {
                _instance = FindObjectOfType<UIManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// True while any in-game window is showing; menu windows, the bank-free HUD and the yes/no
    /// dialog are not counted, nor the fail view when countFailView is false.
    /// </summary>
    public bool OpenWindow(bool countFailView = true) {

        var open = 
                    bankView.isOn ||
                    educationView.isOn ||
                    choiceView.isOn ||
                    eventView.isOn ||
                    (countFailView && failView.isOn) ||
                    notificationView.isOn ||
                    marketView.isOn || 
                    stockView.isOn ||
                    cardView.isOn ||
                    bookKeeper.isOn ||
                    timeView.isOn;

        return open;
    }

    void Awake() {

        // The listed scalers are altered only on high-DPI screens; otherwise they keep their
        // inspector settings.
        if (isHD) {
            foreach (var scaler in scalers) {
                scaler.dynamicPixelsPerUnit = 0.5f;
                scaler.referencePixelsPerUnit = 0.5f;
                scaler.scaleFactor = 2.0f;
            }
        }

        SetCursorState(CursorState.Default);

        avatars = ListOfSpriteAssets("Sprites/Avatars");
        avatarsMini = ListOfSpriteAssets("Sprites/Avatars");
        eventImages = ListOfSpriteAssets("Sprites/Events");
        dreamImages = ListOfSpriteAssets("Sprites/Dreams");
        uiImages = ListOfSpriteAssets("Sprites/UI");
        uiKitImages = ListOfSpriteAssets("Sprites/UIKit");

        // Draggable and HintBubble keep static references, so they only work after this Awake has
        // run.
        Draggable.canvasTransform = GetComponent<RectTransform>();

        HintBubble.bubbleRect = bubbleObject.GetComponent<RectTransform>();
        HintBubble.fader = bubbleObject.GetComponent<FadeInOut>();
        HintBubble.titleText = HintBubble.bubbleRect.GetChild(0).GetComponent<Text>();
        HintBubble.descriptionText = HintBubble.bubbleRect.GetChild(1).GetComponent<Text>();
        // The bubble is hidden only after its components are cached.
        bubbleObject.SetActive(false);

        Localization.UpdateLanguageForAllItems(null);
    }

    List<Sprite> ListOfSpriteAssets(string path) {
        
        List<Sprite> sprites = new List<Sprite>();
        // Resources.LoadAll returns every asset under the path, which can include the textures
        // behind sprites, so only Sprite objects are kept; an empty or missing folder gives an
        // empty list.
        Object[] objects = Resources.LoadAll(path);
        foreach (Object obj in objects) {
            if (obj is Sprite) {
                sprites.Add(obj as Sprite);
            }
        }

        return sprites;
    }

    // Use this for initialization
    void Start() {

        // All views are deactivated and moved back to their base positions before the menu is
        // shown, so the menu is the only view visible at startup.
        TunnOffAll();
        ResetPositions();

        // Each service button calls its Show method with no card, which makes the button toggle
        // that view.
        bankButton.onClick.AddListener(() => ShowBank());
        stockButton.onClick.AddListener(() => ShowStock());
        marketButton.onClick.AddListener(() => ShowMarket());
        menuButton.onClick.AddListener(() => ShowMenu());

        ShowMenu();

    }

    public void CloseGameWindow() {
        bankView.Hide();
        stockView.Hide();
        marketView.Hide();
    }

    /// <summary>
    /// Checks the same views as OpenWindow, but always includes the fail view, and writes one name
    /// per line; the result is an empty string when none is open.
    /// </summary>
    public string DebugGetOpenWindows() {
        var sb = new StringBuilder();

        if (bankView.isOn) { sb.AppendLine(bankView.name); }
        if (educationView.isOn) { sb.AppendLine(educationView.name); }
        if (choiceView.isOn) { sb.AppendLine(choiceView.name); }
        if (eventView.isOn) { sb.AppendLine(eventView.name); }
        if (failView.isOn) { sb.AppendLine(failView.name); }
        if (notificationView.isOn) { sb.AppendLine(notificationView.name); }
        if (marketView.isOn) { sb.AppendLine(marketView.name); }
        if (stockView.isOn) { sb.AppendLine(stockView.name); }
        if (cardView.isOn) { sb.AppendLine(cardView.name); }
        if (bookKeeper.isOn) { sb.AppendLine(bookKeeper.name); }
        if (timeView.isOn) { sb.AppendLine(timeView.name); }

        return sb.ToString();
    }

    void TunnOffAll() {
        balanceView.gameObject.SetActive(false);
        logView.gameObject.SetActive(false);
        menuView.gameObject.SetActive(false);
        settingsView.gameObject.SetActive(false);
        loadGameView.gameObject.SetActive(false);
        playersCountView.gameObject.SetActive(false);
        characterView.gameObject.SetActive(false);
        choiceView.gameObject.SetActive(false);
        eventView.gameObject.SetActive(false);
        cardView.gameObject.SetActive(false);
        timeView.gameObject.SetActive(false);
        educationView.gameObject.SetActive(false);
        bookKeeper.gameObject.SetActive(false);
        bankView.gameObject.SetActive(false);
        stockView.gameObject.SetActive(false);
        marketView.gameObject.SetActive(false);
        notificationView.gameObject.SetActive(false);
        dialogYesNoView.gameObject.SetActive(false);
        failView.gameObject.SetActive(false);
        gameOverView.gameObject.SetActive(false);
        turnMessageView.gameObject.SetActive(false);
    }

    public void ResetPositions() {
        // The balance and log HUD panels are reset by anchored position relative to their anchors,
        // while the other views have their world position set to the origin.
        balanceView.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        logView.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        timeView.transform.position = Vector3.zero;

        menuView.transform.position = Vector3.zero;
        settingsView.transform.position = Vector3.zero;
        loadGameView.transform.position = Vector3.zero;
        playersCountView.transform.position = Vector3.zero;
        characterView.transform.position = Vector3.zero;

        choiceView.transform.position = Vector3.zero;
        eventView.transform.position = Vector3.zero;
        cardView.transform.position = Vector3.zero;
        educationView.transform.position = Vector3.zero;
        bookKeeper.transform.position = Vector3.zero;

        bankView.transform.position = Vector3.zero;
        stockView.transform.position = Vector3.zero;
        marketView.transform.position = Vector3.zero;

        notificationView.transform.position = Vector3.zero;
        dialogYesNoView.transform.position = Vector3.zero;

        failView.transform.position = Vector3.zero;
        gameOverView.transform.position = Vector3.zero;
    }

    public void HideMenu() {
        menuView.Hide();
        settingsView.Hide();
        loadGameView.Hide();
        playersCountView.Hide();
        dialogYesNoView.Hide();
        characterView.Hide();
        gameOverView.Hide();
        // With every menu-layer view hidden, UpdateState computes Free or Blocked instead of Menu.
        UpdateState();
        SoundManager.instance.PlayEnvironment();
    }

    public void HideDialogs() {
        choiceView.Hide();
        eventView.Hide();
        educationView.Hide();
        notificationView.Hide();
        cardView.Hide();
        timeView.Hide();
        bookKeeper.Hide();
        failView.Hide();
    }

    /// <summary>
    /// Each open dialog is closed through its own cancel or completion call rather than simply
    /// hidden, so the view runs its closing logic.
    /// </summary>
    public void CancelDialogs() {
        if (choiceView.isOn) {
            choiceView.Cancel();
        }

        if (eventView.isOn) {
            // An event is cancelled when allowed, otherwise applied, and as a last resort resolved
            // with a random option.
            if (eventView.CanBeCanceled) {
                eventView.Cancel();
            } else if (eventView.CanBeApplied) {
                eventView.Ok();
            } else {
                eventView.SelectRandomOption();
            }
        }

        if (educationView.isOn) {
            educationView.Cancel();
        }

        if (timeView.isOn) {
            timeView.Cancel();
        }

        if (notificationView.isOn) {
            notificationView.Done();
        }

        if (cardView.isOn) {
            cardView.Hide();
        }

        // An open fail view is resolved by ending the game.
        if (failView.isOn) {
            failView.GameOver();
        }

        if (bookKeeper.isOn) {
            bookKeeper.Done();
        }
    }

    public void HideServices() {
        bankView.Hide();
        stockView.Hide();
        marketView.Hide();
    }

    public void HideHUD() {
        balanceView.Hide();
        logView.Hide();
    }

    public void ShowHUD() {
        balanceView.Show();
        logView.Show();
    }

    public void ActivateView(GameObject window) {
        // Moving an active window to the last sibling makes it draw above its siblings; an
        // inactive window is only logged.
        if (window.activeSelf) {
            var par = window.transform.parent;
            window.transform.SetAsLastSibling();
            window.transform.SetParent(par, false);
        } else {
            Debug.Log("Trying to activate window that not visible: " + window.name);
        }
    }

    public void ShowMenu() {
        menuView.Show();
        UpdateState();
    }

    public void ShowDialogYesNo(string title, string text, DialogYesNo.Callback callback) {
        dialogYesNoView.Show(title, text, callback);
    }

    public void ShowChoice(ChoiceType type) {
        choiceView.Show(type);
    }

    public void ShowEvent(Card card) {
        eventView.ShowWithCard(card);
        UpdateState();
    }

    public void ShowTime(bool edit = true, Card card = null) {
        timeView.ShowTime(edit, card);
        UpdateState();
    }

    public void ShowEducationDialog(CardCategory educationCategory) {
        educationView.ShowWithCategory(educationCategory);
        UpdateState();
    }

    public void ShowNotification(string title, string text) {
        notificationView.Show(title, text);
    }

    public void ShowBank(Card card = null) {

        // Called without a card, this acts as a toggle and closes an open bank; with a card, the
        // bank stays open and that card is selected.
        if (bankView.isOn && card == null) {
            bankView.Hide();
            return;
        }

        if (card == null) {
            bankView.SelectTab(BankView.BankTab.Loan);
        } else {
            bankView.SelectCard(card);
        }

        // The stock and market views are hidden, so the bank is the only service window shown.
        stockView.Hide();
        marketView.Hide();
        bankView.Show();
    }

    public void ShowStock(Card card = null) {

        if (stockView.isOn && card == null) {
            stockView.Hide();
            return;
        }

        // When no card is given and a stock event is open, the event's card is used, so the stock
        // view opens on it.
        if (eventView.isOn &&
            card == null &&
            eventView.card.category == CardCategory.Stock) {
            card = eventView.card;
        }

        // Other services are hidden only when switching to stock; if stock is already open and a
        // card is given, it stays open and is shown again with that card.
        if (!stockView.isOn) {
            HideServices();
        }

        stockView.Show(card);
    }

    public void ShowMarket() {

        // The market button toggles the view: a second press closes it.
        if (marketView.isOn) {
            marketView.Hide();
            return;
        }

        HideServices();
        marketView.Show();
    }

    public void ShowGameOver(bool win) {
        // Dialogs and services are hidden first; gameOverView is one of the menu views, so the
        // following UpdateState call can enter Menu state.
        HideDialogs();
        HideServices();
        gameOverView.Show(win);
        UpdateState();
    }

    public void ShowBookkeeper(QueueItem action) {
        bookKeeper.Show(action);
    }

    public void ShowTurnMessage(string title) {
        turnMessageView.Show(title);
    }

    // Update is called once per frame
    void Update() {
        // The click cursor shows while the left button is down, and the default cursor returns on
        // release.
        if (Input.GetMouseButtonDown(0)) {
            SetCursorState(CursorState.Click);
        } else if (Input.GetMouseButtonUp(0)) {
            SetCursorState(CursorState.Default);
        }

        if (Input.GetKeyDown("escape")) {
            // Escape only opens the menu from outside Menu state; it does not close the menu.
            if (state != UIState.Menu) {
                ShowMenu();
            }
        }

        // Space acts as a press of the turn button, but only while that button is active and
        // enabled, which UpdateState allows only in Free state while the game waits.
        if (Input.GetKeyDown("space") && turnButton.isActiveAndEnabled) {
            turnButton.onClick.Invoke();
        }
    }

    public void UpdateState() {

        // Any open menu-layer view puts the UI in Menu state; in that case the turn, unlock and
        // service buttons are left as they were.
        var menu = 
            menuView.isOn ||
            settingsView.isOn ||
            loadGameView.isOn ||
            playersCountView.isOn ||
            characterView.isOn ||
            gameOverView.isOn;

        if (menu) {
            blockLayerFader.FadeIn();
            state = UIState.Menu;
        } else {
            blockLayerFader.FadeOut();

            var blocking = 
                bookKeeper.isOn ||
                notificationView.isOn ||
                choiceView.isOn;

            // Free requires that no blocking dialog is open, the game is not Moving and the
            // current player is human. For example, a human player with no dialog open while the
            // game is Moving gives Blocked, so the unlock button shows and the bank, stock and
            // market buttons are disabled.
            if (!blocking && GameManager.instance.state != GameState.Moving && !Player.currentPlayer.isBot) {
                state = UIState.Free;
            } else {
                state = UIState.Blocked;
            }

            // Outside Menu state, exactly one of the turn and unlock buttons is active.
            if (state == UIState.Free && GameManager.instance.state == GameState.Waiting) {
                turnButton.gameObject.SetActive(true);
                unlockStateButton.gameObject.SetActive(false);
            } else {
                unlockStateButton.gameObject.SetActive(true);
                turnButton.gameObject.SetActive(false);
            }

            bankButton.interactable = state == UIState.Free;
            stockButton.interactable = state == UIState.Free;
            marketButton.interactable = state == UIState.Free;
        }
    }

    public void SetCursorState(CursorState state) {
        // The hotspot is the texture's top-left corner, and the enum value must be a valid index
        // into cursors.
        Cursor.SetCursor(cursors[(int)state], Vector2.zero, CursorMode.Auto);
    }

    public Sprite GetImageByName(string name, List<Sprite> spriteList) {
        Sprite sprite = null;

        // Equals on a List compares references, so the default event image applies only when the
        // eventImages list itself is passed; other lists give null when no name matches.
        if (spriteList.Equals(eventImages)) {
            sprite = eventDefaultImage;
        }

        // The first sprite whose name matches exactly is returned.
        foreach (var s in spriteList) {
            if (s.name == name) {
                sprite = s;
                break;
            }
        }

        return sprite;
    }

    public bool ReturnToEducation() {
        // True when the current player's giveCache contains the returntoeducation entry.
        return Player.currentPlayer.giveCache.Contains("returntoeducation");
    }
}
