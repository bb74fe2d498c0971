/// <summary>
/// Boulder shares the value 4 with NotMatchableTiles, so Stone is 5. Count comes last, at 19.
/// </summary>
public enum TileType
{
	None,
	First,
	Second,
	Third,
	NotMatchableTiles,
	Boulder = NotMatchableTiles,
	Stone,
	BarrierStone,
	VerticalStone,
	HorizontalStone,
	VerticalSubStone,
	HorizontalSubStone,
	PuzzlePiece,
	NotUsed1,
	NotUsed2,
	PhantomStone,
	LizardStone,
	NotUsed3,
	NotUsed4,
	NotUsed5,
	Count
}
