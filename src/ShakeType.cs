/// <summary>
/// Shake targets: position axes, rotations, scaling and fade.
/// </summary>
public enum ShakeType
{
	X,
	Y,
	Z,
	RotateX,
	RotateY,
	RotateZ,
	RotateVector,
	ScaleX,
	ScaleY,
	ScaleXY,
	Fade,
	ScaleXYZ
}
