using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Draws a line chart: Y axis labels plus one rotated line segment for each pair of adjacent
/// points.
/// </summary>
public class GraphView : MonoBehaviour {

    [SerializeField] RectTransform content;

    public GameObject PointerXPrefab;
    public GameObject PointerYPrefab;
    public GameObject linePrefab;

    public GameObject hintPriceLabel;

    int stepXCount = 20;
    int stepYCount = 10;

    float stepXPixels;
    float stepYPixels;

    long bottom;
    long height;
    long stepYSize;
    long stepYOffset;
    long baseValue;

    public bool graphFullSize;

    public void Setup(List<long> intData, bool percents = false, int _stepXCount = 0, int _stepYCount = 0, bool stepAddition = false) {

        // At least two points are needed because intData[1] is read and at least one segment is
        // drawn.
        if (intData == null || intData.Count < 2) {
            Debug.Log("intData == null || intData.Count < 2");
            return;
        }

        // A value of zero or less means the settings default is used.
        if (_stepXCount <= 0) stepXCount = SettingsManager.graphStepsX;
        else stepXCount = _stepXCount;

        if (_stepYCount <= 0) stepYCount = SettingsManager.graphStepsY;
        else stepYCount = _stepYCount;

        // The X count includes both end points, so the width is split into count - 1 gaps.
        stepXPixels = content.rect.size.x / (stepXCount - 1);
        stepYPixels = content.rect.size.y / stepYCount;

        var children = new List<GameObject>();
        foreach (RectTransform child in content) children.Add(child.gameObject);
        children.ForEach(child => GameObject.Destroy(child));

        stepYSize = 10;
        stepYOffset = 0;
        baseValue = intData[1];


        // Longer series keep only their last stepXCount points.
        if (intData.Count > stepXCount) {
            intData = intData.GetRange(intData.Count - stepXCount, stepXCount);
        }

        else if (intData.Count < stepXCount) {
            // Shorter series are padded to stepXCount points by inserting copies of the second
            // value at index 1, and the first value stays at the front.
            long value = intData[1];
            for (int i = stepXCount - intData.Count; i > 0; i--) intData.Insert(1, value);
        }

        height = intData.Max();
        bottom = intData.Min();

        // A flat series uses the full height as its range so the step is not zero. When every
        // value is 0, or the range is less than stepYCount, long division truncates it to zero,
        // and the step is 1. Example: with max 250, min 50 and 10 steps, the step is 20.
        stepYSize = (height - bottom == 0) ? height : height - bottom;
        stepYSize /= stepYCount;
        if (stepYSize == 0) stepYSize = 1;

        // height is rounded down to a whole number of steps.
        height = stepYSize * stepYCount;

        // The offset is the lowest label in step units, rounded up. Example: a bottom of 50 with a
        // step of 20 gives 3, so labels start at 60, and the points are drawn from there too.
        stepYOffset = Mathf.CeilToInt((float)bottom / stepYSize);
        bottom = stepYOffset * stepYSize;


        // y pointers ---------------------------------------------------------------


        for (int i = 0; i <= stepYCount; i++) {
            var yPointer = Instantiate(PointerYPrefab);
            long number = (i + stepYOffset) * stepYSize;

            // Labels are shown as a percentage of the series' second value, baseValue, which is
            // read before any padding or trimming.
            if (percents) number = (long)((float)number / baseValue * 100f);

            yPointer.GetComponent<Text>().text = string.Format("{0:n0}", number);

            var yPointerView = yPointer.GetComponent<RectTransform>();
            yPointerView.SetParent(content, false);

            // Labels sit 15px to the left of the content plus their own width, one per Y step.
            yPointerView.anchoredPosition = new Vector3(-15f - (yPointerView.rect.size.x), i * stepYPixels);
        }


        // lines --------------------------------------------------------------------


        for (int i = 1; i < stepXCount; i++) {
            var line = Instantiate(linePrefab).GetComponent<RectTransform>();
            line.SetParent(content, false);

            // Segment i ends at this point and starts at the previous one; both are measured from
            // bottom.
            long toValue = intData[intData.Count - (stepXCount - i)] - bottom;
            long fromValue = toValue;
            if ((intData.Count - (stepXCount - i)) > 0) fromValue = intData[intData.Count - (stepXCount - i + 1)] - bottom;

            float from = content.rect.size.y * fromValue / height;
            float to = content.rect.size.y * toValue / height;

            float growth = to - from;
            // The length of the segment comes from Pythagoras: one X step across and the height
            // difference between the two points.
            float hypotenuse = Mathf.Sqrt(Mathf.Pow(stepXPixels, 2f) + Mathf.Pow(growth, 2f));

            line.sizeDelta = new Vector2(hypotenuse, 3f);
            line.anchoredPosition = new Vector3((i - 1) * stepXPixels, from);

            // rotate

            var direction = new Vector3(stepXPixels, 0);
            var lineDirection = new Vector3(stepXPixels, growth);
            float angle = Vector3.Angle(direction, lineDirection);

            // Vector3.Angle is unsigned, so the sign is restored from growth so falling segments
            // rotate clockwise.
            if (growth < 0) angle = -angle;

            line.Rotate(new Vector3(0, 0, angle));
        }
    }
}
