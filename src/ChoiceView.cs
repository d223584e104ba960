/*
 * Shows a three-button choice dialog for the current player and turns a button press into the next
 * step of play: a follow-up choice, a random card event, an education dialog or the time view.
 * Show fills the dialog through SetupDialog, which records the dialog type that Choose and Cancel
 * later read, so SetupDialog must run before either of them. For bot players the dialog is never
 * faded in; SetupDialog asks AIManager for an answer and calls Choose at once. Income leads on to
 * a Business or Realty sub-choice, and Cancel from either of those returns to the Income choice in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceView : MonoBehaviour
{
    [SerializeField]
    Text title = null;
    [SerializeField]
    GameObject blockIcon1 = null;
    [SerializeField]
    GameObject blockIcon2 = null;
    [SerializeField]
    GameObject blockIcon3 = null;
    [SerializeField]
    Button button1 = null;
    [SerializeField]
    Button button2 = null;
    [SerializeField]
    Button button3 = null;
    [SerializeField]
    Image image1 = null;
    [SerializeField]
    Image image2 = null;
    [SerializeField]
    Image image3 = null;
    [SerializeField]
    Text title1 = null;
    [SerializeField]
    Text title2 = null;
    [SerializeField]
    Text title3 = null;

    [SerializeField]
    GameObject backPic = null;
    [SerializeField]
    GameObject closePic = null;

    /// <summary>
    /// Set by SetupDialog and read by Choose and Cancel to decide what a button index means.
    /// </summary>
    ChoiceType dialogType;

    public FadeInOut fader;

    /// <summary>
    /// True while the view is active and not fading out, so it turns false as soon as Hide starts
    /// the fade.
    /// </summary>
    public bool isOn {
        get {
            return isActiveAndEnabled && !fader.isFadingOut;
        }
    }

    public void Show(ChoiceType type)
    {
        SetupDialog(type);
        // Bots get no visible dialog because SetupDialog has already chosen for them; only human
        // players see the fade-in and the activated view.
        if (!Player.currentPlayer.isBot) {
            fader.FadeIn();
            UIManager.instance.ActivateView(gameObject);
        }
    }

    public void Hide()
    {
        fader.FadeOut();
    }

    void Start()
    {
        // Indices 0, 1 and 2 match the slot order SetupDialog fills, which Choose relies on when
        // it casts the index to IncomeType or IncomeScale or looks up an education category.
        button1.onClick.AddListener(() => Choose(0));
        button2.onClick.AddListener(() => Choose(1));
        button3.onClick.AddListener(() => Choose(2));
    }

    void SetupDialog(ChoiceType type)
    {
        dialogType = type;
        List<Sprite> uiImages = UIManager.instance.uiImages;

        // The back picture marks the Business and Realty sub-choices, whose Cancel returns to the
        // Income choice; every other type shows the close picture, since its Cancel hides the
        // dialog.
        backPic.SetActive(type == ChoiceType.Realty || type == ChoiceType.Business);
        closePic.SetActive(!backPic.activeSelf);

        // Only the Education case disables buttons or shows block icons, so each setup resets them
        // first; otherwise an earlier Education dialog would leave buttons locked for the next
        // type.
        button1.interactable = button2.interactable = button3.interactable = true;
        blockIcon1.SetActive(false);
        blockIcon2.SetActive(false);
        blockIcon3.SetActive(false);

        switch (type) {
            case ChoiceType.Income:
            {
                    title.text = Localization.StringForKey("choice_opportunity");
                    image1.sprite = UIManager.instance.GetImageByName(CardCategory.BusinessBig.ToString(), uiImages);
                    title1.text = Localization.StringForKey("choice_business");
                    image2.sprite = UIManager.instance.GetImageByName(CardCategory.RealtyBig.ToString(), uiImages);
                    title2.text = Localization.StringForKey("choice_realty");
                    image3.sprite = UIManager.instance.GetImageByName(CardCategory.Stock.ToString(), uiImages);
                    title3.text = Localization.StringForKey("choice_stock");
                    // The AI's IncomeType is cast to a button index that Choose casts straight
                    // back, so IncomeType order must match the Business, Realty, Stock slot order
                    // filled here.
                    if (Player.currentPlayer.isBot) {
                        Choose((int)AIManager.instance.ChooseIncomeType(Player.currentPlayer));
                    }
                    break;
            }
            case ChoiceType.Business:
            {
                    title.text = Localization.StringForKey("choice_business");
                    image1.sprite = UIManager.instance.GetImageByName(CardCategory.BusinessSmall.ToString(), uiImages);
                    title1.text = Localization.StringForKey("choice_businessS");
                    image2.sprite = UIManager.instance.GetImageByName(CardCategory.BusinessMedium.ToString(), uiImages);
                    title2.text = Localization.StringForKey("choice_businessM");
                    image3.sprite = UIManager.instance.GetImageByName(CardCategory.BusinessBig.ToString(), uiImages);
                    title3.text = Localization.StringForKey("choice_businessL");
                    if (Player.currentPlayer.isBot) {
                        Choose((int)AIManager.instance.ChooseBusinessScale(Player.currentPlayer));
                    }
                    break;
            }
            case ChoiceType.Realty:
            {
                    title.text = Localization.StringForKey("choice_realty");
                    image1.sprite = UIManager.instance.GetImageByName(CardCategory.RealtySmall.ToString(), uiImages);
                    title1.text = Localization.StringForKey("choice_realtyS");
                    image2.sprite = UIManager.instance.GetImageByName(CardCategory.RealtyMedium.ToString(), uiImages);
                    title2.text = Localization.StringForKey("choice_realtyM");
                    image3.sprite = UIManager.instance.GetImageByName(CardCategory.RealtyBig.ToString(), uiImages);
                    title3.text = Localization.StringForKey("choice_realtyL");
                    if (Player.currentPlayer.isBot) {
                        Choose((int)AIManager.instance.ChooseRealtyScale(Player.currentPlayer));
                    }
                    break;
            }
            case ChoiceType.Education:
            {
                    title.text = Localization.StringForKey("choice_education");
                    image1.sprite = UIManager.instance.GetImageByName(CardCategory.HighEducation.ToString(), uiImages);
                    title1.text = Localization.StringForKey("choice_highEducation");
                    bool isStudying1 = Player.currentPlayer.isStudying(CardCategory.HighEducation);
                    // A button works only when the allowed deck for its category holds at least
                    // one card and the player is not already studying it; the block icon marks
                    // only the studying case. Example: studying Workshop disables button 2 and
                    // shows blockIcon2, while an empty deck disables a button with no icon.
                    button1.interactable = CardsDeck.instance.GetAllowedDeck(CardCategory.HighEducation, Player.currentPlayer).Count > 0 && !isStudying1;
                    blockIcon1.SetActive(Player.currentPlayer.isStudying(CardCategory.HighEducation));

                    image2.sprite = UIManager.instance.GetImageByName(CardCategory.Workshop.ToString(), uiImages);
                    title2.text = Localization.StringForKey("choice_workshop");
                    bool isStudying2 = Player.currentPlayer.isStudying(CardCategory.Workshop);
                    button2.interactable = CardsDeck.instance.GetAllowedDeck(CardCategory.Workshop, Player.currentPlayer).Count > 0 && !isStudying2;
                    blockIcon2.SetActive(Player.currentPlayer.isStudying(CardCategory.Workshop));

                    image3.sprite = UIManager.instance.GetImageByName(CardCategory.TimeManagement.ToString(), uiImages);
                    title3.text = Localization.StringForKey("choice_timeManagement");
                    bool isStudying3 = Player.currentPlayer.isStudying(CardCategory.TimeManagement);
                    button3.interactable = CardsDeck.instance.GetAllowedDeck(CardCategory.TimeManagement, Player.currentPlayer).Count > 0 && !isStudying3;
                    blockIcon3.SetActive(Player.currentPlayer.isStudying(CardCategory.TimeManagement));

                    if (Player.currentPlayer.isBot) {
                        // A bot with all three courses in progress has nothing to pick, so it
                        // calls Cancel on UIManager's education view instead of Choose.
                        if (isStudying3 && isStudying2 && isStudying1) {
                            UIManager.instance.educationView.Cancel();
                        } else {
                            // The AI result is shifted by HighEducation to turn it into a button
                            // index 0..2. This relies on the three education categories' enum
                            // values following each other in button order.
                            Choose((int)AIManager.instance.ChooseEducationType(Player.currentPlayer) - (int)CardCategory.HighEducation);
                        }
                    }
                    break;
            }
        }
    }

    public void Choose(int buttonIndex)
    {
        switch (dialogType) {
            case ChoiceType.Income:
            {
                    // The button index becomes an IncomeType directly. Stock hides this dialog and
                    // shows a random stock card; the other types leave it open and parse the
                    // IncomeType's name as a ChoiceType, so those names must exist in ChoiceType
                    // or Enum.Parse throws.
                    IncomeType incomeType = (IncomeType)buttonIndex;
                    if (incomeType == IncomeType.Stock) {
                        Hide();
                        Card card = CardsDeck.instance.GetRandomCardInCategory(CardCategory.Stock, Player.currentPlayer);
                        UIManager.instance.ShowEvent(card);
                    } else {
                        ChoiceType newDialogType = (ChoiceType)System.Enum.Parse(typeof(ChoiceType), incomeType.ToString());
                        UIManager.instance.ShowChoice(newDialogType);
                    }
                    break;
            }
            case ChoiceType.Education:
            {
                    // Index-to-category map in the same order SetupDialog filled the Education
                    // slots; an index outside 0..2 throws. TimeManagement opens the time view, the
                    // other two open the education dialog.
                    List<CardCategory> buttonToCategory = new List<CardCategory> {
                        CardCategory.HighEducation,
                        CardCategory.Workshop,
                        CardCategory.TimeManagement
                    };
                    Hide();

                    if (buttonToCategory[buttonIndex] == CardCategory.TimeManagement) {
                        UIManager.instance.ShowTime(true);
                    } else {
                        UIManager.instance.ShowEducationDialog(buttonToCategory[buttonIndex]);
                    }
                    break;
            }
            default:
            {
                    // Business and Realty land here: the category name is the dialog type's name
                    // followed by the scale's name, and the slots above show the
                    // BusinessSmall/Medium/Big and RealtySmall/Medium/Big images; a joined name
                    // that is not a CardCategory makes Enum.Parse throw.
                    IncomeScale scale = (IncomeScale)buttonIndex;
                    CardCategory category = (CardCategory)System.Enum.Parse(typeof(CardCategory), dialogType.ToString() + scale.ToString());
                    Hide();
                    UIManager.instance.ShowEvent(CardsDeck.instance.GetRandomCardInCategory(category, Player.currentPlayer));
                    break;
            }
        }
    }

    public void Cancel()
    {
        // Backing out of a Business or Realty sub-choice refills this same view with the Income
        // choice without hiding it; any other type hides the dialog, logs a rejection message and
        // sets GameManager's checkQueue.
        if (dialogType == ChoiceType.Business || dialogType == ChoiceType.Realty) {
            SetupDialog(ChoiceType.Income);
        } else {
            Hide();
            if (dialogType == ChoiceType.Education) {
                LogManager.instance.Message(Localization.StringForKey("logRejectedEducation"));
            } else {
                LogManager.instance.Message(Localization.StringForKey("logRejectedOnChoice"));
            }
            GameManager.instance.checkQueue = true;
        }
    }
}
