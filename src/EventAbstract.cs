/*
 * Base for cell events: Start registers it on its BoardCell; subclasses supply activation and card
 * preparation.
 */
using UnityEngine;

public abstract class EventAbstract : MonoBehaviour
{
    public virtual void Start()
	{
        this.GetComponent<BoardCell>().eventScript = this; 
    }

    public abstract void ActivateEvent();
    public abstract void PrepareCards();

}
