/*
 * Holds one selectable variant of a card: price, income, time, rule strings, loan terms, delayed
 * events and a localized title and log. Card.UpdateForOption copies most of these onto a card, and
 * rule strings are lowercased on assignment.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CardOption
{
    Dictionary<string, string> _title = new Dictionary<string, string>();
    public int price;
    public int income;
    public int time;
    string _give = string.Empty;
    string _need = string.Empty;
    string _shield = string.Empty;
    string _remove = string.Empty;
	Dictionary<string, string> _logTaked = new Dictionary<string, string>();
    public List<DelayedEvent> delayed = new List<DelayedEvent>();
    public int loanSumMin;
    public int loanSumMax;
    public int loanYearsMin;
    public int loanYearsMax;
    public float loanPercent;

    public void SetTitleDict(Dictionary<string, string> dict)
    {
        _title = dict;
    }

    public Dictionary<string, string> GetTitleDict()
    {
        return new Dictionary<string, string>(_title);
    }

    public string title
    {
        get
        {
            string text;
            // A missing language gives "#language:title", e.g. "#en:title"; an empty entry is
            // returned unchanged, unlike Card.title.
            if (!this._title.TryGetValue(Localization.currentLanguage, out text))
            {
                text = "#" + Localization.currentLanguage + ":title";
            }
            return text;
        }
    }

    public string give {
        get { return this._give; }
        set { this._give = value.ToLower(); }
    }
    public string need {
        get { return this._need; }
        set { this._need = value.ToLower(); }
    }
    public string shield {
        get { return this._shield; }
        set { this._shield = value.ToLower(); }
    }
    public string remove {
        get { return this._remove; }
        set { this._remove = value.ToLower(); }
    }

    public void SetLogTakedDict(Dictionary<string, string> dict)
    {
        _logTaked = dict;
    }

    public Dictionary<string, string> GetLogTakedDict()
    {
        return new Dictionary<string, string>(_logTaked);
    }

    /// <summary>
    /// A missing language yields an empty string, the same as Card.logTaked.
    /// </summary>
    public string logTaked
    {
        get
        {
            string text = null;
            if (!this._logTaked.TryGetValue(Localization.currentLanguage, out text))
            {
                text = string.Empty;
            }
            return text;
        }
    }

    /// <summary>
    /// Rebuilds the delayed list with copied events so the copy can change them independently; the
    /// title and log dictionaries stay shared with the source.
    /// </summary>
    public CardOption DeepCopy()
    {
        CardOption cardOption = base.MemberwiseClone() as CardOption;
        cardOption.delayed = new List<DelayedEvent>();
        foreach (DelayedEvent delayedEvent in delayed)
        {
            cardOption.delayed.Add(delayedEvent.DeepCopy());
        }
        return cardOption;
    }

}
