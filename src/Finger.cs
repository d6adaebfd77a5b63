/// <summary>
/// A touch's screen position, as Main reads it.
/// </summary>
public class Finger {
	public float x;
	public float y;
}
