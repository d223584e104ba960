/*
 * Shows the end-of-game screen: a win or defeat title and text, a list of player stats and a graph
 * of the selected stat. Show fills the screen through Setup, fades it in and moves the shared
 * balance view next to it. GoToMenu hides the screen, returns the balance view under the log
 * view's parent, and then either removes the current player or resets the game. Setup builds two
 * parallel lists of titles and history series, and the index into them is what each row's button
 * passes to ListItemSelected, which draws the graph and highlights that row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameOverView : MonoBehaviour {

    public FadeInOut fader;

    [SerializeField] Text title;
    [SerializeField] Text description;
    [SerializeField] Text graphTitle;
    [SerializeField] RectTransform listContent;
    [SerializeField] GameObject rowPrefab;
    [SerializeField] GraphView graph;

    /// <summary>
    /// Holds one history series per row, each a List&lt;long&gt; or a List&lt;int&gt;, in the same
    /// order as listTitles; ListItemSelected casts each one back by its index.
    /// </summary>
    ArrayList listData = new ArrayList();
    List<string> listTitles = new List<string>();

    /// <summary>
    /// True while the view is active and not fading out, so a view that is on its way out already
    /// counts as off.
    /// </summary>
    public bool isOn {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }

    public void Show(bool win) {

        Setup(win);
        fader.FadeIn();

        // move balance data for rating menu

        UIManager.instance.balanceView.transform.SetParent(transform.parent);
        // As the first sibling, the balance view is drawn before, and so under, the other children
        // of that parent.
        UIManager.instance.balanceView.transform.SetAsFirstSibling();

        // sound

        SoundManager.instance.StopEnvironment();
    }


    public void Hide() {
        fader.FadeOut();
    }

    void Clear() {
        List<GameObject> children = new List<GameObject>();
        foreach (RectTransform child in listContent) children.Add(child.gameObject);
        // Children are collected first and destroyed afterwards so the transform is not changed
        // while it is being iterated. They leave the list at once, before the new rows are looked
        // up by their index in the same frame.
        listContent.DetachChildren();
        children.ForEach(child => GameObject.Destroy(child));
    }

    public void Setup(bool win) {

        // clean up

        Clear();

        // setup title, description

        var vars = new Dictionary<string, string>() {
            {"dream", Player.currentPlayer.dream.title},
            {"time", Player.currentPlayer.yearsPassedToString},
            {"result", win ? Localization.StringForKey("gameover_win") : Localization.StringForKey("gameover_fail")},
        };

        // The title has no placeholders, so no variables are passed.
        title.text = Helpers.StringWithVars(Localization.StringForKey(win ? "gameover_winTitle" : "gameover_failTitle"), null);
        description.text = string.Empty;
        // Money winners get an extra first line ahead of the win or defeat text.
        if (Player.currentPlayer.isWinnerMoney) description.text += Localization.StringForKey("gameover_money") + "\n";
        description.text += win ? Helpers.StringWithVars(Localization.StringForKey("gameoverWin_text"), vars)
                                : Helpers.StringWithVars(Localization.StringForKey("gameoverDefeat_text"), vars);

        // setup stat list


        // compile data
    
        Player.currentPlayer.MakeSnapForHistory();

        // Both lists are cleared together so that index i names the same stat in each.
        listTitles.Clear();
        listData.Clear();

        listTitles.Add(Localization.StringForKey("balance_moneyShort"));
        listData.Add(Player.currentPlayer.history.money);

        listTitles.Add(Localization.StringForKey("balance_income"));
        listData.Add(Player.currentPlayer.history.income);

        listTitles.Add(Localization.StringForKey("balance_expense"));
        // The expense series goes through Helpers.InvertedIntList rather than being stored as
        // history holds it.
        listData.Add(Helpers.InvertedIntList(Player.currentPlayer.history.expense));

        listTitles.Add(Localization.StringForKey("balance_active"));
        listData.Add(Player.currentPlayer.history.active);

        listTitles.Add(Localization.StringForKey("balance_passive"));
        listData.Add(Player.currentPlayer.history.passive);

        listTitles.Add(Localization.StringForKey("balance_time"));
        listData.Add(Player.currentPlayer.history.time);

        for (int i = 0; i < listTitles.Count; i++) {
            var row = Instantiate(rowPrefab).GetComponent<RectTransform>();
            row.SetParent(listContent, false);
            row.transform.GetChild(0).GetComponent<Text>().text = listTitles[i];

            // Each pass makes its own copy so every listener keeps its own row index; a for loop's
            // variable is shared by all closures and would end at listTitles.Count.
            int _i = i;
            row.GetComponent<Button>().onClick.AddListener(() => ListItemSelected(_i));
        }

        // Selects the first stat, money, so the graph is filled as soon as the screen opens. This
        // relies on Clear having detached the old rows, so that child 0 is a new row.
        ListItemSelected(0);

        // sound
        if (win) SoundManager.instance.PlayWinMusic();
        else SoundManager.instance.PlayFailMusic();
    }

    public void ListItemSelected(int itemIndex) {

        List<long> points;

        try {
            // A series that is not a List<long> throws InvalidCastException here and is then read
            // as a List<int> and widened to long.
            points = (List<long>)listData[itemIndex];
        }
        catch {
            var intData = (List<int>)listData[itemIndex];
            points = intData.Select<int, long>(i => i).ToList();
        }

        // body

        if (listData[itemIndex] == Player.currentPlayer.history.time) {
            // This is a reference comparison, so only the time series object itself passes true as
            // the last argument. The X step count equals the number of points, with 10 Y steps.
            graph.Setup(points, false, points.Count, 10, true);
        } else {
            graph.Setup(points, false, points.Count, 10, false);
        }

        graphTitle.text = listTitles[itemIndex];

        // highlight

        foreach (RectTransform row in listContent) {

            var button = row.gameObject.GetComponent<Button>();
            var colors = button.colors;

            // Only the selected row keeps a visible normal colour; every other row gets alpha 0.
            if (listContent.GetChild(itemIndex) == row) {
                colors.normalColor = new Color(255, 255, 255, 255);
            } else {
                colors.normalColor = new Color(255, 255, 255, 0);
            }

            button.colors = colors;
        }
    }

    public void GoToMenu() {
        Hide();

        // back balance data

        UIManager.instance.balanceView.transform.SetParent(UIManager.instance.logView.transform.parent);

        // reset game

        if (GameManager.instance.nextRealPlayer != null) {
            // When another real player is waiting, only the current player is kicked and the menu
            // is hidden rather than shown.
            GameManager.instance.KickPlayer(Player.currentPlayer);
            UIManager.instance.HideMenu();
        } else {
            // With no real player left, the whole party is reset and the main menu comes back.
            GameManager.instance.ResetParty();
            UIManager.instance.HideHUD();
            UIManager.instance.ShowMenu();
        }

        // sound
        if (SoundManager.instance.gameOverMusic) SoundManager.instance.PlayRandomSong();
    }
}
