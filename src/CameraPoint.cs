/// <summary>
/// Camera targets with None at zero and Count last; World0 and World12 come after Cube, so the
/// numeric order doesn't follow the world numbering.
/// </summary>
public enum CameraPoint
{
	None,
	Room,
	World1,
	Puzzle1,
	World2,
	Puzzle2,
	World3,
	Puzzle3,
	World4,
	Puzzle4,
	World5,
	Puzzle5,
	World6,
	Puzzle6,
	World7,
	Puzzle7,
	World8,
	Puzzle8,
	World9,
	Puzzle9,
	World10,
	Puzzle10,
	World11,
	Puzzle11,
	Cube,
	World0,
	World12,
	Count
}
