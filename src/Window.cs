/*
 * A pointer press on this object asks UIManager.instance to activate it as a view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Window : MonoBehaviour, IPointerDownHandler {
    public void OnPointerDown(PointerEventData eventData) {
        UIManager.instance.ActivateView(this.gameObject);
    }
}
