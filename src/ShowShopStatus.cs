/// <summary>
/// Shop display states, where None is an alias of NoNeed (0).
/// </summary>
public enum ShowShopStatus
{
	NoNeed,
	None = NoNeed,
	Need,
	Shown
}
