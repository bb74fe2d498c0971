/// <summary>
/// Four tile sides, Top, Left, Bottom and Right; Count is 4.
/// </summary>
public enum TileSide
{
	Top,
	Left,
	Bottom,
	Right,
	Count
}
