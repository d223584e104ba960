/*
 * Gives buttons a pressed look: pointer down plays a click and moves each child RectTransform two
 * units along y, and pointer up moves them back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonPressing : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    RectTransform content;
    Button button;

    [SerializeField]
    private bool pressContentDown = true;

    void Awake()
    {
        content = gameObject.GetComponent<RectTransform>();
        button = gameObject.GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData data)
    {
        // A missing Button component counts as interactable; the shifts cancel only if press and
        // release both pass this check.
        if (button != null && !button.interactable) return;
        SoundManager.instance.PlayClick();
        if (pressContentDown)
            foreach (RectTransform t in content)
            {
                // Iterating a RectTransform visits direct children only; both offsets move
                // together, so each child's size is unchanged.
                t.offsetMax = new Vector2(t.offsetMax.x, t.offsetMax.y + 2);
                t.offsetMin = new Vector2(t.offsetMin.x, t.offsetMin.y + 2);
            }
    }
    public void OnPointerUp(PointerEventData data)
    {
        if (button != null && !button.interactable) return;
        if (pressContentDown)
            foreach (RectTransform t in content)
            {
                t.offsetMax = new Vector2(t.offsetMax.x, t.offsetMax.y - 2);
                t.offsetMin = new Vector2(t.offsetMin.x, t.offsetMin.y - 2);
            }
    }

}
