/*
 * Sets the UI cursor state as the mouse enters, presses, releases or leaves this object, using the
 * two serialized states and returning to default on exit and release.
 */
using UnityEngine;

public class CustomCursor : MonoBehaviour {
    
    public CursorState hoverState;
    public CursorState pressedState;

    public void OnMouseEnter()
    {
        UIManager.instance.SetCursorState(hoverState);
    }
    public void OnMouseExit()
    {
        UIManager.instance.SetCursorState(CursorState.Default);
    }
    public void OnMouseDown()
    {
        UIManager.instance.SetCursorState(pressedState);
    }
    public void OnMouseUp()
    {
        UIManager.instance.SetCursorState(CursorState.Default);
    }
}
