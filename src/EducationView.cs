using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Modal for education choice. Input param is Card education card.
/// </summary>
public class EducationView : MonoBehaviour {
    #region Public properties

    /// <summary>
    /// Education card
    /// </summary>
    public Card card;

    public ChoiceView previewMenu;

    /// <summary>
    /// Content object for adding rows with income.
    /// </summary>
    public RectTransform listContent;

    public GameObject categoryView;

    /// <summary>
    /// Prefab for row with info about change.
    /// </summary>
    public GameObject rowPrefab;

    /// <summary>
    /// Content object for adding elemets in description dialog.
    /// </summary>
    public RectTransform content;

    /// <summary>
    /// Text object for education description
    /// </summary>
    public Text description;

    /// <summary>
    /// Text object for education title
    /// </summary>
    public Text title;

    /// <summary>
    /// Prefab for column with info about description title and description value.
    /// </summary>
    public GameObject propertyView;

    public FadeInOut fader;
    #endregion

    #region Private serialized members

    /// <summary>
    /// OK button. Activates when player have enought money for this card.
    /// </summary>
    [SerializeField] private Button okButton;

    /// <summary>
    /// Cancel button.
    /// </summary>
    [SerializeField] private Button cancelButton;

    /// <summary>
    /// Bank dialog activator.
    /// </summary>
    [SerializeField] private Button bankButton;

    /// <summary>
    /// Preview button
    /// </summary>
    [SerializeField] private Button previewButton;
    
    /// <summary>
    /// Red notification plane, that shows where player can change moneys and time on this card.
    /// </summary>
    [SerializeField] private GameObject redNotifObject;

    /// <summary>
    /// Yellow notification plane, that shows where player can take loan.
    /// </summary>
    [SerializeField] private GameObject yellowNotifObject;

    /// <summary>
    /// Text object for red notification description.
    /// </summary>
    [SerializeField] private Text redNotifText;
    #endregion

    #region Private numeric values

    /// <summary>
    /// List of cards with a given category.
    /// </summary>
    private readonly System.Collections.Generic.List<Card> cards = new System.Collections.Generic.List<Card>();
    #endregion

    #region Public methods

    public bool isOn {
        get {
            // A view that is still fading out does not count as on.
            return isActiveAndEnabled && !fader.isFadingOut;
        }
    }

    /// <summary>
    /// True when current player already has a loan for the selected card.
    /// </summary>
    private bool loanTaked {
        get {
            // With no selection there can be no loan for it.
            if (card == null)
                return false;
            return Player.currentPlayer.HasLoanForCard(card);
        }
    }

    /// <summary>
    /// Shows this modal with specified category and sets it delegates to current player.
    /// </summary>
    /// <param name="category">Params.</param>
    public void ShowWithCategory(CardCategory category) {
        SetupDialog(category);
        // Bots skip the fade-in and confirm or cancel at once; a null choice from the AI means the
        // bot declines.
        if (Player.currentPlayer.isBot) {
            card = AIManager.instance.ChooseEducationCard(category, cards, Player.currentPlayer);
            if (card == null) {
                Cancel();
                return;
            }
            Ok();
        } else {
            fader.FadeIn();
            UIManager.instance.ActivateView(gameObject);
        }
    }

    /// <summary>
    /// Hides this modal view.
    /// </summary>
    public void Hide() {
        fader.FadeOut();
    }
    #endregion

    #region Unity methods

    /// <summary>
    /// Sets default delegates for buttons.
    /// </summary>
    void Awake() {
        bankButton.onClick.AddListener(delegate {
            UIManager.instance.ShowBank(null);
        });
    }
    #endregion

    #region Interface methods

    /// <summary>
    /// Sets the dialog title, description, buttons state and adds education cards list
    /// </summary>
    /// <param name="category">Education category cards.</param>
    private void SetupDialog(CardCategory category) {
        // Clearing the selection first keeps UpdateUI from acting on a card from the previous
        // category.
        card = null;

        // Making deck
        cards.Clear();
        Player player = GameManager.instance.currentPlayerScript;
        System.Collections.Generic.List<Card> list = new System.Collections.Generic.List<Card>(CardsDeck.instance.GetAllowedDeck(category, player));
        // Cards are ordered by title within each subcategory, because rows are emitted in list
        // order.
        list.Sort(delegate (Card a, Card b) {
            return a.title.CompareTo(b.title);
        });

        // Cleaning window from old card rows.
        System.Collections.Generic.List<GameObject> children = new System.Collections.Generic.List<GameObject>();
        foreach (RectTransform child in listContent)
            children.Add(child.gameObject);
        foreach (RectTransform child in content) {
            // Only property columns are removed; other children of content, such as the title and
            // description, stay.
            if (child.gameObject.name.Contains(propertyView.name))
                children.Add(child.gameObject);
        }
        // Old rows and property columns are destroyed, since the dialog is rebuilt for every
        // category.
        children.ForEach(child => Destroy(child));

        // Sets textes to dialog.
        title.text = Localization.StringForKey(category.ToString());
        description.text = Localization.StringForKey("card_educationTitle");

        System.Collections.Generic.List<string> subCategoryNames = new System.Collections.Generic.List<string>();
        foreach (var item in list) {
            if (!subCategoryNames.Contains(item.subcategory)) {
                subCategoryNames.Add(item.subcategory);
            }
        }
        subCategoryNames.Sort();
        foreach (var subCategoryName in subCategoryNames) {
            OutputSubCategoryRow(subCategoryName);

            // A null entry marks each subcategory header row, so indices in cards match child
            // indices of listContent; ListItemSelected relies on this to find the row for an
            // index.
            cards.Add(null); //category
            foreach (var item in list) {
                if (item.subcategory == subCategoryName) {
                    // The row holds a deep copy, so the selected card is detached from the deck's
                    // instance.
                    Card itemCopy = item.DeepCopy();
                    cards.Add(itemCopy);

                    // Each subcategory adds one header and then its cards, e.g. headers at 0 and 3
                    // with cards at 1, 2 and 4.
                    OutputEducationRow(itemCopy, cards.IndexOf(itemCopy));
                }
            }
        }

        // Sets nil item selection.
        ListItemSelected(-1);
        
        // Preview is enabled only when the UI manager allows a return to this dialog.
        previewButton.interactable = UIManager.instance.ReturnToEducation();
        okButton.interactable = false;
        cancelButton.interactable = true;
        bankButton.interactable = false;

        // Hides notification palns.
        redNotifObject.SetActive(false);
        yellowNotifObject.SetActive(false);

        // Calculates dialog height.
        listContent.offsetMax = new Vector2(listContent.offsetMax.x, 0);
    }

    void OutputSubCategoryRow(string subCategoryName) {
        // A card with no subcategory is grouped under a localized common heading.
        if (subCategoryName == null) {
            subCategoryName = Localization.StringForKey("card_educationCommon");
        }

        GameObject row = Instantiate(categoryView);
        row.GetComponentInChildren<Text>().text = subCategoryName;
        RectTransform rect = row.GetComponent<RectTransform>();
        rect.SetParent(listContent, false);
    }

    /// <summary>
    /// Instantiate row in list with specified education card.
    /// </summary>
    /// <param name="eduCard">Education card.</param>
    /// <param name="i">Index.</param>
    void OutputEducationRow(Card eduCard, int i) {
        GameObject row = Instantiate(rowPrefab);
        RectTransform rect = row.GetComponent<RectTransform>();
        rect.SetParent(listContent, false);

        // Setting title for row
        row.transform.GetChild(0).GetComponent<Text>().text = cards[i].title;

        // Adding delegate to row button.
        row.GetComponent<Button>().onClick.AddListener(delegate {
            ListItemSelected(i);
        });
    }

    /// <summary>
    /// Action handler for list row selection.
    /// </summary>
    /// <param name="index">Index.</param>
    public void ListItemSelected(int index) {
        // An index of -1 clears the highlight without selecting a card.
        if (index >= 0) {
            UpdateForEducation(cards[index]);
        }
        foreach (RectTransform rect in listContent) {
            // Header rows are skipped, so only card rows get their colors changed.
            if (!rect.gameObject.name.Contains(rowPrefab.name))
                continue;
            
            Button button = rect.gameObject.GetComponent<Button>();
            ColorBlock cb = button.colors;
            // A row is highlighted only when its child index equals the selected index, which
            // holds because header rows take slots in cards too.
            if (index >= 0 && listContent.GetChild(index) == rect) {
                cb.normalColor = new Color(255, 255, 255, 255);
            } else {
                cb.normalColor = new Color(255, 255, 255, 0);
            }
            button.colors = cb;
        }
    }

    /// <summary>
    /// Updates the dialog for specified card.
    /// </summary>
    /// <param name="_card">Education card.</param>
    public void UpdateForEducation(Card _card) {
        // Setting current card
        card = _card;

        // Removes old properties for card
        System.Collections.Generic.List<GameObject> children = new System.Collections.Generic.List<GameObject>();
        foreach (RectTransform child in content) {
			if (child.gameObject.name.Contains(propertyView.name))
				children.Add(child.gameObject);
        }
        children.ForEach(child => Destroy(child));
        // Resetting the top offset scrolls the properties back to the start.
        content.offsetMax = new Vector2(content.offsetMax.x, 0);
       

        // Updates texts of statements
        title.text = card.title;
        description.text = Helpers.StringWithVars(card.description, Helpers.VarsDictWithCard(card));

        // Outputs education changes properties
        if (card.price != 0) {
            OutputEducationDescriptionElement(Localization.StringForKey("card_priceEducation"),   -card.price, Localization.units.currency);
        }
        if (card.income != 0) {
            OutputEducationDescriptionElement(Localization.StringForKey("card_expenseEducation"),   -card.income, Localization.units.currency);
        }
        int time = card.time;
        // For time management cards with no direct time cost, the time of the first delayed step
        // is shown instead.
        if (time == 0 && card.delay > 0 && card.isTimeManagement) {
            time = card.delayed[0].time;
        }

        if (time > 0) {
            OutputEducationDescriptionElement(Localization.StringForKey("card_timePositive"),   time, Localization.units.time);
        } else if (time < 0) {
            OutputEducationDescriptionElement(Localization.StringForKey("card_timeNegative"),   time, Localization.units.time);
        }

        if (card.delay > 0) {
            OutputEducationDescriptionElement(Localization.StringForKey("card_durationEducationBefore"),   card.delay, Localization.units.month);
        }

        UpdateUI();
    }

    public void UpdateUI() {
        if (card == null)
            return;

        // Player time is clamped to 0..999, so a negative balance counts as zero when checking the
        // card's time cost.
        int currentTime = Mathf.Clamp(Player.currentPlayer.time, 0, 999);
        // Card costs are stored as negative numbers; a time of -20 needs at least 20 free hours.
        bool timeAvailable = currentTime >= -card.time;
        bool moneyAvailable = Player.currentPlayer.money >= -card.price;

        bool couldUseLoan = card.loanSumMax > 0 && card.loanYearsMax > 0;
        // A loan is available only when the card allows one and the largest allowed loan is not
        // below the smallest.
        bool loanAvailable = couldUseLoan && !(Player.currentPlayer.MaxAllowedLoanForCard(card) < Player.currentPlayer.MinAllowedLoanForCard(card));

        okButton.interactable = moneyAvailable && timeAvailable;
        
        // The bank button is shown only for cards that cost money and allow a loan.
        bankButton.gameObject.SetActive((card.price < 0 && couldUseLoan));

        if (!moneyAvailable && !timeAvailable) {
            redNotifText.text = Localization.StringForKey("card_noMoneyNoTime");
        } else if (!moneyAvailable && loanAvailable) {
            redNotifText.text = Localization.StringForKey("card_noMoney");
        } else if (!moneyAvailable && !loanAvailable) {
            redNotifText.text = Localization.StringForKey("card_noMoneyNoLoan");
        } else if (!timeAvailable) {
            redNotifText.text = Localization.StringForKey("card_noTime");
        }

        bool playerCanDoCard = moneyAvailable && timeAvailable;

        // This overrides the earlier assignment; once a loan is taken the player may confirm even
        // without enough money.
        okButton.interactable = loanTaked || playerCanDoCard; // Can't be clicked in loading state, loanTaked is tmp state.

        bankButton.interactable = timeAvailable && !loanTaked; //  not loan taken already
        // After a loan is taken, canceling and taking a second loan are both blocked.
        cancelButton.interactable = !loanTaked; // // not loan taken already

        // Card rows are locked after a loan so the selection cannot move away from the card the
        // loan was taken for.
        if (loanTaked) {            
            foreach (RectTransform rect in listContent) {
                if (rect.name.Contains(rowPrefab.name)) {
                    rect.gameObject.GetComponent<Button>().interactable = false;
                }
            }
            
        }
        // Shows red notification plane, that will turns on by different reasons.
        redNotifObject.SetActive(!(loanTaked || playerCanDoCard));

        // Shows yellow notification plane.
        yellowNotifObject.SetActive(!(loanAvailable || card.price >= 0) && playerCanDoCard);
    }

    /// <summary>
    /// Instantiate new column view in description dialog with specified title and educational card changes.
    /// </summary>
    /// <param name="elementText">Initial description.</param>
    /// <param name="value">Value for description</param>
    /// <param name="unit">Unit for value.</param>
    /// <param name="onlyTitle">If set to <c>true</c> then only description will be shown.</param>
    void OutputEducationDescriptionElement(string elementText, int value, string unit, bool onlyTitle = false) {
        // The value is formatted with group separators, e.g. -12000 becomes "-12,000" under an
        // English culture.
        OutputEducationDescriptionElement(elementText, string.Format("{0:n0}", value), unit, onlyTitle = false);
    }

    void OutputEducationDescriptionElement(string elementText, string value, string unit, bool onlyTitle = false) {
        GameObject element = Instantiate(propertyView);
        RectTransform rect = element.GetComponent<RectTransform>();

        string valueText = string.Empty;

        rect.GetChild(0).GetComponent<Text>().text = elementText;
        if (!onlyTitle) {
            // A non-breaking space keeps the number and its unit on one line.
            valueText = value + "\u00A0" + unit;
        }
        rect.GetChild(1).GetComponent<Text>().text = valueText;

        rect.SetParent(content, false);
    }

   
    public void Ok() {
        Hide();
        // The card is taken before money is charged.
        Player.currentPlayer.TakeCard(card, true);
        // The card price is passed as is; a price of -500 reduces money by 500.
        Player.currentPlayer.moneyOp(card.price, true);
        LogManager.instance.Message(card.logTaked.Length > 0 ? card.logTaked : Localization.StringForKey("logTakedEducation"), Helpers.VarsDictWithCard(card));

        // Setting checkQueue lets the game manager carry on after the dialog closes, whether
        // confirmed or canceled.
        GameManager.instance.checkQueue = true; 
    }

    public void Cancel() {
        Hide();
        LogManager.instance.Message(Localization.StringForKey("logRejectedEducation"), null);
        GameManager.instance.checkQueue = true; 
    }

    public void PreviewMenu() {
        Hide();
        previewMenu.Show(ChoiceType.Education);
    }
    #endregion
}
