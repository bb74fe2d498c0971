using System.Linq;

namespace FluffyUnderware.DevTools
{
	/// <summary>
	/// An interface for emitting notifications to objects as they are acquired/released from pools
	/// </summary>
	public interface IPoolable
	{
		/// <summary>
		/// Called before an object goes back into a pool, paired with OnAfterPop on taking it out.
		/// </summary>
		void OnBeforePush();
		void OnAfterPop();
	}
}
