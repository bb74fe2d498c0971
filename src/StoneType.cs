/// <summary>
/// Stone kinds: a single stone or one of three special tiles.
/// </summary>
public enum StoneType
{
	Single,
	Tile1Special,
	Tile2Special,
	Tile3Special
}
