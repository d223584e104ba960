using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Time management window, the sibling of EducationView: a chart of courses, one button each,
/// joined by lines. Opened to pick a course, or to show the one the player holds.
/// </summary>
public class TimeView : MonoBehaviour {

    public FadeInOut fader;

    /// <summary>
    /// One button per course of the TimeManagement deck, named by the card's id.
    /// </summary>
    public List<BtnTime> buttons;

    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Button okButton;
    [SerializeField] private Button cancelButton;

    /// <summary>
    /// The selected course.
    /// </summary>
    private Card card;

    /// <summary>
    /// True when the player picks a course, false when a held one is only shown.
    /// </summary>
    private bool edit;

    /// <summary>
    /// Copies of the courses the player may take now.
    /// </summary>
    private readonly List<Card> cards = new List<Card>();

    public bool isOn {
        get {
            return isActiveAndEnabled && !fader.isFadingOut;
        }
    }

    void Awake() {
        okButton.onClick.AddListener(Ok);
        cancelButton.onClick.AddListener(Cancel);
        foreach (BtnTime button in buttons) {
            BtnTime b = button;
            b.img = b.btn.GetComponent<Image>();
            b.icon = b.btn.transform.GetChild(0).GetComponent<Image>();
            b.btn.onClick.AddListener(delegate {
                Select(cards.Find(c => c.id == b.nameBtn));
            });
        }
    }

    public void ShowTime(bool edit, Card card) {
        this.edit = edit;
        Player player = Player.currentPlayer;

        cards.Clear();
        if (edit) {
            foreach (Card allowed in CardsDeck.instance.GetAllowedDeck(CardCategory.TimeManagement, player)) {
                cards.Add(allowed.DeepCopy());
            }
        }

        // A course opens only when it is allowed now; a line is lit when its need holds.
        foreach (BtnTime b in buttons) {
            b.access = cards.Exists(c => c.id == b.nameBtn);
            b.btn.interactable = b.access;
            b.icon.sprite = UIManager.instance.GetImageByName(CardsDeck.instance.GetCardByID(b.nameBtn).image, UIManager.instance.eventImages);
            b.icon.color = new Color(1, 1, 1, b.access ? 1 : 0.5f);
            foreach (Line line in b.connects) {
                line.connect.color = new Color(1, 1, 1, player.ConditionStringToBool(line.need) ? 1 : 0.25f);
            }
        }
        Select(card);

        // Bots decide at once, as in EducationView.
        if (edit && player.isBot) {
            Select(AIManager.instance.ChooseEducationCard(CardCategory.TimeManagement, cards, player));
            if (this.card == null) {
                Cancel();
            } else {
                Ok();
            }
            return;
        }
        fader.FadeIn();
        UIManager.instance.ActivateView(gameObject);
    }

    /// <summary>
    /// Shows the course (null: none) and marks its button's frame.
    /// </summary>
    public void Select(Card course) {
        card = course;
        foreach (BtnTime b in buttons) {
            b.img.color = new Color(1, 1, 1, course != null && b.nameBtn == course.id ? 1 : 0);
        }
        if (course == null) {
            title.text = Localization.StringForKey(CardCategory.TimeManagement.ToString());
            description.text = Localization.StringForKey("card_educationTitle");
            okButton.interactable = false;
            return;
        }
        title.text = course.title;
        description.text = Helpers.StringWithVars(course.description, Helpers.VarsDictWithCard(course));

        // Enough money and free time, or a loan already taken for it, as in EducationView.
        Player player = Player.currentPlayer;
        bool canDo = player.money >= -course.price && Mathf.Clamp(player.time, 0, 999) >= -course.time;
        okButton.interactable = edit && (canDo || player.HasLoanForCard(course));
    }

    public void Hide() {
        fader.FadeOut();
    }

    /// <summary>
    /// Takes the course the way EducationView.Ok does: card, money, log, book keeping, queue.
    /// </summary>
    public void Ok() {
        Hide();
        UIManager.instance.educationView.card = card;
        UIManager.instance.educationView.Ok();
    }

    /// <summary>
    /// Closes the window; when a course was to be picked, logs the rejection and lets the queue go on.
    /// </summary>
    public void Cancel() {
        Hide();
        if (edit) {
            UIManager.instance.educationView.Cancel();
        }
    }
}
