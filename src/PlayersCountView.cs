/*
 * Lets the user choose a human, a bot or nobody for each of up to SettingsManager.maxPlayers seats
 * before a new game. Start builds one button per seat by cloning the first one, two parallel lists
 * keep each button and its choice at the same index, and clicks cycle that choice. Next builds the
 * players from the lists, while Back and Escape return to the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class PlayersCountView : MonoBehaviour
{
    #region Поля
    public GameObject playerButtonOne;
    public FadeInOut fader;
    #endregion

    #region Приватные коллекции
    private List<GameObject> playerButtons = new List<GameObject>();
    private List<PlayerButtonChoice> playerTypes = new List<PlayerButtonChoice>();
    #endregion

    #region Выбор типа игрока на кнопке
    /// <summary>
    /// Empty seats are skipped when players are built, and Human and Bot seats each become a
    /// player.
    /// </summary>
    private enum PlayerButtonChoice
    {
        Empty = 0,
        Human = 1,
        Bot = 2,
    }
    #endregion

    #region Открытое свойство
    public bool isOn
    {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }
	#endregion

	#region Публичные методы Show/Hide
	public void Show()
	{
		fader.FadeIn();
	}
	public void Hide()
	{
		fader.FadeOut();
	}
	#endregion

	#region Настройка начального экрана
	// Первая кнопка - Человек, для других игроков/ботов добавляются пустые кнопки
	void Start()
    {
        // The first seat starts as Human and takes index 0 in both lists.
        playerButtons.Add(playerButtonOne);
        playerButtonOne.GetComponentInChildren<Text>().text = Localization.StringForKey("human");
        playerTypes.Add(PlayerButtonChoice.Human);
        for (int i = 1; i < SettingsManager.maxPlayers; i++)
        {
            var newPlayerButton = Instantiate(playerButtonOne);
            newPlayerButton.transform.SetParent(playerButtonOne.transform.parent, false);
            // The loop variable is copied because a C# for loop shares one variable across
            // iterations; capturing i itself would make every clone report maxPlayers.
            int _buttonIndex = i;
            newPlayerButton.GetComponent<Button>().onClick.AddListener(
                delegate { ClickOnPlayerButton(_buttonIndex); });
            newPlayerButton.GetComponentInChildren<Text>().text = string.Empty;
            playerButtons.Add(newPlayerButton);
            playerTypes.Add(PlayerButtonChoice.Empty);
        }
        playerTypes[0] = PlayerButtonChoice.Human;
    }
    #endregion

    #region Обработчики событий при нажатии кнопок
    public void ClickOnPlayerButton(int buttonIndex)
    {
        // Each click moves the seat one step through Empty, Human, Bot and back to Empty, e.g.
        // three clicks on an empty seat leave it empty again.
        var text = playerButtons[buttonIndex].GetComponentInChildren<Text>();
        // Кнопка на которую нажали, была пустой, поэтому будет добавлен новый игрок = Человек
        if (playerTypes[buttonIndex] == PlayerButtonChoice.Empty)
        {
            playerTypes[buttonIndex] = PlayerButtonChoice.Human;
            text.text = Localization.StringForKey("human");
        }
        else if (playerTypes[buttonIndex] == PlayerButtonChoice.Human)
        {
            playerTypes[buttonIndex] = PlayerButtonChoice.Bot;
            text.text = Localization.StringForKey("bot");
        }
        else//иначе это был Бот, кнопка становится пустой
        {
            playerTypes[buttonIndex] = PlayerButtonChoice.Empty;
            text.text = string.Empty;
        }
    }
    public void Back()
    {
        Hide();
        //Возвращаемся к основному меню
        UIManager.instance.ShowMenu();
    }
    #endregion

    #region Общий срабатывающий метод
    //Обработчик события: "Escape" (назад) и "Enter" - "Вперед"
    void Update()
    {
        // A screen that fades out has been answered and takes no second key.
        if (!isOn) return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes back and Enter acts as Next, playing the click sound that a button press
            // would.
            Back();
        }
        else if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            SoundManager.instance.PlayClick();
            ClickOnNextButton();
        }
    }
    #endregion
}
