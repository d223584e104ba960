using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Names the player whose turn begins, then fades away by itself.
/// </summary>
public class TurnMessageView : MonoBehaviour {

    public FadeInOut fader;

    [SerializeField]
    private Text title;

    // Seconds the message stays before it fades out.
    const float showTime = 1.5f;

    public void Show(string titleString) {
        title.text = titleString;
        fader.FadeIn();
        // A new turn message restarts the wait of the previous one.
        CancelInvoke();
        Invoke("Hide", showTime);
    }

    public void Hide() {
        fader.FadeOut();
    }
}
