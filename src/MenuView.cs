/*
 * Runs the pause and main menu: each button handler hides the menu or opens another view through
 * UIManager, and a no answer to a yes/no question reopens the menu. Which buttons show depends on
 * GameManager's state, read again each time the menu is shown, and Escape acts as Continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuView : MonoBehaviour
{
    #region Серилизация полей
    [SerializeField]
    private Button saveButton;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button _sendReportButton;
    public FadeInOut fader;
    #endregion

    #region Открытое Свойство
    public bool isOn
    {
        // Counts as off as soon as a fade-out starts, not only once the object is disabled.
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }
    #endregion

    #region Публичные методы Show/Hide
    public void Show()
    {
        fader.FadeIn();
        // Setup runs on each Show so the buttons follow the game state at that moment.
        Setup();
    }
    public void Hide()
    {
        fader.FadeOut();
    }
    #endregion

    #region Настройка внешнего вида
    private void Setup()
    {
        //Кнопка Сохранить доступна после начала игры
        saveButton.gameObject.SetActive(GameManager.instance.state != GameState.NoGame);
        // Saving is visible once a game exists but can be pressed only while the game is Waiting,
        // so it is greyed out in a state such as Moving.
        saveButton.interactable = GameManager.instance.state == GameState.Waiting;
        //Кнопка Продолжить скрыта в начале игры
        continueButton.gameObject.SetActive(GameManager.instance.state != GameState.NoGame);
        //Кнопка Отправить отчет скрыта в начале игры
        _sendReportButton.gameObject.SetActive(GameManager.instance.state != GameState.NoGame);
    }
    #endregion

    #region Общий срабатывающий метод
    //"Escape" - "Продолжить"
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is read every frame the menu is active; in NoGame ContinueGame returns early,
            // so the start menu stays open.
            ContinueGame();
        }
    }
    #endregion

    #region Обработчики событий при нажатии кнопок
    //См. Update() - "Escape"
    public void ContinueGame()
    {
        //Нельзя продолжить игру, пока не начнется сама игра
        if (GameManager.instance.state == GameState.NoGame)
        {
            return;
        }
        //Скрываем меню паузы
        UIManager.instance.HideMenu();
    }
    public void NewGame()
    {
        //сбросим данные
        AIDecision.InstantiateNewGame();
        // The menu is hidden before either branch, so the dialog or the player-count screen takes
        // its place.
        Hide();
        if (GameManager.instance.state != GameState.NoGame)
        {
            // A running game asks for confirmation first; with no game the player-count screen
            // opens at once.
            UIManager.instance.ShowDialogYesNo(Localization.StringForKey("question_newGameTitle"), Localization.StringForKey("question_newGameText"), NewGameResponse);
        }
        else
        {
            UIManager.instance.playersCountView.Show();
        }
    }
    public void NewGameResponse(bool response)
    {
        if (response)
        {
            //Показываем экран выбора количества игроков, открытый из меню
            UIManager.instance.playersCountView.Show();
        }
        else
        {
            //возвращаемся в меню
            Show();
        }
    }
    public void SaveGame()
    {
        //Вызываем сохранение
        SaveLoad.SaveGame();
        // After saving, ContinueGame closes the menu and returns to play.
        ContinueGame();
    }
    public void LoadGame()
    {
        Hide();
        UIManager.instance.loadGameView.Show();
    }
    public void Settings()
    {
        Hide();
        UIManager.instance.settingsView.Show();
    }
    public void Wikipedia(string url)
    {
        Application.OpenURL(url);
    }
    public void SendReport()
    {
        UIManager.instance.HideMenu();
        // The menu closes before the question, and a no answer only closes the dialog without
        // reopening the menu.
        UIManager.instance.ShowDialogYesNo(Localization.StringForKey("question_sendReportTitle"), Localization.StringForKey("question_sendReportText"),
            response => { if (response) { Assets.Scripts.Utils.IssueReporter.SendReport(); } });

    }
    public void QuitGame()
    {
        //Спрашиваем о завершении игры
        Hide();
        // The question text differs when a game is running, so the player is warned about leaving
        // it.
        UIManager.instance.ShowDialogYesNo(Localization.StringForKey("question_quitTitle"), Localization.StringForKey(GameManager.instance.state == GameState.NoGame ? "question_quitText" : "question_quitTextInGame"), QuitGameResponse);
    }
    public void QuitGameResponse(bool response)
    {
        if (response)
        {
            //Игра закрывается
            Application.Quit();
        }
        else
        {
            Show();
        }
    }
    #endregion
}
