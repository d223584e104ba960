/// <summary>
/// Holds rectangular limits as minimum and maximum X and Y float values.
/// </summary>
public class Boundary {
    public float xMin, xMax, yMin, yMax;
}
