/*
 * Wires minus and plus buttons to step an integer kept as text in an input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberFieldButtons : MonoBehaviour {
    [SerializeField] private Button minusButton;
    [SerializeField] private Button plusButton;
    [SerializeField] private InputField textField;
    [SerializeField] private int step = 1;

    private void Start() {
        minusButton.onClick.AddListener(() => Operation(false));
        plusButton.onClick.AddListener(() => Operation(true));
    }

    public void Operation(bool sign) {
        int num = 0;
        int.TryParse(textField.text, out num);
        // Minus only subtracts while the value is positive, so with step 1 the text "1" becomes 0
        // and then shows as empty.
        num += (!sign ? num > 0 ? -step : 0 : step);
        textField.text = num > 0 ? num.ToString() : string.Empty;
    }
}
