/*
 * Key states run from Empty through four parts to Full, plus Void.
 */
namespace Fentalia.Wiring
{
	public enum KeyType
	{
		Empty,
		Part1,
		Part2,
		Part3,
		Part4,
		Full,
		Void
	}
}
