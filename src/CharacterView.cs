/*
 * Steps through the characters list one player object at a time before a game, letting the user
 * set each one's name, avatar, character template and dream while listing their balances and
 * cards. characterIndex selects the object; Setup reads it, clears and rebuilds the rows in
 * content, then sets the avatar. Next on the last character hides the screen and passes the list
 * to GameManager.SetupParty, while Prev on the first destroys every character object and returns
 * to the players count view. The dream panel is an overlay opened before advancing, and Update
 * maps escape and enter onto these steps while the screen is on.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Представление на экране конкретного героя со списком его карт и 
/// кнопками для редактирования его свойств.
/// </summary>
public class CharacterView : MonoBehaviour
{
    [SerializeField]
    InputField nameField;
    [SerializeField]
    Image avatarImage;
    [SerializeField]
    Text descriptionText;
    [SerializeField]
    RectTransform content;

    [SerializeField]
    GameObject elementView;
    [SerializeField]
    GameObject categoryView;

    [SerializeField]
    GameObject blockLayer;

    [SerializeField]
    GameObject dreamSelection;
    [SerializeField]
    Image dreamImage;
    [SerializeField]
    Text dreamHeader;
    [SerializeField]
    Text dreamTitle;
    [SerializeField]
    Text dreamPrice;
    [SerializeField]
    Text dreamDescription;

    /// <summary>
    /// Player objects being configured; characterIndex points into this list.
    /// </summary>
    public List<GameObject> characters;
    public int characterIndex = 0;
    private Player _character;
    public FadeInOut faderMain;
    public FadeInOut faderBlack;
    public FadeInOut faderDream;
    /// <summary>
    /// Position, in CardsDeck's character cards, of the template last applied. -1 means none yet,
    /// so the first forward step in ChangeCharacter lands on 0.
    /// </summary>
    private int characterIndexInDeck = -1;

    public bool isOn
    {
        get
        {
            return isActiveAndEnabled && !faderMain.isFadingOut;
        }
    }

    public void Show()
    {
        faderMain.FadeIn();
    }
    
    public void Hide()
    {
        faderMain.FadeOut();
        faderDream.FadeOut();
    }

    public void Start()
    {
        // The dream panel is moved to the origin and starts hidden until ShowDream fades it in.
        dreamSelection.transform.position = Vector2.zero;
        dreamSelection.SetActive(false);
    }

    /// <summary>
    /// Reads the Player on the current list entry into _character, which the avatar, dream and name
    /// methods use afterwards.
    /// </summary>
    public void Setup()
    {
        GameObject characterObject = characters[characterIndex];
        this._character = characterObject.GetComponent<Player>();
        
        // An empty title falls back to a one-based default, so index 0 shows "Player 1".
        // UpdatePlayerName then writes that name back to the player.
        if(this._character.title.Length == 0)
            nameField.text = "Player " + (characterIndex + 1);
        else
            nameField.text = this._character.title;

        UpdatePlayerName();

        descriptionText.text = this._character.description;
        
        List<GameObject> childList = new List<GameObject>();
        foreach (RectTransform child in content)
        {
            // Only category and element rows, recognized by their prefab names inside the object
            // names, are removed before the list is rebuilt.
            if (child.gameObject.name.Contains(categoryView.name) || child.gameObject.name.Contains(elementView.name))
            {
                childList.Add(child.gameObject);
            }
        }
        childList.ForEach(child => Destroy(child));

        SetupCardsList();
        UpdateUI();
    }

    void UpdateUI()
    {
        avatarImage.sprite = UIManager.instance.GetImageByName(_character.avatarName, UIManager.instance.avatars);
    }

    public void UpdateDreamUI()
    {
        if(_character != null)
        {
            dreamHeader.text = Helpers.StringWithVars(Localization.StringForKey("char_dreamTitle"), new Dictionary<string, string>(){{"player", _character.title}});
            // A character without a dream gets a random one from the dream deck before the panel
            // is filled.
            if(_character.dream == null)
            {
                List<Card> dream = CardsDeck.instance.GetDeck(CardCategory.Dream);
                _character.dream = dream[UnityEngine.Random.Range(0, dream.Count)];
            }
            dreamImage.sprite = UIManager.instance.GetImageByName(_character.dream.image, UIManager.instance.dreamImages);
            dreamTitle.text = _character.dream.title;
            // The stored price is negative for a cost, so it is negated and joined to the currency
            // with a non-breaking space.
            dreamPrice.text = string.Format("{0:n0}", -_character.dream.price) + "\u00A0" + Localization.units.currency;
            dreamDescription.text = _character.dream.description;
        }
        else
            Debug.Log("_character is null");
    }

    void SetupCardsList()
    {
        GameObject characterObject = characters[characterIndex];
        Player player = characterObject.GetComponent<Player>();

        content.offsetMax = new Vector2(content.offsetMax.x, 0f);

        OutputCategotyView(Localization.StringForKey("balance_common"));

        OutputElementView(Localization.StringForKey("balance_money"), player.money, Localization.units.currency);
        OutputElementView(Localization.StringForKey("balance_cashflow"), player.cashflow, Localization.units.currency);
        OutputElementView(Localization.StringForKey("balance_timeFree"), player.time, Localization.units.time);
        
        foreach(HashSet<Card> deck in player.decks)
        {
            if(deck.Count > 0)
            {
                // The category is the deck's position in player.decks cast to CardCategory, and
                // the enum name serves as the localization key.
                var category = (CardCategory)player.decks.IndexOf(deck);
                OutputCategotyView(Localization.StringForKey(category.ToString()));
                foreach(Card card in deck)
                {
                    // Cards are listed by title only, with no value.
                    OutputElementView(card.title, 0, string.Empty, true);
                }
            }
        }
    }

    void OutputCategotyView(string categoryText)
    {
        GameObject go = Instantiate(categoryView);
        go.GetComponent<Text>().text = categoryText;
        AddViewInContent(go);
    }

    void OutputElementView(string elementText, long value, string unit, bool onlyTitle = false)
    {
        GameObject go = Instantiate(elementView);
        RectTransform rect = go.GetComponent<RectTransform>();
        string fullValue = string.Empty;

        // The row prefab's drag, button and image components are turned off, so here the row only
        // displays text.
        go.GetComponent<Draggable>().enabled = false;
        go.GetComponent<Button>().enabled = false;
        go.GetComponent<Image>().enabled = false;
        rect.GetChild(0).GetComponent<Text>().text = elementText;
        if (!onlyTitle)
            fullValue = string.Format("{0:n0}", value) + "\u00A0" + unit;
        rect.GetChild(1).GetComponent<Text>().text = fullValue;

        AddViewInContent(go);
    }

    void AddViewInContent(GameObject view)
    {
        RectTransform viewRect = view.GetComponent<RectTransform>();
        viewRect.SetParent(content, false);
    }

    public void Close()
    {
        // All character objects are destroyed and the list is emptied, so going back discards
        // every configured player.
        List<GameObject> childList = new List<GameObject>();
        foreach (GameObject character in characters)
        {
            childList.Add(character);
        }
        childList.ForEach(child => Destroy(child));
        characters.Clear();

        Hide();
        UIManager.instance.playersCountView.Show();
    }

    public void NextCharacter()
    {
        // The last character hands the whole list to party setup; earlier ones advance the index
        // and rebuild the screen.
        if (characterIndex == characters.Count - 1) {
			Hide();
			GameManager.instance.SetupParty(characters, null);
        } else {
			characterIndex++;
			Setup();
		}
	}

    public void PrevCharacter()
    {
        if (characterIndex == 0)
            Close();
        else
        {
            characterIndex--;
            Setup();
        }
    }

    void Update()
    {
        // A screen that fades out has been answered and takes no second key.
        if (!isOn) return;
        // Escape closes the dream overlay if it is open and otherwise steps back. Enter confirms
        // the dream, which advances, or opens the overlay first.
        if(Input.GetKeyDown("escape"))
        {
            if(dreamSelection.activeSelf)
            {
                faderDream.FadeOut();
                faderBlack.FadeOut();
            }
            else
                PrevCharacter();
        }
        else if (Input.GetKeyDown(KeyCode.KeypadEnter) ||
            Input.GetKeyDown(KeyCode.Return))
        {
            SoundManager.instance.PlayClick();
            if (dreamSelection.activeSelf)
                DreamSelected(true);
            else
                ShowDream();
        }
    }

    public void ChangeAvatar(bool prev)
    {
        List<Sprite> avatars = UIManager.instance.avatars;
        Sprite currentSprite = UIManager.instance.GetImageByName(_character.avatarName,avatars);
        int index = avatars.IndexOf(currentSprite);
        // Steps one sprite forward or back with wraparound. If the current avatar is not in the
        // list, IndexOf gives -1, so forward lands on 0 and back wraps to the last.
        index = index + (!prev ? 1 : -1);
        if(index >= avatars.Count)
            index = 0;
        else if(index < 0)
            index = avatars.Count - 1;
        
        _character.avatarName = avatars[index].name;
        UpdateUI();
    }

    public void ChangeCharacter(bool prev)
    {
        List<CharacterCard> characterCards = CardsDeck.instance.characterCards;
        // Wraps around the template list; e.g. stepping back from -1 gives -2, which wraps to the
        // last index.
        characterIndexInDeck = characterIndexInDeck + (!prev ? 1 : -1);
        if(characterIndexInDeck >= characterCards.Count)
            characterIndexInDeck = 0;
        else if(characterIndexInDeck < 0)
            characterIndexInDeck = characterCards.Count - 1;
        
        _character.SetupFromCharacterCard(characterCards[characterIndexInDeck]);
        Setup();
    }

    public void ShowDream()
    {
        faderDream.FadeIn();
        faderBlack.FadeIn();
        UpdateDreamUI();
    }

    public void DreamSelected(bool selected)
    {
        faderDream.FadeOut();
        faderBlack.FadeOut();
        if(selected)
            NextCharacter();
    }

    public void ChangeDream(bool prev)
    {
        List<Card> dreams = CardsDeck.instance.GetDeck(CardCategory.Dream);
        // Same wraparound stepping as the avatar, here through the dream deck.
        int index = dreams.IndexOf(_character.dream);
        index = index + (!prev ? 1 : -1);
        if(index >= dreams.Count)
            index = 0;
        else if(index < 0)
            index = dreams.Count - 1;
        
        _character.dream = dreams[index];
        UpdateDreamUI();
    }

    public void UpdatePlayerName()
    {
        // The typed name goes both to the player and to the Text on its title label.
        string name = nameField.text;
        _character.title = name;
        _character.titleLabel.GetComponent<Text>().text = name;
    }

    public void RandomizeCharacter()
    {
        GameObject characterObject = characters[characterIndex];
        this._character = characterObject.GetComponent<Player>();

        List<CharacterCard> characterCards = CardsDeck.instance.characterCards;
        int randomCharacterIndex = UnityEngine.Random.Range(0, characterCards.Count);
        // Rerolls while the pick equals the current template, unless only one template exists.
        // With several templates, the result therefore always differs from the last one applied.
        while (randomCharacterIndex == characterIndexInDeck && characterCards.Count > 1)
            randomCharacterIndex = UnityEngine.Random.Range(0, characterCards.Count);
        characterIndexInDeck = randomCharacterIndex;

        this._character.SetupFromCharacterCard(characterCards[randomCharacterIndex]);
        Setup();
    }

}
