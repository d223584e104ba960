/*
 * Yes/No dialog that shows a title and text and reports the answer through the callback given to
 * Show; it is answered by its buttons or by the Escape and Enter keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogYesNo : MonoBehaviour
{
    [SerializeField]
    Text title = null;
    [SerializeField]
    Text text = null;

    /// <summary>
    /// Holds the callback from the latest Show; No invokes it with false and Yes with true.
    /// </summary>
    public delegate void Callback (bool response);
    public Callback callback;

    public FadeInOut fader;

    public bool isOn {
        get {
            return isActiveAndEnabled && !fader.isFadingOut;
        }
    }
    
    public void Show(string _title, string _text, Callback _callback)
    {
        Setup(_title, _text, _callback);
        fader.FadeIn();
        UIManager.instance.ActivateView(gameObject);
    }

    public void Hide()
    {
        fader.FadeOut();
    }

    void Setup(string _title, string _text, Callback _callback)
    {
        title.text = _title;
        text.text = _text;
        callback = _callback;
    }

    public void No()
    {
        // The dialog starts fading out before the callback runs, so isOn is already false if the
        // callback checks it.
        Hide();
        callback(false);
    }

    public void Yes()
    {
        Hide();
        callback(true);
    }

    void Update()
    {
        // Escape counts as No and Enter as Yes, but only while the dialog is on: once answered it
        // fades out and takes no second answer.
        if (!isOn) return;
        if (Input.GetKeyDown("escape")) {
            SoundManager.instance.PlayClick();
            No();
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
            SoundManager.instance.PlayClick();
            Yes();
        }
    }
}
