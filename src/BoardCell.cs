/*
 * Fades a sprite cell's light in or out. Start makes the cell fully transparent, TurnLight picks
 * an alpha target of 0 or 1, and Update moves the material colour toward it each frame.
 * ActivateCellEvent passes the call on to the attached event script.
 */
using UnityEngine;

public class BoardCell : MonoBehaviour
{
    [HideInInspector]
    public EventAbstract eventScript;

    SpriteRenderer p_spriteRenderer;
    Color targetColor;
    bool crossFading;
    public float speed = 10f;

    void Start()
    {
        p_spriteRenderer = GetComponent<SpriteRenderer>();
        // Keeps the material's own RGB, so toggling the light changes only alpha.
        targetColor = p_spriteRenderer.material.color;
        Color col = targetColor;
        col.a = 0;
        targetColor = col;

        p_spriteRenderer.material.color = targetColor;
    }

    void Update()
    {
        if (crossFading)
        {
            // Lerping from the current colour by deltaTime*speed covers a fixed share of the
            // remaining gap each frame, so the fade slows as it nears the target.
            p_spriteRenderer.material.color = Color.Lerp(p_spriteRenderer.material.color, targetColor, Time.deltaTime * speed);

            if (p_spriteRenderer.material.color == targetColor)
            {
                crossFading = false;
            }
        }
    }

    public void TurnLight(bool turnOn)
    {

        if (turnOn)
        {
            targetColor.a = 1f;
        }
        else
        {
            targetColor.a = 0f;
        }

        crossFading = true;
    }

    public void ActivateCellEvent()
    {
        eventScript.ActivateEvent();
    }
}
