using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's log panel: one line per event, the newest at the bottom.
/// </summary>
public class LogManager : MonoBehaviour {

    public static LogManager instance;

    public FadeInOut fader;

    /// <summary>
    /// Holds the whole log, one entry per line.
    /// </summary>
    public Text text;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Adds an entry with its @ placeholders filled from vars and from the current player.
    /// </summary>
    public void Message(string message, Dictionary<string, string> vars = null) {
        string line = Helpers.StringWithVars(message, vars);
        text.text = string.IsNullOrEmpty(text.text) ? line : text.text + "\n" + line;
    }

    public void Clear() {
        text.text = string.Empty;
    }

    public void Show() {
        fader.FadeIn();
    }

    public void Hide() {
        fader.FadeOut();
    }
}
