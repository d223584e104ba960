/*
 * Lists saved games and lets the player load or delete one. Each row's button passes its save
 * index to RowSelected. The delete button stores that index in rowSelected before the yes/no
 * dialog answers DeleteConfirmResponse. Both confirmation callbacks read rowSelected rather than
 * taking an index. After a delete, or a declined load, the list is rebuilt through Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class LoadGameView : MonoBehaviour {

    [SerializeField] GameObject saveItemPrefab;
    [SerializeField] RectTransform content;
    public FadeInOut fader;

    /// <summary>
    /// Index into SaveLoad.savedGames of the row last acted on, read later by the dialog callbacks.
    /// </summary>
    int rowSelected;

    public bool isOn {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }

    void Clear() {
        List<GameObject> children = new List<GameObject>();
        foreach (RectTransform child in content) children.Add(child.gameObject);
        children.ForEach(child => GameObject.Destroy(child));

        // Sets the content's top offset back to 0 before the rows are rebuilt.
        content.offsetMax = new Vector2(content.offsetMax.x, 0);
    }

    public void Show() {
        fader.FadeIn();
        Setup();
    }

    public void Hide() {
        fader.FadeOut();
    }

    public void Setup() {

        Clear();

        foreach (SavedGame savedGame in SaveLoad.savedGames) {

            // row create

            var row = Instantiate(saveItemPrefab).GetComponent<RectTransform>();
            row.SetParent(content, false);
            row.GetComponentInChildren<Text>().text = savedGame.title;

            // row select

            int index = SaveLoad.savedGames.IndexOf(savedGame);
            row.GetComponent<Button>().onClick.AddListener(() => RowSelected(index));

            // delete button

            Button deleteButton = row.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteButton.onClick.AddListener(
                () => UIManager.instance.ShowDialogYesNo(Localization.StringForKey("question_deleteLoadTitle"),
                                                         Localization.StringForKey("question_deleteLoadText"),
                                                         DeleteConfirmResponse));
            // Records which save the delete dialog is about, so that DeleteConfirmResponse removes
            // that one.
            deleteButton.onClick.AddListener(() => rowSelected = index);
        }
    }


    public void RowSelected(int index) {
        rowSelected = index;
        Hide();

        // From the main menu a load starts at once; during a game the player must confirm first.
        if (GameManager.instance.state == GameState.Menu) LoadConfirmResponse(true);
        else
            UIManager.instance.ShowDialogYesNo(Localization.StringForKey("question_loadTitle"), 
                                               Localization.StringForKey("question_loadText"), 
                                               LoadConfirmResponse);
    }

    public void DeleteConfirmResponse(bool response) {
        if (response) SaveLoad.ResetSelectedSaves(rowSelected);
        // The list is shown and rebuilt whether or not the save was deleted.
        Show();
    }

    public void LoadConfirmResponse(bool response) {
        // Declining reopens the list, which RowSelected has already hidden.
        if (response) SaveLoad.LoadGame(SaveLoad.savedGames[rowSelected]);
        else Show();
    }

    public void Cancel() {
        Hide();
        UIManager.instance.ShowMenu();
    }

    void Update() {
        // Escape closes the list and returns to the menu.
        if (Input.GetKeyDown("escape")) Cancel();
    }
}
