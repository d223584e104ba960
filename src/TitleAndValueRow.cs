/*
 * Shows a title and a formatted number in a Unity UI row, with a strike line that appears when the
 * row is marked done.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class TitleAndValueRow : MonoBehaviour {

	bool _isDone = false;

	[SerializeField]
	Text titleText;
	[SerializeField]
	Text valueText;
	[SerializeField]
	GameObject strikeLine;

    public void Setup(string title, int value, string unit, bool sign = false, bool done = false) {
        SetTitle(title);
        SetValue(value, unit, sign);
        isDone = done;
    }
    public void SetTitle(string title) {
        titleText.text = title;
    }

    public void SetValue(string value) {
        valueText.text = value;
    }
    public void SetValue(int value, string unit, bool sign = false) {
        string prefix = string.Empty;
        if(sign && value > 0) {
            prefix = "+";
        }
        // For example, 1234 with unit pts and sign set gives +1,234 pts under a comma-grouping
        // culture; zero and negatives get no plus.
        valueText.text = prefix + string.Format("{0:n0}", value) + "\u00A0" + unit; // \u00A0 "nonbreaking" space
    }

	public bool isDone {
		get {
			return _isDone;
		}
		set {
			_isDone = value;
			// Writing the field directly would leave the strike line out of step with the flag.
			strikeLine.SetActive(_isDone);
		}
	}
}
