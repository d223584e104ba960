/*
 * Shows the market's lots as a list of rows, one per lot that is not in transit. Show fades the
 * view in, makes it the active view and fills it. Setup can also rebuild the list while the view
 * is off if inBackground is passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketView : MonoBehaviour {

    public FadeInOut fader;
    
    [SerializeField] RectTransform content;
    [SerializeField] GameObject rowPrefab;

    public bool isOn {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }

    public void Show() {
        fader.FadeIn();
        UIManager.instance.ActivateView(gameObject);
        Setup();
    }

    public void Hide() {
        fader.FadeOut();
    }

    public void Setup(bool inBackground = false) {

        // Skips the rebuild while the view is off, unless asked to run in the background.
        if (!isOn && !inBackground) return;

        List<GameObject> children = new List<GameObject>();
        foreach (RectTransform child in content) children.Add(child.gameObject);
        children.ForEach(child => GameObject.Destroy(child));

        foreach(MarketLot lot in Marketplace.instance.lots) {

            if (lot.onTransit) continue;

            var rowObject = Instantiate(rowPrefab);
            var row = rowObject.GetComponent<MarketRow>();
            row.Setup(lot);
            rowObject.transform.SetParent(content, false);
        }

        // Sets the content's top offset back to 0 after rebuilding.
        content.offsetMax = new Vector2(content.offsetMax.x, 0);
    }
}
