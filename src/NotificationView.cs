/*
 * Shows a modal message with a header and text; OK or Enter hides it, lets UIManager recompute its
 * state and raises GameManager's checkQueue flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationView : MonoBehaviour
{
    #region Серилизация полей
    [SerializeField]
    private Text header;
    [SerializeField]
    private Text text;
    public FadeInOut fader;
    #endregion

    #region Открытое свойство
    public bool isOn
    {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }
    #endregion

    #region Общие методы Show/Hide
    public void Show(string headerString, string textString)
    {
        fader.FadeIn();
        UIManager.instance.ActivateView(gameObject);
        Setup(headerString, textString);
    }
    public void Hide()
    {
        fader.FadeOut();
    }
    #endregion

    #region Настройка внешнего вида
    private void Setup(string headerString, string textString)
    {
        header.text = headerString;
        text.text = textString;
    }
    #endregion

    #region Обработчик закрытия уведомления: "Ok"
    //См. также: Update "Enter" и "NumEnter"
    public void Done()
    {
        Hide();
        UIManager.instance.UpdateState();
        // The flag is set last, after the view has started hiding and UIManager has updated its
        // state.
        GameManager.instance.checkQueue = true;
    }
    #endregion

    #region Обработчик одного срабатывающего метода
    //"Enter" - ОК
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            // Enter and keypad Enter play the click sound and close the notification the same way
            // the OK button does.
            SoundManager.instance.PlayClick();
            Done();
        }
    }
    #endregion
}
