/// <summary>
/// Rotations in quarter turns, valued 0 to 3; Count equals 4.
/// </summary>
public enum TileRotation
{
	Angle0,
	Angle90,
	Angle180,
	Angle270,
	Count
}
