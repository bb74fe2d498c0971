/// <summary>
/// Five cell kinds come after None at zero, and Count, six, closes the range.
/// </summary>
public enum CellType
{
	None,
	Trap,
	Energy,
	PortalIn,
	PortalOut,
	Barrier,
	Count
}
