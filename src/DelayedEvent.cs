/*
 * Holds the values that Card.UpdateForDelayed applies to a card, namely income, time, both
 * bonuses, targets and an appended give, along with a delay count, price, stock trend, chance and
 * localized notification and log texts. Card.delay reads the delay of the first event in a card's
 * list. Rule strings are lowercased on assignment, and missing localized texts read as empty
 * strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DelayedEvent
{
    public int delay;
    public int income;
    public int time;
    public float bonusBusiness;
    public float bonusSalary;
    public int price;
    public StockTrend trend;
    public float trendFactor;
    public float chance = 1;
    string _targets = string.Empty;
    string _give = string.Empty;
    string _remove = string.Empty;
    Dictionary<string, string> _notification = new Dictionary<string, string>();
    Dictionary<string, string> _log = new Dictionary<string, string>();

    public string targets
    {
        get { return _targets; }
        set { _targets = value.ToLower(); }
    }

    public string give {
        get { return this._give; }
        set { this._give = value.ToLower(); }
    }
    public string remove {
        get { return this._remove; }
        set { this._remove = value.ToLower(); }
    }

    public void SetNotificationDict(Dictionary<string, string> dict)
    {
        _notification = dict;
    }

    public Dictionary<string, string> GetNotificationDict()
    {
        return new Dictionary<string, string>(_notification);
    }

    /// <summary>
    /// A missing language yields an empty string; an empty entry is returned as is.
    /// </summary>
    public string notification
    {
        get
        {
            string text = null;
            if (!this._notification.TryGetValue(Localization.currentLanguage, out text))
            {
                text = string.Empty;
            }
            return text;
        }
    }

    public void SetLogDict(Dictionary<string, string> dict)
    {
        _log = dict;
    }

    public Dictionary<string, string> GetLogDict()
    {
        return new Dictionary<string, string>(_log);
    }

    public string log
    {
        get
        {
            string text = null;
            if (!this._log.TryGetValue(Localization.currentLanguage, out text))
            {
                text = string.Empty;
            }
            return text;
        }
    }

    /// <summary>
    /// A shallow clone copies the value fields and the immutable strings, but the notification and
    /// log dictionaries stay shared with the source.
    /// </summary>
    public DelayedEvent DeepCopy()
    {
        return base.MemberwiseClone() as DelayedEvent;
    }
}
