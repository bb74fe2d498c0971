/*
 * Message severity levels, from None up to Error.
 */
namespace FluffyUnderware.DevTools
{
	public enum DTMessageType
	{
		None,
		Info,
		Warning,
		Error
	}
}
