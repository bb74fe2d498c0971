/// <summary>
/// None at zero, then the directions clockwise from Up at one to Left at four, and Count at five.
/// </summary>
public enum MoveDirection
{
	None,
	Up,
	Right,
	Down,
	Left,
	Count
}
