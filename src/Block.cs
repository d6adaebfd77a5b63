using UnityEngine;

public class Block : MonoBehaviour {

	public enum StateType {
		STATE_NORMAL,
		STATE_SELECTED
	}

	/// <summary>
	/// Each of Main's five block prefabs carries one; blocks of one colorType make a group.
	/// </summary>
	public enum ColorType {
		COLOR_BLUE,
		COLOR_GREEN,
		COLOR_PURPLE,
		COLOR_RED,
		COLOR_YELLOW
	}

	public StateType state = StateType.STATE_NORMAL;
	public ColorType colorType;
}
