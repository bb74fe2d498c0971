/*
 * Singleton contract whose MergeDoubleLoaded method takes another IDTSingleton instance.
 */
namespace FluffyUnderware.DevTools
{
	public interface IDTSingleton
	{
		void MergeDoubleLoaded(IDTSingleton newInstance);
	}
}
