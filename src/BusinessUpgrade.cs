/*
 * Stores one business upgrade as numeric values, a lowercased need string and a list of delayed
 * events, and can produce an independent copy of itself.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BusinessUpgrade
{
    public int price;
    public int time;
    public int income;
    public int delay;
    string _need = string.Empty;
    public List<DelayedEvent> delayed = new List<DelayedEvent>();

    public string need
    {
        get { return this._need; }
        set { this._need = value.ToLower(); }
    }

    /// <summary>
    /// MemberwiseClone would share the delayed list, so it is replaced with a new list of per-event
    /// copies.
    /// </summary>
    public BusinessUpgrade DeepCopy()
    {
        BusinessUpgrade businessUpgrade = base.MemberwiseClone() as BusinessUpgrade;
        businessUpgrade.delayed = new List<DelayedEvent>();
        foreach (DelayedEvent delayedEvent in delayed)
        {
            businessUpgrade.delayed.Add(delayedEvent.DeepCopy());
        }
        return businessUpgrade;
    }
}
