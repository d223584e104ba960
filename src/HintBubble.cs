/*
 * Shows one shared tooltip bubble for the UI element under the pointer. Each hint fills the shared
 * texts on pointer enter; a timer shared by all hints, advanced once per frame, fades the bubble
 * in after delay seconds of hovering and keeps it beside the pointer within the screen. Leaving or
 * pressing fades it out. The static rect, texts and fader must be set before any pointer event
 * reaches a hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HintBubble : MonoBehaviour {

    public static RectTransform bubbleRect;
    public static Text titleText;
    public static Text descriptionText;
    public static bool hover;
    // The hint that the pointer entered last, and the frame in which the timer last moved.
    static HintBubble current;
    static int timerFrame;
    public static float timer;
    public static float delay = 2f;
    public static FadeInOut fader;
    public string title;
    public string description;
    private EventTrigger trigger;

    /// <summary>
    /// A bubble fading out counts as off, so hovering again fades it back in.
    /// </summary>
    public static bool isOn
    {
        get
        {
            return bubbleRect.gameObject.activeSelf && !fader.isFadingOut;
        }
    }

    /// <summary>
    /// A pointer press uses the exit handler, so clicking hides the bubble.
    /// </summary>
    void Awake()
    {
        trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entryMouseEnter = new EventTrigger.Entry();
        entryMouseEnter.eventID = EventTriggerType.PointerEnter;
        entryMouseEnter.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callbackPointerEnter = new UnityEngine.Events.UnityAction<BaseEventData>(OnMouseEnter);
        entryMouseEnter.callback.AddListener(callbackPointerEnter);
        trigger.triggers.Add(entryMouseEnter);

        EventTrigger.Entry entryMouseExit = new EventTrigger.Entry();
        entryMouseExit.eventID = EventTriggerType.PointerExit;
        entryMouseExit.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callbackPointerExit = new UnityEngine.Events.UnityAction<BaseEventData>(OnMouseExit);
        entryMouseExit.callback.AddListener(callbackPointerExit);
        trigger.triggers.Add(entryMouseExit);

        EventTrigger.Entry entryMousePress = new EventTrigger.Entry();
        entryMousePress.eventID = EventTriggerType.PointerDown;
        entryMousePress.callback = new EventTrigger.TriggerEvent();
        entryMousePress.callback.AddListener(callbackPointerExit);
        trigger.triggers.Add(entryMousePress);
    }

    /// <summary>
    /// A text of two or more characters starting with "#" is a localization key minus the "#"; a
    /// lone "#" shows as is. Empty texts hide their label.
    /// </summary>
    void OnMouseEnter(BaseEventData baseEvent)
    {
        hover = true;
        current = this;
        if (title.Length > 1 && title.Substring(0, 1) == "#")
        {
            titleText.text = Localization.StringForKey(title.Substring(1));
        }
        else
        {
            titleText.text = title;
        }
        
        if (description.Length > 1 && description.Substring(0, 1) == "#")
        {
            descriptionText.text = Localization.StringForKey(description.Substring(1));
        }
        else
        {
            descriptionText.text = description;
        }
        
        titleText.gameObject.SetActive(titleText.text.Length > 0);
        descriptionText.gameObject.SetActive(descriptionText.text.Length > 0);
    }

    void OnMouseExit(BaseEventData baseEvent)
    {
        hover = false;
        fader.FadeOut();
    }

    /// <summary>
    /// Near the bottom (within two heights) the bubble moves up by its height, else down by half;
    /// near the right edge (within two widths) it moves left by its width, else 32 units right.
    /// </summary>
    Vector2 OffSetBound(Vector2 pos)
    {
        float width, height;
        width = bubbleRect.rect.width;
        height = bubbleRect.rect.height;

        if (Input.mousePosition.y - height * 2 < 0)
        {
            pos.y += height;
        }
        else
        {
            pos.y -= height / 2;
        }

        if (Input.mousePosition.x + width * 2 > Screen.width)
        {            
            pos.x -= width;
        }
        else
        {
            pos.x += 32;
        }

        return pos;
    }

	void Update () {

        // Every hint runs this, but the shared timer moves once a frame.
        if (timerFrame == Time.frameCount) return;
        timerFrame = Time.frameCount;
        if (hover)
        {
            if (timer < delay)
            {
                timer += Time.deltaTime;
                timer = Mathf.Clamp(timer, 0, delay);
            }
            else
            {
                if (!isOn)
                {
                    fader.FadeIn();
                }

                Vector2 pos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(UIManager.instance.canvas.transform as RectTransform, Input.mousePosition, UIManager.instance.canvas.worldCamera, out pos);
                pos = OffSetBound(pos);

                // Limits are in canvas units (screen size over UIManager.scale) with a 5-unit
                // margin; subtracting the width and adding the height treats pos as the bubble's
                // top-left corner.
                float x1 = (-Screen.width / 2 / UIManager.scale) + 5;
                float x2 = (Screen.width / 2 / UIManager.scale) - (bubbleRect.rect.width + 5);
                pos.x = Mathf.Clamp(pos.x, x1, x2);

                float y1 = (-Screen.height / 2 / UIManager.scale) + (bubbleRect.rect.height + 5);
                float y2 = (Screen.height / 2 / UIManager.scale) - (5);
                pos.y = Mathf.Clamp(pos.y, y1, y2);


                bubbleRect.position = UIManager.instance.canvas.transform.TransformPoint(pos);
                
                
            }
            
        }
        else if (timer > 0)
        {
            // Leaving does not reset the timer: after 2 s of hovering and 0.5 s away it is 1.5, so
            // the next hint shows after 0.5 s.
            timer -= Time.deltaTime;
            timer = Mathf.Clamp(timer, 0, delay);
        }
	}

    /// <summary>
    /// Acts only for the hint entered last, hiding the bubble at once without a fade; disabling
    /// another hint leaves it alone.
    /// </summary>
    void OnDisable()
    {
        if (hover && current == this)
        {
            hover = false;
            bubbleRect.gameObject.SetActive(false);
        }
    }
}
