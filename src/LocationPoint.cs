/// <summary>
/// One recorded sample: its time offset, its coordinates and the cumulative distance so far.
/// </summary>
public class LocationPoint {
    public float offset;
    public float latitude;
    public float longitude;
    public float distance;
}
